/*
 * Wraps one Unity GameObject for the engine-neutral API. It forwards transform reads and writes,
 * rendering toggles, material access and mesh normal flipping to the native object. Wrappers for
 * audio, animation, light, material and child objects come from the shared UnityEngineWrapper
 * cache, so asking twice returns the same wrapper. Getters for a required component throw when
 * that component is missing.
 */
using zenvanor.ARC.Core;
using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;
using Debug = UnityEngine.Debug;

namespace zenvanor.ARC.Impl {
  public class UnityGameObject : AGameObject {

    private GameObject _go;
    private UnityEngineWrapper _engine;

    /// <summary>
    /// Internal, so wrappers are created through the engine's factory methods, which also cache
    /// them.
    /// </summary>
    internal UnityGameObject(GameObject arg) {
      _go = arg;
      _engine = UnityEngineWrapper.Main;
    }

    public override bool isAlive() {
      // Unity's null check also reports a destroyed GameObject as not alive.
      return _go != null;
    }

    public GameObject getNativeGO() { return _go; }

    public override AAudioController getAudioController() {
      AudioSource ac = _go.GetComponent<AudioSource>();

      if (ac == null) {
        throw new Exception("ARC: UnityGameObject: Failed to locate AudioSource at GameObject " + _go);
      }

      return (AAudioController)UnityEngineWrapper.Main.getPersonalWrapper(ac);
    }

    public override ALightSource getLightSource() {
      Light l = _go.GetComponent<Light>();
      if (l == null) {
        throw new Exception("ARC: UnityGameObject: Failed to locate Light at GameObject " + _go);
      }
      return (UnityLightSource)_engine.getWrapper(l);
    }

    public override string getName() {
      return _go.name;
    }

    public override void Destroy() {
      UnityEngine.Object.Destroy(_go);
    }

    public override Vector3 getLocalToWorld(Vector3 arg) {
      return _go.transform.TransformPoint(arg);
    }
    public override Vector3 getVector_up() {
      return _go.transform.up;
    }
    public override Vector3 getVector_forward() {
      return _go.transform.forward;
    }

    public override Vector3 getPosition_rel() {
      return _go.transform.localPosition;
    }
    public override Vector3 getPosition_abs() {
      return _go.transform.position;
    }
    public override Vector3 getRotation_rel() {
      return _go.transform.localEulerAngles;
    }
    public override Vector3 getRotation_abs() {
      return _go.transform.eulerAngles;
    }
    public override Vector3 getScale_rel() {
      return _go.transform.localScale;
    }

    public override void FlipNormals_VertexOrder() {
      // Changes the shared mesh, so every renderer that uses this mesh is flipped too.
      Mesh mesh = _go.GetComponent<SkinnedMeshRenderer>().sharedMesh;
      for (int i = 0; i < mesh.subMeshCount; i++) {
        int[] arr = mesh.GetTriangles(i);
        // Swapping the first two indices of each triangle reverses its winding, so the face turns
        // the other way; running this twice restores the mesh.
        for (int j = 0; j < arr.Length; j = j + 3) {
          int tmp = arr[j];
          arr[j] = arr[j + 1];
          arr[j + 1] = tmp;
        }
        // GetTriangles returns a copy, so the swapped array has to be written back for each
        // submesh.
        mesh.SetTriangles(arr, i);
      }
    }
    public override void FlipNormals_Vectors() {
      Mesh mesh = _go.GetComponent<SkinnedMeshRenderer>().sharedMesh;
      Vector3[] normals = mesh.normals;
      for (int j = 0; j < normals.Length; j++) {
        normals[j] = -normals[j];
      }
      // mesh.normals returns a copy, so the negated normals only take effect once the array is
      // assigned back.
      mesh.normals = normals;
    }



    public override void setPosition_rel(float x, float y, float z) {
      _go.transform.localPosition = new Vector3(x, y, z);
    }
    public override void setPosition_abs(float x, float y, float z) {
      _go.transform.position = new Vector3(x, y, z);
    }
    public override void setRotation_rel(float x, float y, float z) {
      Vector3 tmp = new Vector3(x, y, z);
      // Logs the new rotation on every call.
      Debug.Log("vector to rotate is " + tmp);
      _go.transform.localEulerAngles = tmp;
    }

    public override void setRotation_abs(float x, float y, float z) {

      _go.transform.eulerAngles = new Vector3(x, y, z);
    }
    public override void setScale_rel(float x, float y, float z) {
      _go.transform.localScale = new Vector3(x, y, z);
    }

    public override AAnimationController getAnimationController() {
      Animation anim = _go.GetComponent<Animation>();
      if (anim == null) {
        throw new Exception("No Animation component at GameObject: " + _go.name);
      }
      return (UnityAnimController)UnityEngineWrapper.Main.getPersonalWrapper(anim);
    }

    public override void setRendererEnabled(bool arg) {
      Renderer r = _go.GetComponent<Renderer>();
      if (r != null) {
        r.enabled = arg;
      }
      // The collider is toggled along with the renderer, so a hidden object also stops receiving
      // raycast hits such as those used by getGObyScreenPoint.
      Collider c = _go.GetComponent<Collider>();
      if (c != null) {
        c.enabled = arg;
      }
    }

    public override AMaterial getMaterial(int num) {
      Renderer r = _go.GetComponent<Renderer>();
      // Renderer.materials returns instances owned by this renderer, so the wrapped material only
      // affects this object; a num outside the array throws.
      return (UnityMaterial)UnityEngineWrapper.Main.getWrapper(r.materials[num]);
    }

    public override void setMaterial(int num, AMaterial arg) {
      Renderer r = _go.GetComponent<Renderer>();
      // Slot 0 is set through material. Other slots change a copy of the materials array and
      // assign it back, because changing the returned array alone has no effect.
      if (num == 0) {
        r.material = ((UnityMaterial)arg).getNativeMat();
      }
      else {
        Material[] mats = r.materials;
        mats[num] = ((UnityMaterial)arg).getNativeMat();
        r.materials = mats;
      }
    }

    public override AGameObject[] getChildren() {
      List<AGameObject> tmp = new List<AGameObject>();
      // Returns this object and all its descendants at every depth, active ones by default; the
      // object itself is skipped below.
      Transform[] transforms = _go.GetComponentsInChildren<Transform>();

      foreach (Transform tr in transforms) {
        if (tr != _go.transform) {
          tmp.Add(_engine.getGOWrapper(tr.gameObject));
        }
      }
      return tmp.ToArray();
    }

  }
}
