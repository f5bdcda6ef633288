/*
 * Abstract material wrapper, made by AEngine.Create_AMaterial and reached through
 * AGameObject.getMaterial, holding a colour and a main texture with its offset and scale;
 * supportsMask and supportsTransparency report what it can do.
 */
using UnityEngine;

namespace zenvanor.ARC.Core
{
	public abstract class AMaterial : AEngineObject
	{
		public abstract bool supportsMask();
		public abstract bool supportsTransparency();
		public abstract void setColor(Color32 arg);
		public abstract Color32 getColor();
		public abstract void setMainTexture(ATexture2D arg);
		public abstract ATexture2D getMainTexture();
		public abstract Vector2 getMainTextureOffset();
		public abstract void setMainTextureOffset(Vector2 arg);
		public abstract Vector2 getMainTextureScale();
		public abstract void setMainTextureScale(Vector2 arg);
	}
}
