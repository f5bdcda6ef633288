/*
 * Single-channel image with one byte per pixel and rows as long as the image is wide, read
 * straight from an Alpha8 texture. Reads copy the byte into all four channels, and writes keep
 * only the alpha of the given colour, so masks can be read like colour images. The overprint
 * methods and CalcSharpness throw.
 */
using System;
using UnityEngine;

namespace zenvanor.ARC.Core
{
    public class RawImage_Aplha8 : ARawImage
    {
        /// <summary>
        /// The base parameterless constructor runs first, so isEmpty stays true, CameraPitch -1 and
        /// TransCoords null even though pixels are set.
        /// </summary>
        public RawImage_Aplha8(ATexture2D arg)
        {
            if (arg.getFormat() != pixelFormat.Alpha8)
                throw new Exception("Only aplha8 allowed for masks!");
            _pixels = arg.getRawTextureData();
            Width = arg.getWidth();
            Height = arg.getHeight();
            _stride = arg.getWidth();
        }

        public RawImage_Aplha8(ARawImage arg)
            : base(arg)
        {
        }

        //Do not use. Its not possible to overlay an image onto an alpha8. Well...
        public override void OverprintImage(RawImage_RGBA8888 image, float xPos = 0, float yPos = 0, int maskScale = 1)
        {
            throw new NotImplementedException();
        }
        public override void OverprintColor(RawImage_Aplha8 printMask, Color32 printColor, float xPos = 0, float yPos = 0, int maskScale = 1)
        {
            throw new NotImplementedException();
        }
        public override void OverprintOcclusion(RawImage_Aplha8 printMask)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// It use luminosity to represent aplha. 0 is black, 255 is full white
        /// </summary>
        public override Color32 GetPixel(int x, int y)
        {
            // The byte index is x + y * width.
            byte a = _pixels[x + y * _stride];
            return new Color32(a, a, a, a);
        }
        /// <summary>
        /// Change luminosity to represent aplha. 0 is black, 1 is full white.
        /// </summary>
        public override void SetPixel(int x, int y, Color32 arg)
        {
            _pixels[x + y * _stride] = arg.a;
        }

        public override void Fill(Color32 arg)
        {
            for (int i = 0; i < _pixels.Length; i++)
                _pixels[i] = arg.a;
        }

        /// <summary>
        /// Blends the four pixels around (x, y) by distance: at x 2.25, y 0 the result is 0.75 of
        /// pixel 2 plus 0.25 of pixel 3 on that row, truncated. It reads the pixel to the right and
        /// the one below, so the buffer must hold both.
        /// </summary>
        public override Color32 GetPixel_Billinear(float x, float y)
        {
            float fx = Mathf.Floor(x);
            float fy = Mathf.Floor(y);
            int ind = (int)fy * _stride + (int)fx;
            float vector_00 = _pixels[ind];
            float vector_10 = _pixels[ind + 1];
            float vector_01 = _pixels[ind + _stride];
            float vector_11 = _pixels[ind + _stride + 1];
            float px = x - fx;
            float py = y - fy;

            float ipx = 1 - px;
            float ipy = 1 - py;
            float c00 = ipx * ipy;
            float c10 = px * ipy;
            float c01 = ipx * py;
            float c11 = px * py;
            byte value = (byte)(vector_00 * c00
                               + vector_10 * c10
                               + vector_01 * c01
                               + vector_11 * c11);
            return new Color32(value, value, value, value);
        }

        public override float CalcSharpness(int resX, int resY)
        {
            throw new NotImplementedException();
        }

        public override pixelFormat GetFormat()
        {
            return pixelFormat.Alpha8;
        }
    }
}
