/*
 * Abstract light wrapper reached through AGameObject, reading and setting colour and intensity and
 * reporting the light's type.
 */
using UnityEngine;

namespace zenvanor.ARC.Core
{
	public abstract class ALightSource : AEngineObject
	{
		public abstract void setColor(Color32 arg);
		public abstract Color32 getColor();
		public abstract void setIntensity(float arg);
		public abstract float getIntensity();
		public abstract LightSourceType getLightType();
	}
}
