/*
 * Abstract animation control reached through AGameObject: play and stop clips, test whether clips
 * play, and get or set a named clip's speed and progress.
 */
namespace zenvanor.ARC.Core
{
	public abstract class AAnimationController : AEngineObject
	{
		public abstract bool isPlaying();
		public abstract bool isPlaying(string clipName);
		public abstract float getClipSpeed(string clipName);
		public abstract void setClipSpeed(string clipName, float v);
		public abstract float getClipProgress(string clipName);
		public abstract void setClipProgress(string clipName, float v);
		public abstract void Play(string clipName);
		public abstract void Stop();
	}
}
