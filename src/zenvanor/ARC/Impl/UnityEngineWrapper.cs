/*
 * Adapts the Unity runtime to the engine-neutral AEngine API through a lazily created singleton.
 * It loads assets, answers platform, input, camera and physics queries, drives particle systems
 * and raises tracking events. Every wrapper it hands out is cached in one dictionary keyed by the
 * native Unity object, so asking again for the same object returns the same wrapper. getWrapper
 * wraps textures, lights and materials, getPersonalWrapper wraps audio sources and animations, and
 * getGOWrapper wraps game objects. Asset loading first goes through replaceable static delegates,
 * then falls back to Resources when a delegate returns nothing or the bundle is "local".
 */
using zenvanor.ARC.Core;
using System;
using System.Collections.Generic;
using System.Linq;

using Debug = UnityEngine.Debug;
using UnityEngine;

namespace zenvanor.ARC.Impl {
  public class UnityEngineWrapper : AEngine {

    /// <summary>
    /// Signature of the replaceable asset loaders: they take a bundle name and an asset name and
    /// return the loaded object or null.
    /// </summary>
    public delegate UnityEngine.Object AcquireDelegate(string bundle, string asset);


    private static UnityEngineWrapper _main;

    /// <summary>
    /// Cache from native object to wrapper, shared by all wrapper factories; this class only adds
    /// entries and never removes them.
    /// </summary>
    private Dictionary<UnityEngine.Object, AEngineObject> _objects;

    /// <summary>
    /// Public so that other code can swap in its own loaders; each Acquire_*_native call skips
    /// these delegates when the bundle is "local".
    /// </summary>
    public static AcquireDelegate AcquireTexture2d_deleg;
    public static AcquireDelegate AcquireGameObject_deleg;
    public static AcquireDelegate AcquireAudioClip_deleg;
    public static AcquireDelegate AcquireTextAsset_deleg;

    /// <summary>
    /// Native texture last passed to SetInterfaceOverlay, or null when none is set.
    /// </summary>
    public Texture2D overlay;

    public UnityEngineWrapper() : base() {
      _objects = new Dictionary<UnityEngine.Object, AEngineObject>();
      overlay = null;
      // Scales the texture pool limit with system memory in megabytes. For example, 2048 MB gives
      // (2048-768)/256 = 5, so 6 pools. Anything below 1024 MB gives 1, because Math.Max clamps
      // negative quotients to 0.
      TexturePool.maxPoolsStored = 1 + (uint)Math.Max(0, (getMemorySize() - 768) / 256);
      AScript.DebugParamsDisplay_enabled = Debug.isDebugBuild;
    }

    static UnityEngineWrapper() {
      // The static constructor runs before the type is first used, so the loader delegates are set
      // before any Acquire_*_native call.
      Init_AcqDelegs();
    }


    /// <summary>
    /// Hides the base Main with the Unity-specific instance; the first access builds it and every
    /// later access returns that same object.
    /// </summary>
    public new static UnityEngineWrapper Main {
      get {
        if (_main == null)
          _main = new UnityEngineWrapper();
        return _main;
      }
    }

    /// <summary>
    /// Editor and standalone player of one desktop OS map to the same platform; every Unity
    /// platform not listed maps to Unknown.
    /// </summary>
    private Core.Platform Convert_PlatformFromUnity(RuntimePlatform arg) {
      if (arg == RuntimePlatform.IPhonePlayer)
        return Core.Platform.IOS;
      else if (arg == RuntimePlatform.OSXPlayer || arg == RuntimePlatform.OSXEditor)
        return Core.Platform.OSX;
      else if (arg == RuntimePlatform.WindowsPlayer || arg == RuntimePlatform.WindowsEditor)
        return Core.Platform.Windows;
      else if (arg == RuntimePlatform.Android)
        return Core.Platform.Android;
      else
        return Core.Platform.Unknown;
    }

    public override Core.Platform getPlatform() {
      return Convert_PlatformFromUnity(Application.platform);
    }

    public override void DebugLog(string s) {
      Debug.Log(s);
    }

    public override bool isDebugging() {
      return Debug.isDebugBuild;
    }

    public override AGameObject getMainCamera() {
      // Camera.main is the enabled camera tagged MainCamera; its wrapper comes from the shared
      // cache.
      return getGOWrapper(Camera.main.gameObject);
    }

    public override Core.AGameObject getGObyScreenPoint(Vector2 ScreenPXcoords) {
      RaycastHit hit;
      // Casts back to the Unity wrapper to reach the native Camera, then casts a ray from that
      // camera through the given pixel position.
      Ray ray = ((UnityGameObject)getMainCamera()).getNativeGO().GetComponent<Camera>().ScreenPointToRay(ScreenPXcoords);
      // Only colliders can be hit, so a click on empty space, or on an object whose collider is
      // disabled, returns null.
      if (Physics.Raycast(ray, out hit)) {
        return getGOWrapper(hit.collider.gameObject);
      }
      return null;
    }

    public override void SetInterfaceOverlay(ATexture2D arg) {
      if (arg == null)
        overlay = null;
      else
        overlay = ((UnityTexture2D)arg).getNativeTexture();
    }

    public AEngineObject getWrapper(UnityEngine.Object arg) {
      // Unity's overloaded equality, so a destroyed object also returns null here.
      if (arg == null) {
        return null;
      }

      // Audio sources get their controller from getPersonalWrapper; passing one to this method
      // throws.
      if (arg is AudioSource)
        throw new Exception("NO!");

      // A cache hit returns the existing wrapper, so there is one wrapper per native object and
      // callers can compare wrappers by reference.
      if (_objects.ContainsKey(arg))
        return _objects[arg];

      AEngineObject newWrap = null;

      // Only textures, lights and materials are wrapped here; any other type throws before
      // anything is cached.
      if (arg is Texture2D)
        newWrap = new UnityTexture2D((Texture2D)arg);
      else if (arg is Light)
        newWrap = new UnityLightSource((Light)arg);
      else if (arg is Material)
        newWrap = new UnityMaterial((Material)arg);
      else throw new Exception("NONONO!");

      _objects.Add(arg, newWrap);

      return newWrap;
    }

    public override Vector2 getMousePosition() {
      return Input.mousePosition;
    }

    public AGameObject getGOWrapper(UnityEngine.Object arg) {
      // Plain reference check, unlike getWrapper: a destroyed GameObject still gets a wrapper, and
      // that wrapper's isAlive reports false.
      if ((object)arg == null) {
        return null;
      }
      AEngineObject w = null;
      if(_objects.ContainsKey(arg)) {
        w = _objects[arg];
      }
      else {
        // On a cache miss a new wrapper is created and cached, so arg must be a GameObject on this
        // path.
        w = new UnityGameObject((GameObject)arg);
        _objects.Add(arg, w);
      }
      return (AGameObject)w;
    }

    /// <summary>
    /// Builds controllers for components that belong to a game object; it uses the same cache, so
    /// each AudioSource or Animation gets a single controller.
    /// </summary>
    public AEngineObject getPersonalWrapper(UnityEngine.Object arg) {
      AEngineObject w = null;
      if(_objects.ContainsKey(arg)) {
        return _objects[arg];
      }
      else {
        if (arg is AudioSource)
          w = new UnityAudioController((AudioSource)arg);
        else if (arg is Animation)
          w = new UnityAnimController((Animation)arg);
        else
          throw new Exception("NONONO!");
                
        _objects.Add(arg, w);
      }
      return w;
    }

    /// <summary>
    /// Depth-first search by name. Each node is compared before its subtree is searched, and the
    /// first match in hierarchy order is returned. With rec false, only the direct children of
    /// parent, or only the scene roots, are compared.
    /// </summary>
    private Transform _findGameObject(String childName, Transform parent = null, bool rec = false) {
      if (parent == null) {
        // FindObjectsOfType returns active objects only, and the parent == null test keeps only
        // root transforms.
        foreach (Transform tr in UnityEngine.Object.FindObjectsOfType<Transform>()) {
          if (tr.parent == null) {
            if (tr.name == childName) {
              return tr;
            }
            else if (rec == true) {
              Transform candidate = _findGameObject(childName, tr.transform, true);
              if (candidate != null) {
                return candidate;
              }
            }
          }
        }
      }
      else {
        //перебор всех дочерних элементов объекта "parent"
        foreach (Transform tr in parent.transform) {
          // Enumerating a Transform yields only its direct children; deeper levels are reached
          // through the recursive call.
          if (tr.name == childName) {
            return tr;
          }
          else if (rec == true) {
            Transform candidate = _findGameObject(childName, tr.transform, true);
            if (candidate != null) {
              return candidate;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// A null parent makes the search start from the scene roots.
    /// </summary>
    public override AGameObject FindGameObject(string childName, AGameObject parent, bool rec = false) {
      Transform parentTr = null;
      if(parent != null)
        parentTr = ((UnityGameObject)parent).getNativeGO().transform;
      Transform retValTr = _findGameObject(childName, parentTr, rec);
      if(retValTr == null)
        return null;
      // The wrapper comes from the shared cache, so finding the same node twice returns the same
      // object.
      return UnityEngineWrapper.Main.getGOWrapper(retValTr.gameObject);
    }

    public override AMaterial Create_AMaterial(bool isTransparent, bool isMasked) {
      // The two flags exclude each other. With neither set, m stays null and getWrapper returns
      // null, so the method returns null.
      if (isTransparent && isMasked) {
        throw new NotSupportedException();
      }
      Material m = null;
      if (isMasked) {
        m = new Material(Shader.Find("Custom/MaskedTexture"));
      }
      if (isTransparent) {
        m = new Material(Shader.Find("Transparent/Diffuse"));
      }
      // The new material is cached, so later getWrapper calls for it return this same wrapper.
      return (AMaterial)Main.getWrapper(m);
    }
    
    /// <summary>
    /// Tries the newer ParticleSystem first, then the legacy ParticleEmitter; a game object with
    /// neither throws.
    /// </summary>
    public override void particles_setEnabled(AGameObject __go, bool __enabled) {
      GameObject unity_go = ((UnityGameObject)__go).getNativeGO();
      if (unity_go == null) {
        throw new Exception("PaintEngine: lbParticles_setEnabled: no gameobject found by that request: " + __go.getName());
      }
      ParticleSystem unity_particles = unity_go.GetComponent<ParticleSystem>();
      if (unity_particles != null) {
        if (__enabled) {
          // A system that is running is stopped and cleared before Play, so enabling restarts it
          // from an empty state instead of continuing.
          if (unity_particles.isPlaying) {
            unity_particles.Stop();
            unity_particles.Clear();
          }
          unity_particles.Play();
        }
        else {
          unity_particles.Stop();
          unity_particles.Clear();
        }
      }
      else {
        ParticleEmitter unity_emitter = unity_go.GetComponent<ParticleEmitter>();
        if (unity_emitter != null) {
          // The legacy emitter only supports turning the emission of new particles on or off.
          unity_emitter.emit = __enabled;
        }
        else {
          throw new Exception("PaintEngine: no particles found at:   " + __go.getName());
        }
      }
    }

    /// <summary>
    /// Uses the same component lookup as particles_setEnabled, but only a ParticleSystem supports
    /// this setting; a legacy emitter throws with a hint to use ParticleSystem.
    /// </summary>
    public override void particles_setEmissionRate(AGameObject __go, float __rate) {
      GameObject unity_go = ((UnityGameObject)__go).getNativeGO();
      if (unity_go == null) {
        throw new Exception("PaintEngine: lbParticles_setEnabled: no gameobject found by that request: " + __go.getName());
      }
      ParticleSystem unity_particles = unity_go.GetComponent<ParticleSystem>();
      if (unity_particles != null) {
        unity_particles.emissionRate = __rate;
      }
      else {
        ParticleEmitter unity_emitter = unity_go.GetComponent<ParticleEmitter>();
        if (unity_emitter != null) {
          throw new Exception("PaintEngine: no particles_setEmissionRate is supported for ParticleEmitter at:   " + __go.getName() + ", use ParticleSystem instead.");
        }
        else {
          throw new Exception("PaintEngine: no particles found at:   " + __go.getName());
        }
      }
    }

    /// <summary>
    /// Same lookup and errors as particles_setEmissionRate, applied to start speed.
    /// </summary>
    public override void particles_setStartSpeed(AGameObject __go, float __speed) {
      GameObject unity_go = ((UnityGameObject)__go).getNativeGO();
      if (unity_go == null) {
        throw new Exception("PaintEngine: lbParticles_setEnabled: no gameobject found by that request: " + __go.getName());
      }
      ParticleSystem unity_particles = unity_go.GetComponent<ParticleSystem>();
      if (unity_particles != null) {
        unity_particles.startSpeed = __speed;
      }
      else {
        ParticleEmitter unity_emitter = unity_go.GetComponent<ParticleEmitter>();
        if (unity_emitter != null) {
          throw new Exception("PaintEngine: no particles_setStartSpeed is supported for ParticleEmitter at:   " + __go.getName() + ", use ParticleSystem instead.");
        }
        else {
          throw new Exception("PaintEngine: no particles found at:   " + __go.getName());
        }
      }
    }

    public override void particles_setDisplayCap(AGameObject __go, int __cap) {
      GameObject unity_go = ((UnityGameObject)__go).getNativeGO();
      if(unity_go == null) {
        throw new Exception("PaintEngine: particles_setDisplayCap: no gameobject found by that request: " + __go.getName());
      }
      ParticleSystem unity_particles = unity_go.GetComponent<ParticleSystem>();
      if(unity_particles != null) {
        // maxParticles limits how many particles the system keeps alive at once.
        unity_particles.maxParticles = __cap;
      }
      else {
        ParticleEmitter unity_emitter = unity_go.GetComponent<ParticleEmitter>();
        if(unity_emitter != null) {
          throw new Exception("PaintEngine: no particles_setDisplayCap is supported for ParticleEmitter at:   " + __go.getName() + ", use ParticleSystem instead.");
        }
        else {
          throw new Exception("PaintEngine: no particles found at:   " + __go.getName());
        }
      }
    }

    public override void ReportError(string s) {
      Debug.LogError(s);
    }

    public override void ReportWarning(string s) {
      Debug.LogWarning(s);
    }

    /// <summary>
    /// Creates a fresh native texture and caches its wrapper; the key is a new object, so Add
    /// cannot hit a duplicate.
    /// </summary>
    public override ATexture2D CreateEmptyTexture(int w, int h) {
      Texture2D tex = new Texture2D(w, h);
      UnityTexture2D a_tex = new UnityTexture2D(tex);
      _objects.Add(tex, a_tex);
      return a_tex;
    }

    public override AGameObject Instantiate_GameObject(string bundle_name, string asset_name, AGameObject parent) {
      GameObject prefab = Acquire_GameObject_native(bundle_name, asset_name);
      // A missing prefab returns null instead of throwing.
      if(prefab == null) {
        return null;
      }
      GameObject game_object = (GameObject)GameObject.Instantiate(prefab);

      if(parent == null) {
        // A null parent puts the instance at the scene root.
        game_object.transform.parent = null;
      }
      else {
        game_object.transform.parent = ((UnityGameObject)parent).getNativeGO().transform;
      }
      // The clone is a new object, so it is cached directly instead of through getGOWrapper.
      AGameObject aGO = new UnityGameObject(game_object);
      _objects.Add(game_object, aGO);
      return aGO;
    }

    public override void UnloadUnusedStuff() {
      // Asks Unity to unload assets that nothing references any more; the call runs as an
      // asynchronous operation.
      Resources.UnloadUnusedAssets();
    }

    public override void setUpDevice() {
      // Turns off automatic rotation toward every one of the four orientations.
      Screen.autorotateToPortrait = false;
      Screen.autorotateToLandscapeRight = false;
      Screen.autorotateToLandscapeLeft = false;
      Screen.autorotateToPortraitUpsideDown = false;
    }

    public override bool getClickedOrTouched() {
      // True only on the frame the primary mouse button goes down.
      return Input.GetMouseButtonDown(0);
    }

    public override ATexture2D Create_ATexture2D(int w, int h)
    {
      // Works the same way as CreateEmptyTexture.
      Texture2D t2 = new Texture2D(w, h);
      UnityTexture2D res = new UnityTexture2D(t2);
      _objects.Add(t2, res);
      return res;
    }

    public override int getMemorySize()
    {
        // Reported in megabytes; the constructor uses it to size the texture pool.
        return SystemInfo.systemMemorySize;
    }

    public override Vector2 WorldToScreenPoint(Vector3 world)
    {
      return Camera.main.WorldToScreenPoint(world);
    }

    public override void OnModelShown_Invoke(ATrackable its) {
      // An event with no subscribers is null, so each invoker checks for null before calling the
      // handlers with the trackable.
      if(OnModelShown != null)
        OnModelShown(its);
    }
    public override void OnModelHidden_Invoke(ATrackable its) {
      if (OnModelHidden != null)
        OnModelHidden(its);
    }
    public override void OnMarkerDetected_Invoke(ATrackable its) {
      if (OnMarkerDetected != null)
        OnMarkerDetected(its);
    }
    public override void OnMarkerLost_Invoke(ATrackable its) {
      if (OnMarkerLost != null)
        OnMarkerLost(its);
    }
    public override void OnMarkerLostTooLong_Invoke(ATrackable its) {
      if (OnMarkerLostTooLong != null)
        OnMarkerLostTooLong(its);
    }
    public override void OnMarkerVisibleTick_Invoke(ATrackable its) {
      if (OnMarkerVisibleTick != null)
        OnMarkerVisibleTick(its);
    }
    public delegate void ITSEventDelegate(ATrackable sender);

    public event ITSEventDelegate OnModelShown;
    public event ITSEventDelegate OnModelHidden;
    public event ITSEventDelegate OnMarkerDetected;
    public event ITSEventDelegate OnMarkerLost;
    public event ITSEventDelegate OnMarkerLostTooLong;
    public event ITSEventDelegate OnMarkerVisibleTick;

    /// <summary>
    /// Points each replaceable loader at the built-in Resources loader, so by default the delegate
    /// path and the fallback load assets the same way.
    /// </summary>
    private static void Init_AcqDelegs() {
      AcquireGameObject_deleg = LoadGameObject;
      AcquireTexture2d_deleg = LoadTexture2d;
      AcquireAudioClip_deleg = LoadAudioClip;
      AcquireTextAsset_deleg = LoadTextAsset;
    }


    /// <summary>
    /// Tries a type folder under the bundle, then the bundle root. For bundle "Intro" and name
    /// "logo" it loads "Intro/Textures/logo", then "Intro/logo"; an empty bundle gives
    /// "Textures/logo", then "logo".
    /// </summary>
    private static Texture2D LoadTexture2d(string bundle, string name) {
      if (bundle != string.Empty)
        bundle += "/";

      Texture2D loaded = (Texture2D)Resources.Load(bundle + "Textures/" + name);

      if (loaded == null) {
        loaded = (Texture2D)Resources.Load(bundle + name);
      }

      return loaded;
    }

    private static GameObject LoadGameObject(string bundle, string name) {
      if (bundle != string.Empty)
        bundle += "/";

      GameObject loaded = (GameObject)Resources.Load(bundle + "Prefabs/" + name);

      if (loaded == null) {
        loaded = (GameObject)Resources.Load(bundle + name);
      }
      return loaded;
    }
    private static AudioClip LoadAudioClip(string bundle, string name) {
      if (bundle != string.Empty)
        bundle += "/";

      AudioClip loaded = (AudioClip)Resources.Load(bundle + "Sounds/" + name);
      if (loaded == null) {
        loaded = (AudioClip)Resources.Load(bundle + name);
      }
      return loaded;
    }
    /// <summary>
    /// Text assets have no type folder, so only bundle plus name is tried.
    /// </summary>
    private static TextAsset LoadTextAsset(string bundle, string name) {
      if (bundle != string.Empty)
        bundle += "/";

      return (TextAsset)Resources.Load(bundle + name);
    }

    public override ATexture2D Acquire_ATexture2d(string bundle_name, string asset_name) {
      Texture2D t = Acquire_Texture2d_native(bundle_name, asset_name);
      // A texture that is not found gives a null wrapper, because getWrapper returns null for
      // null.
      return (ATexture2D)getWrapper(t);
    }

    public override AGameObject Acquire_AGameObject(string bundle_name, string asset_name) {
      GameObject go = Acquire_GameObject_native(bundle_name, asset_name);
      return getGOWrapper(go);
    }

    public Texture2D Acquire_Texture2d_native(string bundle_name, string asset_name) {

      Texture2D tex = null;

      // "local", in any letter case, skips the delegate and loads straight from Resources.
      // Otherwise the delegate runs first, and a null result falls through to the Resources
      // loader.
      if(AcquireTexture2d_deleg != null && bundle_name.ToLower() != "local") {
        tex = (Texture2D) AcquireTexture2d_deleg(bundle_name, asset_name);
      }

      if(tex == null) {
        tex = LoadTexture2d(bundle_name, asset_name);
      }

      return tex;
    }

    public GameObject Acquire_GameObject_native(string bundle_name, string asset_name) {

      GameObject go = null;

      // Same delegate-then-Resources order as Acquire_Texture2d_native.
      if (AcquireGameObject_deleg != null && bundle_name.ToLower() != "local") {
        go = (GameObject) AcquireGameObject_deleg(bundle_name, asset_name);
      }

      if(go == null) {
        go = LoadGameObject(bundle_name, asset_name);
      }

      return go;
    }

    public AudioClip Acquire_AudioClip_native(string bundle_name, string asset_name) {

      AudioClip ac = null;

      // Same delegate-then-Resources order as Acquire_Texture2d_native.
      if (AcquireAudioClip_deleg != null && bundle_name.ToLower() != "local") {
        ac = (AudioClip) AcquireAudioClip_deleg(bundle_name, asset_name);
      }

      if(ac == null) {
        ac = LoadAudioClip(bundle_name, asset_name);
      }

      return ac;
    }

    public TextAsset Acquire_TextAsset_native(string bundle_name, string asset_name) {

      TextAsset res = null;

      // Same delegate-then-Resources order; text assets are looked up without a type folder.
      if(AcquireTextAsset_deleg != null && bundle_name.ToLower() != "local") {
        res = (TextAsset) AcquireTextAsset_deleg(bundle_name, asset_name);
      }

      if(res == null) {
        res = LoadTextAsset(bundle_name, asset_name);
      }

      return res;
    }

  }
}
