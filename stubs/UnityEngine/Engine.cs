// Stand-in for the Unity engine's camera, physics, device and asset services: only what the
// project's code and a host call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public static class Application
    {
        /// <summary>This machine's platform; settable for tests.</summary>
        public static RuntimePlatform platform = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 640;
        public static int height { get; private set; } = 480;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown = true;
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;
        /// <summary>
        /// fullscreen is ignored in this stub; Unity switches full-screen mode with it.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true in this stub; in Unity it is true in the Editor and in development builds
        /// only.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Console.WriteLine("Log: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class SystemInfo
    {
        /// <summary>The memory the runtime sees, in MB.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
    }

    /// <summary>The pointer and this frame's press, both set by the host.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButtonDown;
        /// <summary>
        /// Only button 0 is ever reported in this stub, unlike Unity, which reports each mouse
        /// button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object o;
            return _assets.TryGetValue(path, out o) ? o : null;
        }
        /// <summary>The host's way to ship an asset; a GameObject leaves the scene, being a prefab.</summary>
        public static void Add(string path, Object asset)
        {
            var go = asset as GameObject;
            if (go != null) go.TakeOutOfScene();
            _assets[path] = asset;
        }
        /// <summary>Nothing to free: assets live as long as the process.</summary>
        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object { }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
    }

    /// <summary>There is no renderer here: these draw nothing.</summary>
    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void Label(Rect position, string text) { }
    }

    /// <summary>
    /// A pinhole over Screen.width × Screen.height, origin bottom left; fieldOfView is vertical.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// Any Camera in the scene in this stub, unlike Unity, which returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        float FocalPx { get { return Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        /// <summary>z is the depth along forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.worldRotation.inverse * (position - transform.position);
            float f = FocalPx;
            return new Vector3(Screen.width / 2f + p.x * f / p.z, Screen.height / 2f + p.y * f / p.z, p.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float f = FocalPx;
            var dir = new Vector3((position.x - Screen.width / 2f) / f, (position.y - Screen.height / 2f) / f, 1f);
            return new Ray(transform.position, transform.worldRotation * dir);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled collider, taken as an axis-aligned box of its object's world scale
        /// around its position.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled) continue;
                var center = c.transform.position;
                var half = c.transform.lossyScale * 0.5f;
                // Unlike Unity, collider shape and rotation are ignored, and because tmin starts
                // at 0 a ray that starts inside a box hits it, which Unity does not report.
                float tmin = 0f, tmax = float.MaxValue;
                if (!Slab(ray.origin.x, ray.direction.x, center.x, Math.Abs(half.x), ref tmin, ref tmax)) continue;
                if (!Slab(ray.origin.y, ray.direction.y, center.y, Math.Abs(half.y), ref tmin, ref tmax)) continue;
                if (!Slab(ray.origin.z, ray.direction.z, center.z, Math.Abs(half.z), ref tmin, ref tmax)) continue;
                if (tmin < best)
                {
                    best = tmin;
                    hit.collider = c;
                }
            }
            return hit.collider != null;
        }
        static bool Slab(float o, float d, float c, float h, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-9f) return o >= c - h && o <= c + h;
            float t1 = (c - h - o) / d, t2 = (c + h - o) / d;
            if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
            tmin = Math.Max(tmin, t1);
            tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Disc = 4 }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public LightType type = LightType.Point;
    }

    /// <summary>
    /// Emits emissionRate particles a second by the wall clock while playing, up to maxParticles;
    /// nothing moves them.
    /// </summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float emissionRate = 10f;
        public float startSpeed = 5f;
        public int maxParticles = 1000;
        int _kept;
        DateTime _since;

        public int particleCount
        {
            get { return isPlaying ? Math.Min(maxParticles, _kept + (int)(emissionRate * (DateTime.Now - _since).TotalSeconds)) : _kept; }
        }
        public void Play()
        {
            if (isPlaying) return;
            _since = DateTime.Now;
            isPlaying = true;
        }
        public void Stop()
        {
            _kept = particleCount;
            isPlaying = false;
        }
        public void Clear()
        {
            _kept = 0;
            _since = DateTime.Now;
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }
}
