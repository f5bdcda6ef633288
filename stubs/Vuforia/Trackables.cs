// Stand-in for Vuforia's trackables and abstract behaviours: only what the project's code and a
// host call. The host plays the tracker: it hands each status in through OnTrackerUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN, UNDEFINED, NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> _handlers = new List<ITrackableEventHandler>();
        public string TrackableName { get; set; }
        public Status CurrentStatus { get; private set; } = Status.UNKNOWN;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { _handlers.Add(handler); }

        /// <summary>The tracker's call: each registered handler hears of a change of status.</summary>
        public void OnTrackerUpdate(Status newStatus)
        {
            var prev = CurrentStatus;
            if (prev == newStatus) return;
            CurrentStatus = newStatus;
            foreach (var h in _handlers.ToArray()) h.OnTrackableStateChanged(prev, newStatus);
        }
    }

    public abstract class ImageTargetAbstractBehaviour : TrackableBehaviour
    {
        Vector2 _size;
        /// <summary>The host gives the target's printed size.</summary>
        public void SetSize(Vector2 size) { _size = size; }
        public Vector2 GetSize() { return _size; }
    }
    public abstract class MultiTargetAbstractBehaviour : TrackableBehaviour { }
    public abstract class CylinderTargetAbstractBehaviour : TrackableBehaviour { }
    public abstract class ObjectTargetAbstractBehaviour : TrackableBehaviour { }
    public abstract class MarkerAbstractBehaviour : TrackableBehaviour { }

    public abstract class MaskOutAbstractBehaviour : MonoBehaviour
    {
        public Material maskMaterial;
    }

    public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }
    public abstract class CloudRecoAbstractBehaviour : MonoBehaviour { }
    public abstract class HideExcessAreaAbstractBehaviour : MonoBehaviour { }
    public abstract class KeepAliveAbstractBehaviour : MonoBehaviour { }
    public abstract class PropAbstractBehaviour : MonoBehaviour { }
    public abstract class ReconstructionAbstractBehaviour : MonoBehaviour { }
    public abstract class ReconstructionFromTargetAbstractBehaviour : MonoBehaviour { }
    public abstract class SmartTerrainTrackerAbstractBehaviour : MonoBehaviour { }
    public abstract class SurfaceAbstractBehaviour : MonoBehaviour { }
    public abstract class TextRecoAbstractBehaviour : MonoBehaviour { }
    public abstract class TurnOffAbstractBehaviour : MonoBehaviour { }
    public abstract class UserDefinedTargetBuildingAbstractBehaviour : MonoBehaviour { }
    public abstract class VideoBackgroundAbstractBehaviour : MonoBehaviour { }
    public abstract class VideoTextureRendererAbstractBehaviour : MonoBehaviour { }
    public abstract class VirtualButtonAbstractBehaviour : MonoBehaviour { }
    public abstract class WebCamAbstractBehaviour : MonoBehaviour { }

    public interface IUnityPlayer { }
    public class NullUnityPlayer : IUnityPlayer { }
    public class AndroidUnityPlayer : IUnityPlayer { }
    public class IOSUnityPlayer : IUnityPlayer { }
    public class PlayModeUnityPlayer : IUnityPlayer { }

    /// <summary>
    /// Vuforia starts in this behaviour's Start, which runs the started callbacks; one registered
    /// after that runs at once.
    /// </summary>
    public abstract class VuforiaAbstractBehaviour : MonoBehaviour
    {
        readonly List<Action> _started = new List<Action>();
        bool _running;
        public IUnityPlayer UnityPlayer { get; private set; }

        public void SetUnityPlayerImplementation(IUnityPlayer implementation) { UnityPlayer = implementation; }

        public void RegisterVuforiaStartedCallback(Action callback)
        {
            if (_running) callback();
            else _started.Add(callback);
        }

        void Start()
        {
            _running = true;
            foreach (var a in _started.ToArray()) a();
            _started.Clear();
        }
    }

    public static class VuforiaRuntimeUtilities
    {
        public static bool IsVuforiaEnabled() { return true; }
        /// <summary>There is no editor here.</summary>
        public static bool IsPlayMode() { return false; }
    }

    public interface IBehaviourComponentFactory { }

    public static class BehaviourComponentFactory
    {
        public static IBehaviourComponentFactory Instance { get; set; }
    }

    /// <summary>Marks a method that sets up a component factory.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class FactorySetter : Attribute { }
}
