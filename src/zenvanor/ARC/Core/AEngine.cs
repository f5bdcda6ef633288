/*
 * Abstract engine the core works through: platform and memory queries, logging, scene search and
 * screen mapping, creation of materials, textures and assets, particle settings, the interface
 * overlay and the trackable events. A concrete engine overrides each abstract member. The one
 * concrete member, the two-argument SetInterfaceOverlay, drops its trackable and forwards to the
 * one-argument form, so an override of that form handles every overlay change.
 */
using UnityEngine;

namespace zenvanor.ARC.Core
{
	/// <summary>
	/// What the core asks of the engine: objects, assets, input, device and the trackable events.
	/// </summary>
	public abstract class AEngine
	{
		public abstract Platform getPlatform();
		public abstract int getMemorySize();
		public abstract bool isDebugging();
		public abstract void DebugLog(string s);
		public abstract void ReportError(string s);
		public abstract void ReportWarning(string s);
		public abstract void setUpDevice();

		public abstract AGameObject getMainCamera();
		public abstract AGameObject getGObyScreenPoint(Vector2 ScreenPXcoords);
		public abstract Vector2 WorldToScreenPoint(Vector3 world);
		public abstract Vector2 getMousePosition();
		public abstract bool getClickedOrTouched();
		/// <summary>
		/// rec defaults to false; AScript.GOFind passes true, first with its holder as parent and
		/// then with null.
		/// </summary>
		public abstract AGameObject FindGameObject(string childName, AGameObject parent, bool rec = false);

		public abstract AMaterial Create_AMaterial(bool isTransparent, bool isMasked);
		public abstract ATexture2D CreateEmptyTexture(int w, int h);
		public abstract ATexture2D Create_ATexture2D(int w, int h);
		public abstract AGameObject Instantiate_GameObject(string bundle_name, string asset_name, AGameObject parent);
		public abstract ATexture2D Acquire_ATexture2d(string bundle_name, string asset_name);
		public abstract AGameObject Acquire_AGameObject(string bundle_name, string asset_name);
		public abstract void UnloadUnusedStuff();

		/// <summary>
		/// The particle setters take the object that carries the particles rather than a wrapper of
		/// their own.
		/// </summary>
		public abstract void particles_setEnabled(AGameObject __go, bool __enabled);
		public abstract void particles_setEmissionRate(AGameObject __go, float __rate);
		public abstract void particles_setStartSpeed(AGameObject __go, float __speed);
		public abstract void particles_setDisplayCap(AGameObject __go, int __cap);

		public abstract void SetInterfaceOverlay(ATexture2D arg);
		/// <summary>
		/// The trackable that asks is not needed: there is one overlay on screen.
		/// </summary>
		public void SetInterfaceOverlay(ATrackable its, ATexture2D arg) { SetInterfaceOverlay(arg); }

		public abstract void OnModelShown_Invoke(ATrackable its);
		public abstract void OnModelHidden_Invoke(ATrackable its);
		public abstract void OnMarkerDetected_Invoke(ATrackable its);
		public abstract void OnMarkerLost_Invoke(ATrackable its);
		public abstract void OnMarkerLostTooLong_Invoke(ATrackable its);
		public abstract void OnMarkerVisibleTick_Invoke(ATrackable its);
	}
}
