/*
 * Abstract audio control reached through AGameObject: play or stop a clip found by its name and
 * two bundle names, and read the current clip's name and progress.
 */
namespace zenvanor.ARC.Core
{
	public abstract class AAudioController : AEngineObject
	{
		public abstract bool isPlaying();
		public abstract float getClipProgress();
		public abstract void setClipProgress(float v);
		public abstract string getCurrentClipName();
		public abstract void Play(string clipName, string bundle_name, string commonBundle_name);
		public abstract void PlayAsync(string clipName, string bundle_name, string commonBundle_name);
		public abstract void Stop();
	}
}
