/*
 * MonoBehaviour base that connects a Unity object carrying a Vuforia trackable to the engine's
 * script and trackable objects. Unity lifecycle callbacks are forwarded to getScript(), and
 * Vuforia status changes go to getTrackable(). Static flags shared by every instance record
 * whether Vuforia has started and whether the camera frame format and focus mode are set.
 * SetUpCamera sets them once Vuforia has started, and ResetCam clears the format and focus flags
 * on Start, pause and destroy. GetCameraImage returns null until both Vuforia start and the format
 * are in place, and screen points can be mapped into camera-frame coordinates.
 */
using System;
using UnityEngine;
using zenvanor.ARC.Core;
using Vuforia;

namespace zenvanor.ARC.Impl
{
    public abstract class AUnityScript : MonoBehaviour, IDetector, ITrackableEventHandler
    {
        #region Static fields

        /// <summary>
        /// Set only when SetFrameFormat succeeds; while false, GetCameraImage returns null and
        /// SetUpCamera tries the format again.
        /// </summary>
        static bool _format_Registered;
        static bool _focus_Registered;
        /// <summary>
        /// Set by OnQCARStarted; ResetCam leaves it alone, so it stays true across pauses.
        /// </summary>
        static bool _vuforiaInitFinished;
        /// <summary>
        /// Format chosen by SetUpCamera and used when requesting camera images; Unknown until
        /// SetUpCamera runs.
        /// </summary>
        static pixelFormat _pxFormat;
        
        #endregion

        #region static functions

        static AUnityScript()
        {
            ResetCam();
            _vuforiaInitFinished = false;

            _pxFormat = pixelFormat.Unknown;
        }

        public pixelFormat getPXFormat()
        {
            return _pxFormat;
        }

        /// <summary>
        /// Forces the camera frame format and focus mode to be set up again.
        /// </summary>
        public static void ResetCam()
        {
            _format_Registered = false;
            _focus_Registered = false;
        }
        #endregion

        #region Mono Events
        void OnApplicationPause(bool Paused)
        {
            // Only pausing resets the flags, so after resume GetCameraImage returns null until
            // SetUpCamera applies the format again.
            if (Paused) ResetCam();
        }
        void OnDestroy()
        {
            ResetCam();

            getScript().upd_Destroyed();
        }

        void OnEnable()
        {
            getScript().upd_Enabled();
        }

        void OnDisable()
        {
            getScript().upd_Disabled();
        }

        /// <summary>
        /// The order matters: _engine is assigned before the holder lookup casts it to
        /// UnityEngineWrapper, and both the tracking handler and the Vuforia callback are
        /// registered before the script's upd_Init runs.
        /// </summary>
        void Start()
        {
            _enabled = true;

            _engine = UnityEngineWrapper.Main;

            ResetCam();

            _go_holder = ((UnityEngineWrapper)_engine).getGOWrapper(gameObject);

            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }

            // Requires a VuforiaBehaviour in the scene; its started callback sets the shared flag
            // that SetUpCamera and GetCameraImage wait for.
            VuforiaBehaviour qcar = (VuforiaBehaviour)FindObjectOfType(typeof(VuforiaBehaviour));
            qcar.RegisterVuforiaStartedCallback(OnQCARStarted);

            getScript().upd_Init();
        }
        void Update()
        {
            // Disable() stops these per-frame ticks but does not affect the enable, disable and
            // destroy forwards.
            if (_enabled) getScript().upd_Tick();
        }
        void LateUpdate()
        {
            if (_enabled) getScript().upd_TickLate();
        }

        void OnGUI()
        {
            ITrackable trackingArea = getTrackable();

            if (trackingArea == null) return;

            if (trackingArea.IsTracking())
            {
                UnityEngineWrapper wrapper = (UnityEngineWrapper)_engine;
                // The guidance overlay is drawn only while the target is tracked but the model is
                // not displayed, and only when the wrapper holds an overlay texture.
                if ((!getTrackable().IsModelDisplayed()) && (wrapper.overlay != null))
                {
                    RectF screen = new RectF(0, 0, Screen.width, Screen.height);
                    RectF overlay = new RectF(0, 0, wrapper.overlay.width, wrapper.overlay.height);
                    RectF pos = screen.LocateInside(overlay, 25);
                    // ScaleToFit keeps the texture's aspect ratio inside the rectangle that
                    // LocateInside computed.
                    GUI.DrawTexture(new Rect(pos.getPosition(), pos.getSize()), wrapper.overlay, ScaleMode.ScaleToFit);
                }

                if (AScript.DebugParamsDisplay_enabled)
                    GUI.Label(new Rect(10, 10, 150, 300), AScript.DebugParamsDisplay_GetText());
            }
        }
        #endregion 

        #region fields

        protected AGameObject _go_holder;
        protected AEngine _engine;
        protected string _scriptName;
        protected bool _enabled;
        
        public string scriptName { get { return _scriptName; } }
        
        public AGameObject getHolder() { return _go_holder; }
        public AEngine getEngine() { return _engine; }

        TrackableBehaviour mTrackableBehaviour;
        #endregion

        #region Utility abstract
        public abstract ITrackable getTrackable();
        /// <summary>
        /// getScript() is used directly by every lifecycle forward, including OnEnable, which Unity
        /// calls before Start. getTrackable() may return null, and OnGUI and
        /// OnTrackableStateChanged return early in that case.
        /// </summary>
        public abstract IScript getScript();
        #endregion

        #region Utility stuff

        public void Enable()
        {
            _enabled = true;
        }

        public void Disable()
        {
            _enabled = false;
        }
        #endregion
        #region Vuforia Events

        public void OnTrackableStateChanged(
            TrackableBehaviour.Status previousStatus,
            TrackableBehaviour.Status newStatus)
        {
            if (getTrackable() == null) return;

            // DETECTED, TRACKED and EXTENDED_TRACKED all count as tracking, and the second
            // argument tells whether extended tracking is in use. In the else branch that flag is
            // always false, because EXTENDED_TRACKED is handled above.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                    newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                getTrackable().OnTrackingStateUpdate(true, newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED);
            }
            else
            {
                getTrackable().OnTrackingStateUpdate(false, newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED);
            }
        }

        #endregion
		
		#region Vuforia Functions
		
		/// <summary>
		/// Only RGB888 and RGBA8888 map across in either direction; any other value becomes the
		/// unknown format.
		/// </summary>
		public static Vuforia.Image.PIXEL_FORMAT ConvertPxFormat_toVuf(pixelFormat arg)
		{
			switch (arg)
			{
			case pixelFormat.RGB888:
				return Vuforia.Image.PIXEL_FORMAT.RGB888;
			case pixelFormat.RGBA8888:
				return Vuforia.Image.PIXEL_FORMAT.RGBA8888;
			default:
				return Vuforia.Image.PIXEL_FORMAT.UNKNOWN_FORMAT;
			}
		}
		public static pixelFormat ConvertPxFormat_fromVuf(Vuforia.Image.PIXEL_FORMAT arg)
		{
			switch (arg)
			{
			case Vuforia.Image.PIXEL_FORMAT.RGB888:
				return pixelFormat.RGB888;
			case Vuforia.Image.PIXEL_FORMAT.RGBA8888:
				return pixelFormat.RGBA8888;
			default:
				return pixelFormat.Unknown;
			}
		}
		
		/// <summary>
        /// Returns the most recent image from the camera.
        /// </summary>
		public ARawImage GetCameraImage(ATrackableScript arg)
		{
			//Check if all the operational Vuforia stuff is present
			if (!_vuforiaInitFinished) return null; 			
            if (CameraDevice.Instance == null) return null;
			if (!_format_Registered) return null;
			
			// Requests a frame in the format registered by SetUpCamera and converts the reported
			// format back, passing stride and pixel data on unchanged.
			Image img = CameraDevice.Instance.GetCameraImage(ConvertPxFormat_toVuf(_pxFormat));
			if (img == null) return null;
			return ARawImage.Create(ConvertPxFormat_fromVuf(img.PixelFormat), img.Width, img.Height, img.Stride, img.Pixels, arg);			
		}
		
		/// <summary>
        /// Returns tracking id marker size.
        /// </summary>
        public Vector2 getTargetSize()
        {
            ImageTargetBehaviour itb = GetComponent<ImageTargetBehaviour>();
            
            if (itb == null) throw new System.Exception("ITrackableScript: Somehow you've managed to assign ITrackableScript to a GameObject \"" + gameObject.name + "\" with no ImageTargetBehaviour component.");
            
            return itb.GetSize();
        }

        /// <summary>
        /// Apply the image to the target and all the escendants. 
        /// </summary>
        public void SetTexture_AllKids(AGameObject where, ATexture2D arg)
        {
            Texture2D t = ((UnityTexture2D)arg).getNativeTexture();
            GameObject go = ((UnityGameObject)where).getNativeGO();
            // The false argument skips inactive descendants, so they keep their old texture;
            // Renderer.material gives each renderer its own material instance.
            Renderer[] rends = go.GetComponentsInChildren<Renderer>(false);
            foreach (Renderer r in rends)
                r.material.mainTexture = t;
        }
		/// <summary>
        /// Inits the Vuforia camera - this should be called only once per scene or after scene switch.
        /// </summary>
        public void SetUpCamera()
        {
            if (!_vuforiaInitFinished)
                return;

            //Set format 1 time per session
            if (!_format_Registered)
            {
                // RGB888 is the default, and Windows and OSX use RGBA8888 instead.
                _pxFormat = pixelFormat.RGB888;
                Platform pf = UnityEngineWrapper.Main.getPlatform();
				if ((pf == Platform.Windows) || (pf == Platform.OSX))
					_pxFormat = pixelFormat.RGBA8888;
				
                // The flag is set only when Vuforia accepts the format, so a failed attempt is
                // retried on the next call.
                if (CameraDevice.Instance.SetFrameFormat(ConvertPxFormat_toVuf(_pxFormat), true))
                {
                    Debug.Log("ZENVANOR: VUFORIA PX FORMAT SET: " + _pxFormat);
                    _format_Registered = true;
                }
                else Debug.Log("Cam pixel format setting FAILED!");
            }

            //Set focus mode 1 time per session
            if (!_focus_Registered)
            {
                // Continuous autofocus is tried first, then normal; if both fail the flag stays
                // false and the next call tries again.
                if (CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO))
                {
                    Debug.Log("ZENVANOR: VUFORIA CAMERA FOCUS MODE SET TO CONTINOUS AUTO!");
                    _focus_Registered = true;
                }
                else
                    if (CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL))
                    {
                        Debug.Log("ZENVANOR: VUFORIA CAMERA FOCUS MODE SET TO NORMAL!");
                        _focus_Registered = true;
                    }
                    else
                        Debug.Log("ZENVANOR: Cam focus mode setting FAILED!");
            }
        }
		
		/// <summary>
        /// Some Vuforia workaround. Convertation form screen coords to camera frame coords.
        /// </summary>
		public UnityEngine.Vector2 ScreenPointToFrame(UnityEngine.Vector2 screen, int camImgW, int camImgH)
        {
            VuforiaRenderer.VideoBGCfgData config = VuforiaRenderer.Instance.GetVideoBackgroundConfig();

            // These are the screen offsets of the video background's corner: half the space left
            // around it plus its configured position. Example: a screen 1280 wide, a video 1600
            // wide and position 0 give (1280-1600)/2 = -160.
            float vidWidth = (Screen.width - config.size.x) / 2.0f + config.position.x;
            float vidHeight = (Screen.height - config.size.y) / 2.0f + config.position.y;

            Vector2 c = new Vector2();
            if ((Application.platform == RuntimePlatform.WindowsPlayer) ||
                (Application.platform == RuntimePlatform.WindowsEditor) ||
                (Application.platform == RuntimePlatform.OSXEditor) ||
                (Application.platform == RuntimePlatform.OSXPlayer) ||
                (Screen.orientation == ScreenOrientation.LandscapeLeft) ||
                (Screen.orientation == ScreenOrientation.LandscapeRight))
            {
                // Shift by the offset, then scale by the camera size over the video size. Example:
                // screen.x 480 with offset -160, camImgW 640 and video width 1600 gives
                // (480+160)*640/1600 = 256.
                c.x = (screen.x - vidWidth) * camImgW / config.size.x;
                c.y = (screen.y - vidHeight) * camImgH / config.size.y;

                // In LandscapeRight x is mirrored against the image width; in every other case in
                // this branch y is mirrored against the image height.
                if (Screen.orientation == ScreenOrientation.LandscapeRight)
                    return new Vector2(camImgW - c.x, c.y);

                return new Vector2(c.x, camImgH - c.y);
            }

            //Portrait mode
            c.x = (screen.y - vidHeight) * camImgW / config.size.y;
            // In portrait the axes swap: the line above maps screen y to image x, and this line
            // maps screen x to image y, mirrored against the image height.
            c.y = camImgH - ((screen.x - vidWidth) * camImgH / config.size.x);

            // PortraitUpsideDown mirrors y back, while ordinary portrait mirrors x instead.
            if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                return new Vector2(c.x, camImgH - c.y);

            return new Vector2(camImgW - c.x, c.y);
        }
		
		/// <summary>
		/// Registered in Start; once it fires, SetUpCamera and GetCameraImage stop returning early.
		/// </summary>
		void OnQCARStarted()
        {
            _vuforiaInitFinished = true;
        }
		
		#endregion
    }
}
