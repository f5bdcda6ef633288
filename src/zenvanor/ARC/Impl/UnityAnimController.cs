/*
 * Adapts a Unity Animation component to the AAnimationController calls used by the animation queue
 * items. Clip getters return -1 when the clip name is not found, and clip setters and Play do
 * nothing in that case. isPlaying() and Stop() act on the whole component rather than on one clip.
 */
using UnityEngine;
using zenvanor.ARC.Core;

namespace zenvanor.ARC.Impl
{
    /// <summary>
    /// Provides weapper for Unity Animation.
    /// </summary>
    public class UnityAnimController : AAnimationController
    {
        Animation _anim;
        public UnityAnimController(Animation anim)
        {
            _anim = anim;		
        }
		public override bool isAlive ()
		{
			return _anim != null;
		}
		public override bool isPlaying()
        {
            return _anim.isPlaying;
        }

        public override float getClipSpeed(string clipName)
        {
            if (_anim[clipName] == null) return -1;

            return _anim[clipName].speed;
        }
        public override void setClipSpeed(string clipName, float v)
        {
            if (_anim[clipName] == null) return;

            _anim[clipName].speed = v;
        }
        
        public override float getClipProgress(string clipName)
        {
            if (_anim[clipName] == null) return -1;

            // normalizedTime is the clip position as a fraction of its length, so 0 is the start
            // and 1 the end; qiAnim uses 1 when it plays a clip backwards.
            return _anim[clipName].normalizedTime;
        }
        public override void setClipProgress(string clipName, float v)
        {
            if (_anim[clipName] == null) return;
			

            _anim[clipName].normalizedTime = v;
        }

        public override bool isPlaying(string clipName)
        {
            if (_anim[clipName] == null) return false;
			
            // Returns false both for an unknown clip and for a known clip that is not currently
            // playing.
            return _anim.IsPlaying(clipName);
        }

        public override void Play(string clipName)
        {
            if (_anim[clipName] == null) return;
			
            _anim.Play(clipName);
        }
        public override void Stop()
        {
            _anim.Stop();
        }
    }
}
