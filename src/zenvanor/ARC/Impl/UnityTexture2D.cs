/*
 * Wraps a Unity Texture2D behind the core ATexture2D abstraction, forwarding pixel writes, size,
 * raw data and destruction to the native texture. Pixels written with setPixels32 only reach the
 * GPU after Apply is called.
 */
using UnityEngine;

namespace zenvanor.ARC.Impl
{
    public class UnityTexture2D : zenvanor.ARC.Core.ATexture2D
    {
        private UnityEngine.Texture2D _tex;
        public UnityTexture2D(Texture2D arg) { _tex = arg; }

        public override bool isAlive()
        {
            // check if the covered object has not been destroyed:
            return _tex != null;
        }
        public UnityEngine.Texture2D getNativeTexture() { return _tex; }

        public override void setPixels32(Color32[] arg)
        {
            _tex.SetPixels32(arg);
        }

        public override void Apply()
        {
            _tex.Apply();
        }

        /// <summary>
        /// Only Alpha8, RGB24 and RGBA32 map to core formats; any other Unity format, such as a
        /// compressed one, becomes Unknown.
        /// </summary>
        public static zenvanor.ARC.Core.pixelFormat ConvertPxFormat_FromUnity(TextureFormat arg)
        {
            if (arg == TextureFormat.Alpha8) { return zenvanor.ARC.Core.pixelFormat.Alpha8; }
            if (arg == TextureFormat.RGB24) { return zenvanor.ARC.Core.pixelFormat.RGB888; }
            if (arg == TextureFormat.RGBA32) { return zenvanor.ARC.Core.pixelFormat.RGBA8888; }

            return zenvanor.ARC.Core.pixelFormat.Unknown;
        }
        public override zenvanor.ARC.Core.pixelFormat getFormat()
        {
            return ConvertPxFormat_FromUnity(_tex.format);
        }

        public override int getWidth() { return _tex.width; }

        public override int getHeight() { return _tex.height; }

        public override System.Byte[] getRawTextureData() { return _tex.GetRawTextureData(); }

        public override void Destroy()
        {
            // Object.Destroy is deferred to the end of the frame; after that, isAlive returns
            // false because Unity's null check reports the destroyed texture as null.
            UnityEngine.Object.Destroy(_tex);
        }        
    }
}
