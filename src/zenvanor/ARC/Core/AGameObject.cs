/*
 * Abstract wrapper of one scene object, through which the core reaches its name, children, audio,
 * animation and light controllers, renderer materials and transform. The Vector3 setters at the
 * end unpack their argument into the float overrides, so a concrete wrapper implements only the
 * float forms.
 */
using UnityEngine;

namespace zenvanor.ARC.Core
{
	public abstract class AGameObject : AEngineObject
	{
		public abstract string getName();
		public abstract void Destroy();
		public abstract AGameObject[] getChildren();
		public abstract AAudioController getAudioController();
		public abstract AAnimationController getAnimationController();
		public abstract ALightSource getLightSource();
		public abstract void setRendererEnabled(bool arg);
		public abstract AMaterial getMaterial(int num);
		public abstract void setMaterial(int num, AMaterial arg);
		public abstract void FlipNormals_VertexOrder();
		public abstract void FlipNormals_Vectors();

		/// <summary>
		/// Position, rotation and scale come in _rel and _abs forms; the Vector3 helpers below
		/// cover position and relative scale.
		/// </summary>
		public abstract Vector3 getLocalToWorld(Vector3 arg);
		public abstract Vector3 getVector_up();
		public abstract Vector3 getVector_forward();
		public abstract Vector3 getPosition_rel();
		public abstract Vector3 getPosition_abs();
		public abstract Vector3 getRotation_rel();
		public abstract Vector3 getRotation_abs();
		public abstract Vector3 getScale_rel();
		public abstract void setPosition_rel(float x, float y, float z);
		public abstract void setPosition_abs(float x, float y, float z);
		public abstract void setRotation_rel(float x, float y, float z);
		public abstract void setRotation_abs(float x, float y, float z);
		public abstract void setScale_rel(float x, float y, float z);

		public void setPosition_rel(Vector3 arg) { setPosition_rel(arg.x, arg.y, arg.z); }
		public void setPosition_abs(Vector3 arg) { setPosition_abs(arg.x, arg.y, arg.z); }
		public void setScale_rel(Vector3 arg) { setScale_rel(arg.x, arg.y, arg.z); }
	}
}
