// Stand-in for the Unity engine's audio and legacy animation: nothing is heard or moved; a clip
// plays for its length by the wall clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// AudioSource and AnimationState measure progress from DateTime.Now, so time moves on between
    /// calls with no frame update. A clip counts as playing until its length has passed unless it
    /// loops, and PlayOneShot only pushes out an end time that isPlaying also checks. Animation
    /// keeps one state per added name, and Play halts the other playing states before it starts the
    /// one asked for. Copies made for Instantiate have their audio stopped and get fresh animation
    /// states.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool _playing;
        DateTime _start;
        DateTime _oneShotEnd;

        public void Play()
        {
            _playing = clip != null;
            _start = DateTime.Now;
        }
        public void Stop()
        {
            _playing = false;
            _oneShotEnd = DateTime.MinValue;
        }
        /// <summary>Plays the clip beside the current one; clip stays as it is.</summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            var end = DateTime.Now.AddSeconds(oneShot.length);
            if (end > _oneShotEnd) _oneShotEnd = end;
        }

        bool ClipPlaying { get { return _playing && (loop || (DateTime.Now - _start).TotalSeconds < clip.length); } }
        public bool isPlaying { get { return ClipPlaying || DateTime.Now < _oneShotEnd; } }

        /// <summary>Seconds into the current clip.</summary>
        public float time
        {
            get
            {
                if (!ClipPlaying) return 0f;
                var t = (float)(DateTime.Now - _start).TotalSeconds;
                return loop && clip.length > 0 ? t % clip.length : t;
            }
            set { _start = DateTime.Now.AddSeconds(-value); }
        }

        internal override Component CopyFor(GameObject go)
        {
            var a = (AudioSource)base.CopyFor(go);
            a.Stop();
            return a;
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; the host sets it.</summary>
        public float length = 1f;
    }

    /// <summary>
    /// Runs from its normalizedTime by the wall clock at its speed until it passes 1 (or 0
    /// backwards); speed 0 holds it until Stop.
    /// </summary>
    public class AnimationState
    {
        internal bool _playing;
        float _speed = 1f;
        float _from;
        DateTime _since;

        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; private set; }
        public string name { get; private set; }
        public float length { get { return clip.length; } }

        float Running { get { return _from + (float)(DateTime.Now - _since).TotalSeconds * _speed / length; } }

        public float normalizedTime
        {
            get { return _playing ? Math.Max(0f, Math.Min(1f, Running)) : _from; }
            set { _from = value; _since = DateTime.Now; }
        }
        public float speed
        {
            get { return _speed; }
            set { normalizedTime = normalizedTime; _speed = value; }
        }

        internal bool isPlaying
        {
            get
            {
                if (!_playing) return false;
                float t = Running;
                if (_speed == 0 || (_speed > 0 && t <= 1f) || (_speed < 0 && t >= 0f)) return true;
                _from = _speed > 0 ? 1f : 0f;
                _playing = false;
                return false;
            }
        }
        internal void Start() { normalizedTime = _from; _playing = true; }
        internal void Halt() { _playing = false; _from = 0f; }
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public void AddClip(AnimationClip clip, string newName) { _states[newName] = new AnimationState(clip, newName); }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                return _states.TryGetValue(name, out s) ? s : null;
            }
        }

        /// <summary>Stops the others and runs this state from its normalizedTime.</summary>
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) return false;
            foreach (var o in _states.Values) if (o != s && o._playing) o.Halt();
            if (!s.isPlaying) s.Start();
            return true;
        }
        public void Stop() { foreach (var s in _states.Values) s.Halt(); }
        public bool isPlaying { get { foreach (var s in _states.Values) if (s.isPlaying) return true; return false; } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.isPlaying; }

        internal override Component CopyFor(GameObject go)
        {
            var a = (Animation)base.CopyFor(go);
            a._states = new Dictionary<string, AnimationState>();
            foreach (var s in _states.Values) a.AddClip(s.clip, s.name);
            return a;
        }
    }
}
