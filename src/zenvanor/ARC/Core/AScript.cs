using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// Engine-neutral script. Its engine-side holder, an IDetector, comes through setDetector;
	/// upd_Init takes the holder's object and engine from it.
	/// </summary>
	public abstract class AScript : IScript
	{
		protected AGameObject _go_holder;
		protected AEngine _engine;
		protected string _scriptName;
		protected bool _enabled;
		private IDetector _detector;

		public string scriptName { get { return _scriptName; } }
		public AGameObject GO_Holder { get { return _go_holder; } }
		public AEngine getEngine() { return _engine; }

		public void setDetector(IDetector arg)
		{
			_detector = arg;
		}

		public virtual void upd_Init()
		{
			_go_holder = _detector.getHolder();
			_engine = _detector.getEngine();
			_enabled = true;
		}
		public virtual void upd_Tick() { }
		public virtual void upd_TickLate() { }
		public virtual void upd_Enabled() { }
		public virtual void upd_Disabled() { }
		public virtual void upd_Destroyed() { }

		public abstract ITrackable getTrackable();

		#region handed on to the detector
		public Vector2 getTargetSize() { return _detector.getTargetSize(); }
		public Vector2 ScreenPointToFrame(Vector2 screen, int camImgW, int camImgH) { return _detector.ScreenPointToFrame(screen, camImgW, camImgH); }
		public void SetUpCamera() { _detector.SetUpCamera(); }
		public ARawImage GetCameraImage(ATrackableScript arg) { return _detector.GetCameraImage(arg); }
		#endregion

		public void DebugLog(string s) { _engine.DebugLog(s); }

		/// <summary>
		/// Searches the holder's descendants first, then the whole scene. Null when nothing has
		/// that name.
		/// </summary>
		public AGameObject GOFind(string name)
		{
			AGameObject result = _engine.FindGameObject(name, _go_holder, true);
			if (result == null) result = _engine.FindGameObject(name, null, true);
			return result;
		}

		#region debug display
		public static bool DebugParamsDisplay_enabled;
		// Keeps the order in which names first came; the extraction threads write here too.
		private static readonly List<string> _debugNames = new List<string>();
		private static readonly Dictionary<string, string> _debugValues = new Dictionary<string, string>();

		public static void DebugParamsDisplay_Update(string name, string value)
		{
			lock (_debugValues)
			{
				if (!_debugValues.ContainsKey(name)) _debugNames.Add(name);
				_debugValues[name] = value;
			}
		}
		public static string DebugParamsDisplay_GetText()
		{
			var sb = new StringBuilder();
			lock (_debugValues)
			{
				foreach (var name in _debugNames) sb.Append(name).Append(": ").Append(_debugValues[name]).Append('\n');
			}
			return sb.ToString();
		}
		#endregion
	}
}
