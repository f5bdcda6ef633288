using System;
using UnityEngine;
using System.Linq;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// The set of user-defined parameters of the IDetectable.
	/// </summary>
	public class TrackableParams
	{
		
		private ATrackable _parent;
		
		/// <summary>
		/// The image to be shown when Size of target is less than 50%
		/// </summary> 
		public ATexture2D overlay_TooFar;
		/// <summary>
		/// The image to be shown when scan is incomplete.
		/// </summary>
		public ATexture2D overlay_Incomplete;
		/// <summary>
		/// The image to be shown when one is trying to scan a target from an angle.
		/// </summary>
		public ATexture2D overlay_WrongAngle;
		/// <summary>
		/// The material of the plane used for scan process indication, when clicking inside the RegionOfScan.
		/// </summary> 
		public AMaterial scanPlaneMat_Good;
		/// <summary>
		/// The material of the plane used for scan process indication, when clicking outside the RegionOfScan.
		/// </summary>
		public AMaterial scanPlaneMat_Bad;

		/// <summary>
		/// The name of packed texturePool. Example: "TexPack".
		/// </summary>
		public string texturePool_name;
		/// <summary>
		/// The name of background music mp3 track that you can place next to object. Warning: this is not mono sound source! Example: "BgMusic.mp3".
		/// </summary>
		public string bgMusicTrack_name;
		/// <summary>
		/// The name of the GO that the Script.GetAnimationController() routes. Use this parameter if you assign the ITrackableScript to one gameObject (for example, 
		/// marker) but the actual animation part is placed in the child GO or any gameobject in the scene.
		/// </summary> 
		public string animationObject_name;
		/// <summary>
		/// The name of GO, that the Script.GetAudioController() routes. It's useful, if you want some particular sources to ignore Listener's position and play in the mono mode. Default: "AudioObj".  
		/// </summary>
		public string audioObject_name;
		/// <summary>
		/// The name of the assetbundle for fetching all the animations and textures used within the engine - with the form "xxx.assetBundle". Example: "GirlSuck1.assetBundle".
		/// </summary>
		public string bundle_name;
		/// <summary>
		/// The name of downloaded as an asset bundle prefab package. You'd like to use this option if you don't want to embed the animation and models
		///  packages within the game bundle to reduce it's initial size or to be able to switch the models connected to each marker in real time.
		/// </summary>
		public string prefab_name;
		/// <summary>
		/// The name of common resource bundle, that contains the default resources, such as common music, etc. Default: "Generic".
		/// </summary>
		public string commonBundle_name;

		/// <summary>
		/// Indicates wether texture belongs to the local pool or not.
		/// </summary>		
		public bool isStoredInTextPool;
		/// <summary>
		/// The region on model to be used as the part of scan. Used in order to create not-rectangular targets. Use (0,0,1,1) if you don't need this.
		/// Example: RegionOfScan = new RectF(0.1f, 0.2f, 0.5f, 0.4f); //(x,y,width,height) - from 0 to 1
		/// </summary>  
		public RectF RegionOfScan;
		RectF _regionOfTextureWrap;
		bool _rOTinit;


		/// <summary>
		/// Reports whether during the RegionOfScan definition a TrackableBehaviour was touched.
		/// </summary>
		public bool traceClicks;
		/// <summary>
		/// How long after tracking loss the texture will stay before release.
		/// </summary>
		public TimeSpan markerLossTimeout;
		
		bool _isUsingOverlayPlaneMask;
		ATexture2D _overlayPlaneMask_MaskTexture;
		
		
		/// <summary>
		/// The parent must have an engine: both scan plane materials are created from it, green and
		/// red at alpha 128 of 255.
		/// </summary>
		public TrackableParams(ATrackable parent)
		{
			if (parent == null) throw new System.Exception("PaintEngine: TrackableParams constructor: parent can't be null");
			_parent = parent;
			
			scanPlaneMat_Good = parent.getEngine().Create_AMaterial(true, false);
			scanPlaneMat_Good.setColor(new UnityEngine.Color32(0, 255, 0, 128));
			scanPlaneMat_Bad = parent.getEngine().Create_AMaterial(true, false);
			scanPlaneMat_Bad.setColor(new UnityEngine.Color32(255, 0, 0, 128));
			
			animationObject_name = string.Empty;
			audioObject_name = "AudioObj";
			bgMusicTrack_name = string.Empty;
			texturePool_name = string.Empty;
			bundle_name = string.Empty;
			prefab_name = string.Empty;
			commonBundle_name = "Generic";
			
			RegionOfScan = new RectF(0, 0, 1, 1);
			// The getter never returns this value; it falls back to RegionOfScan until a value is
			// set. Only ToString shows it.
			_regionOfTextureWrap = new RectF(-1, -1, -1, -1);
			_rOTinit = false;
			// Goes through the property, so the mask flag also starts as false.
			overlayPlaneMask_MaskTexture = null;
			isStoredInTextPool = true;
			traceClicks = false;
			// Textures stay for 3 seconds after the marker is lost.
			markerLossTimeout = new TimeSpan(0,0,3);
		}
		/// <summary>
		/// Use this parameter if you'd like to wrap texture over non-rectangular RegionOfScan, otherwise it will be cut off. Example: RegionOfTextureWrap = new RectF(0f, 0.185f, 1f, 0.45f);
		/// </summary>
		public RectF RegionOfTextureWrap
		{
			get
			{
				if (!_rOTinit) return RegionOfScan;
				
				return _regionOfTextureWrap;
			}
			set
			{
				_rOTinit = true;
				_regionOfTextureWrap = value;
			}
		}
		
		public bool hasRegionOfTextureWrap()
		{
			return _rOTinit;
		}
		/// <summary>
		/// Indicates whether texture pool is being used.
		/// </summary>
		public bool isUsingTexturePool
		{
			// An empty name means no pool; a null name would count as a pool in use.
			get { return texturePool_name != string.Empty; }
		}
		
		/// <summary>
		/// Indicates whether overlay plane or whole target can be shown.
		/// </summary>
		public bool isUsingOverlayPlaneMask
		{
			get { return _isUsingOverlayPlaneMask; }
		}
		/// <summary>
		/// Mandatory mask-texture for shadowing up non-rectangular target. Example: overlayPlaneMask_MaskTexture = engine.Acquire_ATexture2d("local", "mask.png"); //place image file mask.png in the Resource folder.
		/// </summary>
		public ATexture2D overlayPlaneMask_MaskTexture 
		{
			get
			{
				return _overlayPlaneMask_MaskTexture;
			}
			set
			{
				// Setting null turns the mask off; any texture turns it on.
				_isUsingOverlayPlaneMask = value != null;
				_overlayPlaneMask_MaskTexture = value;
			}
		}

		public void Init_res()
		{
			// Each overlay is taken from the trackable first and falls back to the engine's
			// "local" source when that returns null.
			overlay_TooFar = _parent.AcquireTexture2d("overlay_toofar",true);
			if (overlay_TooFar == null)
				overlay_TooFar = _parent.getEngine().Acquire_ATexture2d("local", "overlay_toofar");
			
			overlay_Incomplete = _parent.AcquireTexture2d("overlay_incomplete",true);
			if (overlay_Incomplete == null)
				overlay_Incomplete = _parent.getEngine().Acquire_ATexture2d("local", "overlay_incomplete");
			
			overlay_WrongAngle = _parent.AcquireTexture2d("overlay_wrongangle",true);
			if (overlay_WrongAngle == null)
				overlay_WrongAngle = _parent.getEngine().Acquire_ATexture2d("local", "overlay_wrongangle");
			
		}
		
		
		#region Params Debug info
		/// <summary>
		/// Returns the string data displaying used engine's internal parameters.
		/// </summary>
		public override string ToString()
		{
			// Lists only some fields; the wrap region is shown raw, even when it was never set.
			string result = string.Empty;
			result += "animationObject_name: " + animationObject_name + "\r\n";
			result += "audioObject_name: " + audioObject_name + "\r\n";
			result += "bgMusicTrack_name: " + bgMusicTrack_name + "\r\n";
			result += "texturePool_name: " + texturePool_name + "\r\n";
			result += "bundle_name: " + bundle_name + "\r\n";
			result += "RegionOfScan: " + RegionOfScan.ToString() + "\r\n";
			result += "_regionOfTextureWrap: " + _regionOfTextureWrap.ToString() + "\r\n";
			result += "isStoredInTextPool: " + isStoredInTextPool.ToString() + "\r\n";
			return result;
		}

		#endregion
	}
}
