/*
 * Wraps a Unity Material behind the core AMaterial abstraction, forwarding color, main texture,
 * offset, scale and render queue to the native material. Textures cross the boundary as wrappers:
 * setMainTexture unwraps a UnityTexture2D, and getMainTexture asks UnityEngineWrapper.Main for the
 * wrapper of the native texture.
 */
using UnityEngine;

namespace zenvanor.ARC.Impl
{
    public class UnityMaterial : zenvanor.ARC.Core.AMaterial
    {
        private Material _mat;
        public UnityMaterial(Material arg) { _mat = arg; }

        /// <summary>
        /// Unity overloads == so that a destroyed Material compares equal to null, which makes this
        /// false once the native object is gone.
        /// </summary>
        public override bool isAlive()
        {
            // check if the covered object has not been destroyed:
            return _mat != null;
        }
        public Material getNativeMat() { return _mat; }

        /// <summary>
        /// Shader material is masked or not
        /// </summary>
        public override bool supportsMask()
        {
            // Decided only by the shader name: a shader named "Unlit/Masked Texture" matches once
            // lowercased.
            return _mat.shader.name.ToLower().Contains("masked");
        }
        /// <summary>
        /// Shader material is transparent or not
        /// </summary>
        public override bool supportsTransparency()
        {
            return _mat.shader.name.ToLower().Contains("transp");
        }

        public override void setColor(Color32 arg)
        {
            _mat.color = arg;
        }
        public override Color32 getColor()
        {
            return _mat.color;
        }

        public override void setMainTexture(ARC.Core.ATexture2D arg)
        {
            if (arg == null)
            {
                _mat.mainTexture = null;
            }
            else
            {
                // The cast requires that the ATexture2D passed here is a UnityTexture2D; any other
                // subtype throws InvalidCastException.
                _mat.mainTexture = ((UnityTexture2D)arg).getNativeTexture();
            }
        }
        
        public override ARC.Core.ATexture2D getMainTexture()
        {
            return (ARC.Core.ATexture2D)UnityEngineWrapper.Main.getWrapper(_mat.mainTexture);
        }
        
        public override Vector2 getMainTextureOffset() { return _mat.mainTextureOffset; }
        public override void setMainTextureOffset(Vector2 arg) { _mat.mainTextureOffset = arg; }

        public override Vector2 getMainTextureScale() { return _mat.mainTextureScale; }
        public override void setMainTextureScale(Vector2 arg) { _mat.mainTextureScale = arg; }

        public void setRenderQueue(int queue) {
            _mat.renderQueue = queue;
        }
    }
}
