// Stand-in for Vuforia's camera device and video background: there is no camera here; the host
// hands in each frame, and the device packs it in the formats the app asked for.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class Image
    {
        public enum PIXEL_FORMAT { UNKNOWN_FORMAT = 0, RGB888 = 4, RGBA8888 = 16 }

        public int Width;
        public int Height;
        public int Stride;
        public byte[] Pixels;
        public PIXEL_FORMAT PixelFormat;
    }

    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

        public static CameraDevice Instance { get; } = new CameraDevice();

        readonly HashSet<Image.PIXEL_FORMAT> _formats = new HashSet<Image.PIXEL_FORMAT>();
        int _w, _h;
        byte[] _rgb;

        /// <summary>RGB888 and RGBA8888 are supported.</summary>
        public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
        {
            if (format != Image.PIXEL_FORMAT.RGB888 && format != Image.PIXEL_FORMAT.RGBA8888) return false;
            if (enabled) _formats.Add(format); else _formats.Remove(format);
            return true;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            return mode == FocusMode.FOCUS_MODE_CONTINUOUSAUTO || mode == FocusMode.FOCUS_MODE_NORMAL;
        }

        /// <summary>The host's call: a frame of width × height RGB pixels, top row first.</summary>
        public void SetFrame(int width, int height, byte[] rgb)
        {
            _w = width;
            _h = height;
            _rgb = rgb;
        }

        /// <summary>The last frame packed in that format, or null when none is there or the format is off.</summary>
        public Image GetCameraImage(Image.PIXEL_FORMAT format)
        {
            if (_rgb == null || !_formats.Contains(format)) return null;
            int n = format == Image.PIXEL_FORMAT.RGB888 ? 3 : 4;
            var px = new byte[_w * _h * n];
            for (int i = 0; i < _w * _h; i++)
            {
                px[i * n] = _rgb[i * 3];
                px[i * n + 1] = _rgb[i * 3 + 1];
                px[i * n + 2] = _rgb[i * 3 + 2];
                if (n == 4) px[i * n + 3] = 255;
            }
            return new Image { Width = _w, Height = _h, Stride = _w * n, Pixels = px, PixelFormat = format };
        }

        /// <summary>Back to no frame and no formats, as after a restart.</summary>
        public void Reset()
        {
            _formats.Clear();
            _rgb = null;
        }
    }

    public class VuforiaRenderer
    {
        public struct VideoBGCfgData
        {
            public Vector2 position;
            public Vector2 size;
        }

        public static VuforiaRenderer Instance { get; } = new VuforiaRenderer();

        bool _set;
        VideoBGCfgData _config;

        /// <summary>The whole screen until set.</summary>
        public VideoBGCfgData GetVideoBackgroundConfig()
        {
            if (_set) return _config;
            return new VideoBGCfgData { position = new Vector2(0, 0), size = new Vector2(Screen.width, Screen.height) };
        }
        public void SetVideoBackgroundConfig(VideoBGCfgData config)
        {
            _config = config;
            _set = true;
        }
    }
}
