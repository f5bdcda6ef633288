using UnityEngine;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// The engine-side holder of a script: its object, its engine, the target and the camera.
	/// </summary>
	public interface IDetector
	{
		AGameObject getHolder();
		AEngine getEngine();
		Vector2 getTargetSize();
		Vector2 ScreenPointToFrame(Vector2 screen, int camImgW, int camImgH);
		void SetUpCamera();
		ARawImage GetCameraImage(ATrackableScript arg);
	}
}
