/*
 * Wraps one Unity AudioSource for the engine-neutral controller API and finds clips by name
 * through the shared UnityEngineWrapper. Play puts the clip on the source and restarts it, so
 * progress and the current clip name then refer to that clip. PlayAsync plays a one-shot on top of
 * whatever is already playing and leaves the source's clip as it was. Clip lookup tries the given
 * bundle, then the common bundle, and throws when neither has the clip.
 */
using zenvanor.ARC.Core;
using System;

using UnityEngine;
using Debug = UnityEngine.Debug;

namespace zenvanor.ARC.Impl {
  public class UnityAudioController : AAudioController {

    private AudioSource _src;
    private UnityEngineWrapper _engine;
    
    public UnityAudioController(AudioSource src) {
      _src = src;
      _engine = UnityEngineWrapper.Main;
      // Looping is switched off once here, so each clip started by Play runs to its end and stops.
      _src.loop = false;   
    }


    public override bool isAlive() {
      // Unity's overloaded null check also treats a destroyed AudioSource as null, so a destroyed
      // source reports not alive.
      return _src != null;
    }

    public override bool isPlaying() {
      return _src.isPlaying;
    }

    public override float getClipProgress() {
      return _src.time;
    }

    public override void setClipProgress(float v) {
      _src.time = v;
    }

    public override string getCurrentClipName() {
      return _src.clip.name;
    }
    
    private AudioClip getAudioClip(string clipName, string bundle_name, string commonBundle_name) {
      AudioClip AC = _engine.Acquire_AudioClip_native(bundle_name, clipName);
      if (AC == null) {
        AC = _engine.Acquire_AudioClip_native(commonBundle_name, clipName);
      }
      if (AC == null) {
        throw new Exception("PaintEngine: AudioQueue: Audio \"" + clipName + "\": No audio track with such name found!");
      }
      return AC;
    }

    public override void Play(string clipName, string bundle_name, string commonBundle_name) {
      _src.clip = getAudioClip(clipName, bundle_name, commonBundle_name);
      _src.Play();
    }

    public override void Stop() {
      _src.Stop();
    }

    public override void PlayAsync(string clipName, string bundle_name, string commonBundle_name) {
      _src.PlayOneShot(getAudioClip(clipName, bundle_name, commonBundle_name), 1.0f);
    }

  }
}
