/*
 * Drives one tracked marker's content through the engine's update callbacks. ATrackable turns
 * calls to OnTrackingStateUpdate into detected, lost and lost-too-long events, and shows or hides
 * the holder's children. Each upd_Tick advances the animation, audio and delayed-event queues, and
 * forwards clicks and updates only while tracking. upd_Init must run first: it registers the
 * instance in a static list, builds the params and queues, and calls Reinit. When isPaintable is
 * set, ATrackableScript replaces the show-on-detect step with a pipeline that picks a camera frame
 * and extracts textures on worker threads, then creates the content and applies the textures on
 * the tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using updResult = zenvanor.ARC.Core.BestImagePicker.updResult;
namespace zenvanor.ARC.Core{
	public abstract class ATrackable : AScript, ITrackable
	{
		#region Predefined events
		/// <summary>
		/// Reinit subscribes this to the animation queue's OnEmpty and also calls it once with an
		/// empty name.
		/// </summary>
		public virtual void OnlbAnimEmpty(string PrevAnim) {}
		/*WARNING! Never specify tp.bgMusicTrack_name while using this event!*/
		public virtual void OnlbAudioEmpty(string PrevTrack)
		{
			// Clearing the flag is how Reinit detects whether a subclass replaced this hook. An
			// override that skips base leaves the flag set. The hook is then subscribed to the
			// audio queue's OnEmpty, or Reinit throws if a background track is configured.
			_OnlbAudioEmptyOverloadCheckFlag = false;
		}

		public virtual void OnShown() { }
		public virtual void OnShownBackSoon() {}
		public virtual void OnHidden() { }
		public virtual void OnDetected() { }
		/// <summary>
		/// The default hides every holder child and fires OnHidden plus the engine's hidden
		/// notification.
		/// </summary>
		public virtual void OnLost()
		{
			HideModel(true);
		}
		/// <summary>
		/// Stops the components, empties all queues and forces a garbage collection. Subclasses
		/// that override lbReset also reset their own state here.
		/// </summary>
		public virtual void OnLostTooLong() 
		{
			lbReset();
			GC.Collect();
		}
		public virtual void OnInit(TrackableParams tp) {}
		
		/// <summary>
		/// Reuses a prefab already in the scene when one has the configured name and marks it as on
		/// stage, so OnDestroyed leaves it alone. Otherwise it instantiates the prefab, which
		/// clears _enabled when the bundle fails.
		/// </summary>
		public virtual void OnCreated()
		{
			if (_tParams.prefab_name != string.Empty)
			{
				GO_Instance = GOFind(_tParams.prefab_name);
				if (GO_Instance == null)
				{
					InstantiatePrefab(_tParams.prefab_name);
				}
				else
				{
					_prefab_onstage = true;
				}
			}
			// Skipped after a failed instantiation, so the queues are not rebuilt against missing
			// objects.
			if (_enabled)
			{
				Reinit();
			}
		}
		public virtual void OnCreateFinished() {}
		public virtual void OnDestroyed()
		{
			// Only a prefab this script instantiated itself is destroyed; one found on stage
			// survives.
			if (_tParams.prefab_name != string.Empty && !_prefab_onstage)
			{
				GO_Instance.Destroy();
			}
			UnloadUnusedStuff();
		}
		public virtual void OnUpdate() {}
		public virtual void OnLateUpdate() {}
		public virtual void OnClick() {}
		/*go may be == null*/
		public virtual void OnGOClicked(AGameObject go) {}
		public virtual void OnOverlayMaskShown() {}
		public virtual void OnOverlayMaskHidden() {}
		#endregion
		#region property properties
		public AAnimationController Comp_Anim { get { return GO_Anim == null ? null : GO_Anim.getAnimationController(); } }
		public AAudioController Comp_Audio { get { return GO_Audio == null ? null : GO_Audio.getAudioController(); } }
		/// <summary>
		/// Each GO_ property returns null both when the object was never found and when it is no
		/// longer alive, so callers need only a null check.
		/// </summary>
		public AGameObject GO_Anim { get { if (_go_anim == null) return null; if (!_go_anim.isAlive()) return null; return _go_anim; } }
		public AGameObject GO_Audio { get { if (_go_audio == null) return null; if (!_go_audio.isAlive()) return null; return _go_audio; } }
		public TrackableParams getParams()
		{
			return _tParams;
		}
		/// <summary>
		/// Zero while tracking; otherwise the time since _lostScince was last stamped by an
		/// untracked OnTrackingStateUpdate.
		/// </summary>
		public TimeSpan markerLossTime { get { return (IsTracking()) ? TimeSpan.Zero : (DateTime.Now.Subtract(_lostScince)); } }
		public AGameObject GO_Plane { get { if (_go_plane == null) return null; if (!_go_plane.isAlive()) return null; return _go_plane; } }
		#endregion
		#region Public methods - engine interface
		/// <summary>
		/// Order matters. OnInit sees the fresh params before Init_res runs. _hiddenObjs must exist
		/// before SetVisibility_GO uses it for the plane. HideModel(false) runs before any event
		/// handler state is set up, so it fires no events.
		/// </summary>
		public override void upd_Init()
		{
			base.upd_Init();
			HideModel(false);
			AddTrackable(this);
			_scriptName = _go_holder.getName();
			_tParams = new TrackableParams(this);
			OnInit(_tParams);
			_tParams.Init_res();
			var tsize = getTargetSize();
			// Scales the longer target side to 1. For example, a 200 by 100 target gives (1, 0.5)
			// and a 100 by 200 target gives (0.5, 1).
			if (tsize.x > tsize.y)
			{
				_target_scale = new Vector2(1, tsize.y/tsize.x);
			}
			else
			{
				_target_scale = new Vector2(tsize.x/tsize.y,1);
			}
			
			lbEvent = new EventPool();
			
			_hiddenObjs = new List<AGameObject>();
			_isTracking = false;
			_modelIsVisible = false;
			
			// Starts as if lost-too-long already fired, so the timeout in upd_Tick cannot trigger
			// before the first detection clears it.
			_lostTooLongCalled = true;
			
			_isUpdating = false;
			_created = false;
			_prefab_onstage = false;

			_isExtendedTracked = false;

			// The overlay material is created only when the params ask for a plane mask. ShowModel
			// and the paintable pipeline then use it.
			if (_tParams.isUsingOverlayPlaneMask) _planeMat_Self = _engine.Create_AMaterial(true, false);

			if (GO_Plane != null)
			{
				GO_Plane.setMaterial(0, _tParams.scanPlaneMat_Good);
				SetVisibility_GO(GO_Plane, _tParams.isUsingOverlayPlaneMask);
			}

			Reinit();
			lbReset();
		}

		public override void upd_TickLate()
		{
			if (IsTracking())
			{
				OnLateUpdate();
			}
		}

		/// <summary>
		/// Per-frame order: creation state, marker-visible notification, queue updates, click
		/// handling, OnUpdate, then the lost-timeout check. The animation and audio queues advance
		/// only while their component is alive, and the event pool only while tracking.
		/// </summary>
		public override void upd_Tick()
		{
			// Guards against reentry when a callback invoked during this tick triggers another
			// tick.
			if (_isUpdating)
			{
				return;
			}
			_isUpdating = true;
			
			_creationState_Update();
			if (IsTracking())
			{
				_engine.OnMarkerVisibleTick_Invoke(this);
			}
			
			if (lbAnim != null)
			{
				var cmp = Comp_Anim;
				if (cmp != null && cmp.isAlive())
				{
					lbAnim.Update();
				}
			}
			if (lbEvent != null)
			{
				if (IsTracking())
				{
					lbEvent.Update();
				}
			}
			if (lbAudio != null)
			{
				var cmp = Comp_Audio;
				if (cmp != null && cmp.isAlive())
				{
					lbAudio.Update();
				}
			}
			
			// Clicks count only while tracking. When traceClicks is set, OnGOClicked first
			// receives the object under the pointer, which may be null.
			if (_engine.getClickedOrTouched())
			{
				if (IsTracking())
				{
					if (_tParams.traceClicks)
					{
						OnGOClicked(_engine.getGObyScreenPoint(_engine.getMousePosition()));
					}
					OnClick();
				}
			}
			if (IsTracking())
			{
				OnUpdate();
			}
			if (_tParams != null)
			{
				if (_created)
				{
					// Deferred teardown. It fires once per loss because _lostTooLongCalled stays
					// true until OnTrackingStateUpdate reports tracking again. Clearing _created
					// makes the next detection build the content anew.
					if (markerLossTime > _tParams.markerLossTimeout && !_lostTooLongCalled)
					{
						{
							_lostTooLongCalled = true;
							OnLostTooLong();
							_engine.OnMarkerLostTooLong_Invoke(this);
							OnDestroyed();
							_created = false;
						}
					}
				}
			}
			_isUpdating = false;
		}
		public override void upd_Destroyed()
		{
			base.upd_Destroyed();
			RemoveTrackable(this);
		}
		#endregion
		#region Public methods
		/// <summary>
		/// False means teardown happens immediately on loss in OnTrackingStateUpdate. True leaves
		/// it to the timeout check in upd_Tick.
		/// </summary>
		protected virtual bool _onLostTooLongSuspended()
		{
			return false;
		}
		
		/// <summary>
		/// The first tracked tick with the model hidden creates the content and shows it with full
		/// OnShown events.
		/// </summary>
		protected virtual void _creationState_Update()
		{
			if (IsTracking())
			{
				if (!IsModelDisplayed())
				{
					OnCreated();
					OnCreateFinished();
					// A failed prefab instantiation disables the script, so _created stays false
					// and nothing is shown.
					if (!_enabled) return;
					_created = true;
					ShowModel(true);
				}
			}
		}
		
		/// <summary>
		/// Drops every found object and queue. A later Reinit looks them up and rebuilds them.
		/// </summary>
		public override void upd_Disabled()
		{
			base.upd_Disabled();
			lbReset();
			GC.Collect();
			
			_go_anim = null;
			_go_audio = null;
			_go_plane = null;
			lbAnim = null;
			lbAudio = null;
			lbEvent = null;
			if (_hiddenObjs != null) _hiddenObjs.Clear();
		}


		/// <summary>
		/// Cycles clickState through 0 to maxval. With maxval 2 it runs 0, 1, 2, 0.
		/// </summary>
		public void clickState_Increase(int maxval) { clickState = (clickState + 1) % (maxval + 1); }

		/// <summary>
		/// Each step is null-checked because this runs from OnLostTooLong and upd_Disabled, when
		/// queues or components may be gone.
		/// </summary>
		public virtual void lbReset()
		{
			if (Comp_Audio != null) Comp_Audio.Stop();
			if (Comp_Anim != null) Comp_Anim.Stop();
			if (lbAnim != null) lbAnim.Clear();
			if (lbAudio != null) lbAudio.Clear();
			if (lbEvent != null) lbEvent.Clear();
		}
		/// <summary>
		/// New queues replace old ones on each call, so handlers subscribed to earlier queues go
		/// away with them.
		/// </summary>
		public void Reinit()
		{
			clickState = 0;
			_go_anim = GOFind(_tParams.animationObject_name);
			_go_audio = GOFind(_tParams.audioObject_name);
			if (_go_anim != null)
			{
				lbAnim = new AnimQueue(Comp_Anim);
				// The animation empty hook is always subscribed; the audio hook only
				// conditionally.
				lbAnim.OnEmpty += OnlbAnimEmpty;
			}
			if (_go_audio != null)
			{
				lbAudio = new AudioQueue(this);
				// Probe for an overridden OnlbAudioEmpty. With the audio queue disabled, both
				// empty hooks run once. Clear then drops whatever they queued for audio, and the
				// queue is re-enabled.
				_OnlbAudioEmptyOverloadCheckFlag = true;
				lbAudio.Enabled=false;
				OnlbAudioEmpty(string.Empty);
				OnlbAnimEmpty(string.Empty);
				lbAudio.Clear();
				lbAudio.Enabled=true;
				// A looping background track and an overridden audio-empty hook exclude each
				// other. With a track configured, the override causes an exception instead of a
				// subscription.
				if (_tParams.bgMusicTrack_name != string.Empty)
				{
					if (_OnlbAudioEmptyOverloadCheckFlag)
					{
						throw new Exception("PaintEngine: Script at "+scriptName+": Do not specify tp.bgMusicTrack_name while using OnAudioEnd!");
					}
					lbAudio.Queue_Loop(_tParams.bgMusicTrack_name);
				}
				else
				{
					if (_OnlbAudioEmptyOverloadCheckFlag) lbAudio.OnEmpty+=OnlbAudioEmpty;
				}
			}
			else
			{
				if (_tParams.bgMusicTrack_name != string.Empty) _engine.ReportWarning("No audio obj found for: "+scriptName);
			}
		}
		
		public virtual void UnloadUnusedStuff() { _engine.UnloadUnusedStuff(); }
		#endregion
		#region visibility routines
		/// <summary>
		/// Disables the renderer of each child returned by getChildren without touching
		/// _hiddenObjs. Pass false to change visibility without firing the events.
		/// </summary>
		public void HideModel(bool callEvents=true)
		{
			foreach (var ch in _go_holder.getChildren())
			{
				ch.setRendererEnabled(false);
			}
			_modelIsVisible = false;
			if (callEvents)
			{
				OnHidden();
				_engine.OnModelHidden_Invoke(this);
			}
		}
		/// <summary>
		/// longGone true fires OnShown and the engine's shown notification. False fires only
		/// OnShownBackSoon.
		/// </summary>
		public void ShowModel(bool longGone)
		{
			foreach (AGameObject ch in _go_holder.getChildren())
			{
				// Children hidden through SetVisibility_GO stay hidden when the model is shown
				// again.
				if (!_hiddenObjs.Contains(ch))
				{
					ch.setRendererEnabled(true);
				}
			}
			_modelIsVisible = true;
			// With a plane mask, the plane switches to this script's own overlay material before
			// OnOverlayMaskShown fires.
			if (_tParams.isUsingOverlayPlaneMask)
			{
				if (GO_Plane != null) GO_Plane.setMaterial(0, _planeMat_Self);
				OnOverlayMaskShown();
			}
			if (longGone)
			{
				OnShown();
				_engine.OnModelShown_Invoke(this);
			}
			else
			{
				OnShownBackSoon();
			}
		}
		#endregion
		#region other instruments
		/// <summary>
		/// Places the prefab under the holder, taken from the script's own bundle.
		/// </summary>
		public void InstantiatePrefab(string prefName)
		{
			InstantiatePrefab(prefName, GO_Holder);
		}
		
		public void InstantiatePrefab(string prefName, AGameObject parent)
		{
			GO_Instance = _engine.Instantiate_GameObject(_tParams.bundle_name, prefName, parent);

			if (GO_Instance == null)
			{
				_engine.ReportWarning(_scriptName+": Failed to acquire bundle " + _tParams.bundle_name + " - disabling...");
				// On failure the script disables itself. OnCreated and the creation steps check
				// _enabled and stop there.
				_enabled = false;
				return;
			}

			GO_Instance.setPosition_rel(Vector3.zero);
			GO_Instance.setScale_rel(Vector3.one);
		}

		/// <summary>
		/// Maps normalized target coordinates, with x to the right and y downward, onto the
		/// holder's local XZ plane centered on the target, then converts to world space.
		/// </summary>
		public Vector3 Translate_TargetToWorld(Vector2 target)
		{
			// With _target_scale (1, 0.5), the point (0, 0) maps to local (-0.5, 0, 0.25) and
			// (0.5, 0.5) maps to the origin.
			Vector3 result = new Vector3((target.x-0.5f)*_target_scale.x, 0, (0.5f-target.y)*_target_scale.y);
			return _go_holder.getLocalToWorld(result);
		}
		public Vector3 Translate_TargetToWorld(float x, float y)
		{
			return Translate_TargetToWorld(new Vector2(x, y));
		}

		public void ScaleGoPlaneTo_Marker()
		{
			if (GO_Plane == null)
			{
				_engine.ReportWarning("ScaleGoPlaneTo_Marker trying to use GO_Plane which is NULL");
				return;
			}
			// Centers the plane on the target and scales it by _target_scale times 0.1 on X and Z.
			GO_Plane.setPosition_abs( Translate_TargetToWorld(0.5f,0.5f));
			GO_Plane.setScale_rel(new Vector3(_target_scale.x*0.1f, 1, _target_scale.y*0.1f));
		}
		public void ScaleGoPlaneTo_RegionOfScan()
		{
			if (GO_Plane == null)
			{
				_engine.ReportWarning("ScaleGoPlaneTo_Marker trying to use GO_Plane which is NULL");
				return;
			}
			GO_Plane.setPosition_abs(Translate_TargetToWorld(_tParams.RegionOfScan.getCenter()));
			GO_Plane.setScale_rel(new Vector3(_tParams.RegionOfScan.width * 0.1f * _target_scale.x, 1, _tParams.RegionOfScan.height * 0.1f * _target_scale.y));
		}
		#endregion
		#region high-level routines
		/// <summary>
		/// 90 minus the angle between camera forward and the target's down vector. A camera looking
		/// straight down at the target gives 90, and one looking along its plane gives 0.
		/// </summary>
		public float GetCameraPitch_Degrees()
		{
			var tgUp = -_go_holder.getVector_up();
			var camFwd = _engine.getMainCamera().getVector_forward();
			return 90-Vector3.Angle(camFwd,tgUp);
		}
		/// <summary>
		/// Records hidden objects in _hiddenObjs so later ShowModel calls keep them hidden. Throws
		/// on null.
		/// </summary>
		public void SetVisibility_GO(AGameObject GO, bool isVisible)
		{
			if (GO == null)
			{
				throw new Exception("PaintEngine: SetVisibility_GO: Script at "+scriptName+": null passed as argument.");
			}
			if (isVisible)
			{
				if (_hiddenObjs.Contains(GO)) _hiddenObjs.Remove(GO);
			}
			else
			{
				if (!_hiddenObjs.Contains(GO)) _hiddenObjs.Add(GO);
			}
			GO.setRendererEnabled(isVisible);
		}
		public void SetVisibility(string objname, bool isVisible)
		{
			AGameObject GO = GOFind(objname);
			if (GO == null) throw new Exception("PaintEngine: Script at: "+scriptName+": Failed to find AGameObject by \""+objname+"\"");
			SetVisibility_GO(GO, isVisible);
		}
		public void SetVisibility_List(IEnumerable<AGameObject> arg, bool isVisible)
		{
			foreach (var i in arg)
			{
				SetVisibility_GO(i, isVisible);
			}
		}
		/// <summary>
		/// Applies the same visibility to the object and, recursively, to everything getChildren
		/// returns below it.
		/// </summary>
		public void SetVisibility_Rec(AGameObject GO, bool isVisible)
		{
			if (GO == null)
			{
				throw new Exception("PaintEngine: SetVisibility_Rec: Script at "+scriptName+": null passed as argument.");
			}
			SetVisibility_GO(GO, isVisible);

			var chlds = GO.getChildren();
			if (chlds == null) return;
			if (chlds.Length == 0) return;
			foreach(var o in chlds)
			{
				SetVisibility_Rec (o, isVisible);
			}
		}
		
		public void PlaySound(string name)
		{
			if (Comp_Audio == null)
			{
				throw new Exception("PaintEngine: Script at "+scriptName+": PlaySound: No AudioSource component found!");
			}
			Comp_Audio.PlayAsync(name, _tParams.bundle_name, _tParams.commonBundle_name);
		}
		/// <summary>
		/// Both delayed helpers add to lbEvent. upd_Tick updates that pool only while tracking, and
		/// upd_Disabled sets it to null.
		/// </summary>
		public void PlaySound_Delayed(string name, int delay_msec)
		{
			ATimedEvent ev = new qiDelayedSound(name, new TimeSpan(0,0,0,0,delay_msec), this);
			lbEvent.Add(ev);
		}
		public void DoActions_Delayed(int delay_msec, SimpleHandler arg, bool doAnyway = false)
		{
			ATimedEvent ev = new qiDelayedEvent(new TimeSpan(0,0,0,0,delay_msec), arg, doAnyway);
			lbEvent.Add(ev);
		}

		public override ITrackable getTrackable()
		{
			return this;
		}

		public Vector2 Transl_World2Frame_slow(Vector3 world, int camImgW, int camImgH)
		{
			return ScreenPointToFrame( _engine.WorldToScreenPoint(world), camImgW, camImgH);
		}
		
		/// <summary>
		/// Tries one bundle, then the other when the first yields null. commonsFirst picks which
		/// one goes first.
		/// </summary>
		public AGameObject AcquireAGameObject(string name, bool commonsFirst=false)
		{
			DebugLog(_engine.ToString());
			AGameObject result = _engine.Acquire_AGameObject(commonsFirst ? _tParams.commonBundle_name : _tParams.bundle_name, name);
			if (result == null)
			{
				result = _engine.Acquire_AGameObject(!commonsFirst ? _tParams.commonBundle_name : _tParams.bundle_name, name);
			}
			return result;
		}
		/// <param name="name">Texture asset name.</param>
		/// <param name="commonsFirst">If true, acquire tries to load asset from commons bundle first, and next from its own bundle if failed. If false - reverse priority is selected.</param>
		public ATexture2D AcquireTexture2d(string name, bool commonsFirst=false)
		{
			ATexture2D result = _engine.Acquire_ATexture2d(commonsFirst ? _tParams.commonBundle_name : _tParams.bundle_name, name);
			if (result == null)
			{
				result = _engine.Acquire_ATexture2d(!commonsFirst ? _tParams.commonBundle_name : _tParams.bundle_name, name);
			}
			return result;
		}
		#endregion
		#region interface implementation
		public bool IsModelDisplayed() { return _modelIsVisible; }
		public bool IsExtendedTracking() { return _isExtendedTracked; }
		public bool IsTracking() { return _isTracking; }
		/// <summary>
		/// Only the transition to tracked scales the plane to the scan region with the bad material
		/// and fires detection events. Every tracked call re-arms the lost-too-long timeout.
		/// </summary>
		public void OnTrackingStateUpdate(bool tracked, bool extended_tracked)
		{
			_isExtendedTracked = extended_tracked;
			if (tracked)
			{
				if (!_isTracking)
				{
					_isTracking = true;
					if (GO_Plane != null)
					{
						ScaleGoPlaneTo_RegionOfScan();
						GO_Plane.setMaterial(0, _tParams.scanPlaneMat_Bad);
					}
					OnDetected();
					_engine.OnMarkerDetected_Invoke(this);
				}
				_lostTooLongCalled = false;
			}
			else
			{
				if (_isTracking)
				{
					_isTracking = false;
					OnLost();
					_engine.OnMarkerLost_Invoke(this);
					
					// Scripts that do not suspend teardown run the lost-too-long sequence right
					// away on loss, provided content was created.
					if (!_onLostTooLongSuspended())
					{
						if (_created)
						{
							OnLostTooLong();
							_engine.OnMarkerLostTooLong_Invoke(this);
							OnDestroyed();
							_created = false;
						}
					}
				}
				// Stamped on every untracked call, not only on the transition.
				_lostScince = DateTime.Now;
			}
		}
		#endregion
		#region static members - global enumerator
		/// <summary>
		/// Instances join this list in upd_Init and leave it in upd_Destroyed.
		/// </summary>
		private static void AddTrackable(ATrackable arg)
		{
			trackables.Add(arg);
		}
		private static void RemoveTrackable(ATrackable arg)
		{
			if (trackables.Contains(arg))
			{
				trackables.Remove(arg);
			}
		}
		/// <summary>
		/// Returns the first registered instance that is tracking, or null.
		/// </summary>
		public static ATrackable FirstTrackingTrackable { get {
				foreach (var i in trackables)
			{
				if (i != null && (i.IsTracking())) return i;
			}
			return null;
		}}
		/// <summary>
		/// Returns the highest progress strictly between 0 and 1 among paintable scripts. Values
		/// 0.3, 1 and 0.6 give 0.6. If every script sits at 0 or 1, the result is 0.
		/// </summary>
		public static float GetBestProgress()
		{
			float result = 0;
			for (int i=0; i<trackables.Count; i++)
			{
				if (trackables[i] is ATrackableScript)
				{
					float curr = ((ATrackableScript)trackables[i]).GetProgress();
					// Finished or not-started pipelines are ignored, so the result shows only work
					// in progress.
					if (curr > 0 && curr < 1) if (result < curr) result = curr;
				}
			}
			return result;
		}
		private static List<ATrackable> trackables = new List<ATrackable>();
		#endregion
		#region content
		private bool _isTracking;
		private bool _modelIsVisible;
		private bool _isExtendedTracked;
		private Vector2 _target_scale;
		/// <summary>
		/// True means the lost-too-long sequence is disarmed until the next tracked update.
		/// </summary>
		private bool _lostTooLongCalled;
		private bool _isUpdating;
		protected bool _prefab_onstage;
		private DateTime _lostScince;
		protected bool _created = false;
		
		/// <summary>
		/// Objects explicitly hidden through SetVisibility_GO, which ShowModel skips.
		/// </summary>
		private List<AGameObject> _hiddenObjs;
		protected AnimQueue lbAnim;
		protected AudioQueue lbAudio;
		protected EventPool lbEvent;
		/// <summary>
		/// Set by Reinit and cleared by the base OnlbAudioEmpty; see the probe in Reinit.
		/// </summary>
		private bool _OnlbAudioEmptyOverloadCheckFlag;
		private AGameObject _go_anim;
		private AGameObject _go_audio;
		protected AGameObject _go_plane;
		protected AGameObject GO_Instance;
		protected TrackableParams _tParams;
		protected AMaterial _planeMat_Self;
		
		protected int clickState;
		#endregion
	}
	/// <summary>
	/// Adds a capture-and-texture pipeline keyed by _detectionState, used when isPaintable is true.
	/// </summary>
	public abstract class ATrackableScript : ATrackable 
	{
		#region content
		private System.Collections.Generic.List<string> _requiredTextures;
		
		private ARawImage _camImg;
		private ARawImage _pre_texture, _pre_plane;
		private ATexture2D _planetex;
		private TextureList _textures;
		
		private detectionState _detectionState;
		private TimeProfiler _detectionTime;
		private BestImagePicker _imgPicker;
		private ProgressIndicator _progInfo;
		private ProgressReporter _getImgProg, _xTractProg, _otherProg;
		#endregion
		#region E4U
		/// <summary>
		/// When false, the script behaves like ATrackable. When true, content is built by the
		/// pipeline, and loss teardown waits for the timeout.
		/// </summary>
		public bool isPaintable = true;
		public virtual void PreLoadMasks(IMaskLoader Manager) { }
		/// <summary>
		/// Runs on a worker thread in the pipeline, so overrides must not touch engine objects that
		/// need the main thread. The default stores the extracted image as "main".
		/// </summary>
		public virtual void PrepareTextures(ARawImage arg, IMaskProvider masks, TextureList result)
		{ result.Add("main", arg); }
		/// <summary>
		/// Called on the tick after content creation, with the "main" texture or null.
		/// </summary>
		public virtual void ApplyTextures(ATexture2D main, TextureList textures)
		{ }
		#region overrides
		protected override bool _onLostTooLongSuspended()
		{
			return isPaintable;
		}
		/// <summary>
		/// Maps each pipeline result to an interface overlay. Results without a mapping leave the
		/// current overlay unchanged.
		/// </summary>
		protected override void _creationState_Update()
		{
			if (!isPaintable)
			{
				base._creationState_Update();
				return;
			}
			updResult creationResult = _PaintableState_Update();
			if (creationResult == updResult.inComplete)
			{ _engine.SetInterfaceOverlay(this, _tParams.overlay_Incomplete); }
			else if (creationResult == updResult.tooFar)
			{ _engine.SetInterfaceOverlay(this, _tParams.overlay_TooFar); }
			else if (creationResult == updResult.wrongAngle)
			{ _engine.SetInterfaceOverlay(this, _tParams.overlay_WrongAngle); }
			else if (creationResult == updResult.OK)
			{ _engine.SetInterfaceOverlay(this, null); }
			
			if (IsTracking())
			{
				if (!IsModelDisplayed())
				{
					if (GO_Plane != null)
					{
						// While waiting for or holding a frame, the plane shows the good material
						// on OK and the bad one on the listed failures.
						if ((_detectionState == detectionState.FrameObtained) ||
						    (_detectionState == detectionState.ReadyForRestart))
						{
							var initMat = GO_Plane.getMaterial(0);
							GO_Plane.setRendererEnabled(true);
							if (creationResult == updResult.OK)
								GO_Plane.setMaterial(0, _tParams.scanPlaneMat_Good);
							if (    (creationResult == updResult.inComplete) ||
							    (creationResult == updResult.tooFar) ||
							    (creationResult == updResult.wrongAngle) ||
							    (creationResult == updResult.notEnoughTextures))
								GO_Plane.setMaterial(0, _tParams.scanPlaneMat_Bad);
							// Fires OnOverlayMaskHidden only when the plane just left the script's
							// own overlay material.
							if ((initMat != GO_Plane.getMaterial(0)) &&
							    (initMat == _planeMat_Self))
							{
								OnOverlayMaskHidden();
							}
						}
					}
				}
			}
		}
		#endregion
		/// <summary>
		/// Picks a power-of-two size from the frame extent. 100 gives 256, 500 gives 512, and 800
		/// gives 1024. The 1024 is capped to 512 when getMemorySize reports 512 or less.
		/// </summary>
		int getOptimalTextureSize(float linearFrameSize)
		{
			int result;
			if (linearFrameSize < 192)
			{
				result = 256;
			}
			else if (linearFrameSize < 750)
			{
				result = 512;
			}
			else
			{
				result = 1024;
			}
			if ((_engine.getMemorySize() <= 512) && (result > 512))
			{
				result = 512;
			}
			else if ((_engine.getMemorySize() <= 768) && (result > 1024))
			{
				result = 1024;
			}
			return result;
		}
		/// <summary>
		/// Pipeline: ReadyForRestart picks a frame, and FrameObtained starts worker 1 to extract
		/// the texture. TextureExtracted starts worker 2 to prepare textures. TexturePrepared
		/// builds the plane texture, and PlaneExtracted creates content and applies textures before
		/// reaching AllApplied. Waiting falls through to notTracking until a worker advances the
		/// state.
		/// </summary>
		private updResult _PaintableState_Update()
		{
			DebugParamsDisplay_Update("prog", _progInfo.getProgress().ToString());
			if ((_detectionState == detectionState.ReadyForRestart) && IsTracking())
			{
				if (_tParams.isUsingTexturePool)
				{
					// Every texture named by RequireTexture must be in the pool before capture
					// starts.
					if (!TexPool.Stores(_requiredTextures))
						return updResult.notEnoughTextures;
				}
				// The picker is fed until it reports stageFINISHED. Intermediate results go back
				// to the caller as overlay causes.
				var result = _imgPicker.Update(this,_getImgProg);
				if (result != updResult.stageFINISHED)
				{
					return result;
				}
				_camImg = _imgPicker.takeBest();
				_detectionState = detectionState.FrameObtained;
				return updResult.OK;
			}
			else if (_detectionState == detectionState.FrameObtained)
			{
				// The distances between translated corners of the image give the frame extent
				// along each axis.
				_detectionTime.ResetTimer();
				Vector2 c0 = _camImg.TransCoords.Translate(0f,0f),
				c1 = _camImg.TransCoords.Translate(1f,0f),
				c2 = _camImg.TransCoords.Translate(0f,1f);
				var tWidth = getOptimalTextureSize(Vector2.Distance(c0,c1));
				var tHeight = getOptimalTextureSize(Vector2.Distance(c0,c2));
				// The texture is square, using the larger size. Sizes 256 and 512 give 512 by 512.
				tWidth = Mathf.Max(tWidth, tHeight);
				tHeight=tWidth;
				
				AScript.DebugParamsDisplay_Update("TexSize",tWidth.ToString());
				int wPlane = tWidth / 2;
				// Worker 1 fills _pre_texture and, with a plane mask, _pre_plane, then advances
				// the state for the next tick.
				System.Threading.Thread th = new System.Threading.Thread(
						delegate(){
						try {
							_pre_texture = _camImg.ExtractTexture_Billinear(tWidth, tHeight, _tParams.RegionOfScan, true, _xTractProg);
							if (_tParams.isUsingOverlayPlaneMask)
							{
								float fillBarDistance = 0;
								_pre_plane = _pre_texture.Clone();
								_pre_plane = _pre_texture.FillAreaLERP(null,
									new RectF(fillBarDistance, fillBarDistance,
									          tWidth-2*fillBarDistance, tWidth-2*fillBarDistance).Quantize(),
										wPlane);
							}
							_detectionTime.MarkTime("Thread1 finished");
							_detectionState = detectionState.TextureExtracted;
						} catch (System.Exception e)
						{
							_engine.ReportError(e.Message+" STACK: "+e.StackTrace);
						}
						System.GC.Collect();
					});
				th.Priority = System.Threading.ThreadPriority.Normal;
				th.Start();
				_detectionTime.MarkTime("Thread1 started");
				_detectionState = detectionState.Waiting;
				if (GO_Plane != null)
					GO_Plane.setRendererEnabled(false);
				return updResult.OK;
			}
			else if ((_detectionState == detectionState.TextureExtracted))
			{
				// Masks are preloaded on the tick; only PrepareTextures runs on worker 2.
				var maskManager = new MaskManager(this);
				PreLoadMasks(maskManager);
				System.Threading.Thread th = new System.Threading.Thread(
						delegate()
					{
						try {
							PrepareTextures(_pre_texture, maskManager, _textures);
							// Without a plane mask, the plane-texture step is skipped.
							if ((_tParams.isUsingOverlayPlaneMask))
								_detectionState = detectionState.TexturePrepared;
							else
								_detectionState = detectionState.PlaneExtracted;
							_otherProg.Report_perc(30);
							_detectionTime.MarkTime("Thread2 finished");
						}
						catch (System.Exception e)
						{
							_engine.ReportError(e.Message+" STACK: "+e.StackTrace);
						}
					});
				_detectionState = detectionState.Waiting;
				th.Priority = System.Threading.ThreadPriority.Normal;
				th.Start();
				_detectionTime.MarkTime("Thread2 started");
				return updResult.OK;
			}
			else if ((_detectionState == detectionState.TexturePrepared))
			{
				// The plane image becomes a texture on the tick, not in a worker.
				_planetex = _pre_plane.toTexture2D(_engine);
				_pre_plane = null;
				_detectionState = detectionState.PlaneExtracted;
				_otherProg.Report_perc(60);
				_detectionTime.MarkTime("PlaneTex Generated");
				return updResult.OK;
			}
			else if ((_detectionState == detectionState.PlaneExtracted) && IsTracking())
			{
				// Requires tracking. OnCreated may disable the script, in which case _created
				// stays false.
				OnCreated();
				OnCreateFinished();
				_detectionTime.MarkTime("Instance created");
				if (!_enabled) return updResult.OK;
				_created = true;
				ATexture2D mainTex = null;
				// Images prepared by the worker are converted to textures here, on the tick.
				_textures.ConvertImages2Tex();
				_detectionTime.MarkTime("Textures converted");
				if (_textures.Stores("main"))
				{
					mainTex = _textures.Find("main");
				}
				ApplyTextures(mainTex, _textures);
				_detectionTime.MarkTime("Textures applied");
				if (_tParams.isUsingTexturePool && _tParams.isStoredInTextPool)
				{
					if (mainTex != null)
					{
						// The pool stores the main texture under the script name only when it is
						// the only texture.
						if (_textures.Count() == 1) TexPool.Add(scriptName,mainTex);
					}
				}
				if (_tParams.isUsingOverlayPlaneMask)
				{
					_planeMat_Self.setMainTexture(_planetex);
				}
				
				if (GO_Plane != null)
				{
					SetVisibility_GO(GO_Plane, _tParams.isUsingOverlayPlaneMask);
				}
				
				_detectionState = detectionState.AllApplied;
				
				ShowModel(true);
				_detectionTime.MarkTime("Model shown");
				_otherProg.Report_perc(100);
				return updResult.OK;
			}
			else if (_detectionState == detectionState.AllApplied)
			{
				if (IsTracking())
				{
					if (!IsModelDisplayed())
					{
						// isPaintable is always true on this path, so a re-shown model fires
						// OnShownBackSoon rather than OnShown.
						ShowModel(!isPaintable);
					}
				}
				return updResult.OK;
			}
			else
				return updResult.notTracking;
		}

		//normalizes vec by ros
		Vector2 _normalizeByROS(Vector2 arg)
		{
			return _tParams.RegionOfScan.PointToNormalized(arg);
		}
		#region overrided engine interface methods
		public override void upd_Init()
		{
			// Made before base.upd_Init, whose OnInit is where scripts call RequireTexture.
			_requiredTextures = new System.Collections.Generic.List<string>();
			base.upd_Init();
			// Pipeline state is reset after base.upd_Init, so it starts from capture regardless of
			// what base.upd_Init ran.
			_detectionState = detectionState.ReadyForRestart;
			_textures = new TextureList(_engine);
			_detectionTime = new TimeProfiler();
			_imgPicker = new BestImagePicker();
			_progInfo = new ProgressIndicator(100);
			_xTractProg = _progInfo.CreateReporter(1);
			_otherProg = _progInfo.CreateReporter(1);
			_getImgProg = _progInfo.CreateReporter(5);
			_progInfo.Clear();

			// The plane comes from the "local" bundle and stays hidden until the pipeline enables
			// it.
			if (isPaintable)
			{
				_go_plane = _engine.Instantiate_GameObject("local","OverlayPlane",_go_holder);
				if (_go_plane == null)
				{
					_engine.ReportWarning("ARC: Failed to instantiate OverlayPlane! Probably some bundle/folder problems.");
				}
				else
				{
					_go_plane.setRendererEnabled(false);
				}
			}
		}

		public override void upd_Disabled()
		{
			base.upd_Disabled();
			if (_requiredTextures != null)
			{
				_requiredTextures.Clear();
			}
		}
		#endregion
		/// <summary>
		/// Restarts the pipeline from capture and frees the textures. Since OnLostTooLong calls
		/// this, a timed-out marker is scanned again.
		/// </summary>
		public override void lbReset()
		{
			base.lbReset();
			_detectionState = detectionState.ReadyForRestart;
			if (_detectionTime != null) _detectionTime.ResetTimer();
			if (_progInfo != null) _progInfo.Clear();
			KillTextures();
			_pre_plane = null;
			_pre_texture = null;
			_camImg = null;
		}
		#region additional methods for changing texture parameters
		/// <summary>
		/// When a wrap region exists, the material's offset and scale come from it, expressed
		/// relative to the scan region.
		/// </summary>
		public void SetTexture(AMaterial m, ATexture2D t)
		{
			m.setMainTexture(t);
			if (_tParams.hasRegionOfTextureWrap())
			{
				var wrap = _tParams.RegionOfTextureWrap.Get_CoordsRelativeTo(_tParams.RegionOfScan, true);
				m.setMainTextureOffset(wrap.getPosition());
				m.setMainTextureScale(wrap.getSize());
			}
		}
		public void SetTexture(string objName, ATexture2D t, int matNum)
		{
			SetTexture(GOFind(objName).getMaterial(matNum), t);
		}
		public void SetTexture_List(string objNames, ATexture2D t, int matNum)
		{
			// Names are separated by "|" with surrounding spaces trimmed, so "a | b" sets "a" and
			// "b".
			var names = objNames.Split(new string[]{"|"}, StringSplitOptions.RemoveEmptyEntries);
			foreach (var i in names)
			{
				var on = i.TrimStart(' ').TrimEnd(' ');
				SetTexture(on, t, matNum);
			}
			
		}
		/// <param name="objName">Object name.</param>
		/// <param name="pooledName">Texture name to search in own pool.</param>
		/// <param name="resName">Texture name to search in associated bundle's assets, if not found in pool.</param>
		public void SetTexture_tryPooled(string objName, string pooledName, string resName)
		{
			ATexture2D tex;
			// A pooled texture takes precedence. Otherwise the bundles are searched, and a texture
			// found in neither throws.
			if (TexPool != null && TexPool.Stores(pooledName)) {
				tex = TexPool.Find(pooledName);
			} else {
				tex = AcquireTexture2d(resName, true);
				if (tex == null)
					tex = AcquireTexture2d(resName, false);
				if (tex == null) throw new Exception("PaintEngine: Script at "+scriptName+": Texture not found: "+resName);
			}
			SetTexture(objName, tex, 0);
		}
		public void SetTexture_tryPooled(string objName, string pooledName, ATexture2D tex, int matNum)
		{
			if (TexPool != null && TexPool.Stores(pooledName))
			{
				SetTexture(objName, TexPool.Find(pooledName), matNum);
			}
			else
			{
				SetTexture(objName, tex, matNum);
			}
		}
		#endregion
		#region textures
		/// <summary>
		/// Destroys the plane texture and clears the prepared texture list.
		/// </summary>
		public void KillTextures()
		{
			if (_textures != null) _textures.Clear();
			if (_planetex != null)
			{
				_planetex.Destroy();
				_planetex = null;
			}
		}
		/// <summary>
		/// Throws unless the script uses a texture pool. The listed names gate capture in the
		/// ReadyForRestart step.
		/// </summary>
		public void RequireTexture(string texName)
		{
			if (!_tParams.isUsingTexturePool)
			{
				throw new Exception("PaintEngine: Script at "+scriptName+": RequireTexture: Why require any textures from pool when no pool is used?");
			}
			_requiredTextures.Add(texName);
		}
		#endregion
		#region properties
		public detectionState DetState { get { return _detectionState; } }
		public float GetProgress() { if (_progInfo == null) return 0; return _progInfo.getProgress(); }
		/// <summary>
		/// Null when the params use no texture pool; otherwise the pool with the configured name.
		/// </summary>
		public TexturePool TexPool { get { return !_tParams.isUsingTexturePool ? null : TexturePool.Obtain(_tParams.texturePool_name); } }
		#endregion
		#region coordinate routinesfs
		/// <summary>
		/// creates a FastTranslator object for translating points from CamImg coords to frame coords
		/// </summary>
		public FastTranslator InitCoords(ARawImage img)
		{
			// Projects the scan region's four corners from target space to world space to image
			// frame. The translator maps the unit square's corners onto them.
			var reg = new RectF(0,0,1,1);
			Vector2 p00 = Transl_World2Frame_slow(Translate_TargetToWorld(_tParams.RegionOfScan.p00()),img.Width, img.Height),
			p01 = Transl_World2Frame_slow(Translate_TargetToWorld(_tParams.RegionOfScan.p01()),img.Width, img.Height),
			p11 = Transl_World2Frame_slow(Translate_TargetToWorld(_tParams.RegionOfScan.p11()),img.Width, img.Height),
			p10 = Transl_World2Frame_slow(Translate_TargetToWorld(_tParams.RegionOfScan.p10()),img.Width, img.Height);
			return new FastTranslator(
				reg.p01(), reg.p00(), reg.p10(), reg.p11(), 
				p00, p01, p11, p10);
		}
		#endregion//coord-routines
		#endregion
	}
}
