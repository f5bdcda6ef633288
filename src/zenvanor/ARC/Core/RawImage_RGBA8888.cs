/*
 * Holds an image as packed 4-byte RGBA pixels, rows _stride bytes apart. It supports pixel reads
 * and writes, bilinear sampling and fill. Its own compositing methods all throw. In this code it
 * serves as the overlay source that RawImage_RGB888.OverprintImage reads.
 */
using System;
using UnityEngine;

namespace zenvanor.ARC.Core
{
	public class RawImage_RGBA8888 : ARawImage
	{
		public RawImage_RGBA8888(int __width, int __height, int __stride, byte[] __pixels, ATrackableScript scr)
			: base(__width, __height, __stride, __pixels, scr)
		{
		}

		public RawImage_RGBA8888(ATexture2D arg)
		{
			if (arg.getFormat() != pixelFormat.RGBA8888)
			{
				throw new Exception("Only RGBA8888 allowed here!");
			}

			// The stride assumes unpadded rows of width*4 bytes, which the overlay code relies on
			// when it computes image.Width*4.
			_pixels = arg.getRawTextureData();
			Width = arg.getWidth();
			Height = arg.getHeight();
			_stride = arg.getWidth() * 4;
		}

		internal RawImage_RGBA8888(ARawImage arg) : base(arg)
		{
		}

		public RawImage_RGBA8888(int W, int H)
		{
			Width = W;
			Height = H;
			_stride = 4 * W;
			_pixels = new byte[W * H * 4];
			isEmpty = false;
		}

		/// <summary>
		/// Copies the base state from arg, then gives this image its own zeroed W*H*4 buffer, which
		/// is transparent black.
		/// </summary>
		internal RawImage_RGBA8888(int W, int H, ARawImage arg) : base(arg)
		{
			Width = W;
			Height = H;
			_stride = 4 * W;
			_pixels = new byte[W * H * 4];
		}

		public override void SetPixel(int x, int y, Color32 arg)
		{
			// Index for pixel (1, 2) at width 4 is 2*16 + 4 = 36; all four channels are written,
			// alpha included.
			var colorOffset = y * _stride + x * 4;
			_pixels[colorOffset] = arg.r;
			_pixels[colorOffset + 1] = arg.g;
			_pixels[colorOffset + 2] = arg.b;
			_pixels[colorOffset + 3] = arg.a;
		}

		public override Color32 GetPixel(int x, int y)
		{
			var colorInd = y * _stride + x * 4;
			return new Color32(_pixels[colorInd], _pixels[colorInd + 1], _pixels[colorInd + 2], _pixels[colorInd + 3]);
		}

		/// <summary>
		/// Interpolates only R, G and B from the four neighbouring pixels, each 4 bytes apart;
		/// source alpha is not sampled and the result is always opaque. x and y must stay below
		/// Width-1 and Height-1.
		/// </summary>
		public override Color32 GetPixel_Billinear(float x, float y)
		{
			var u = Mathf.Floor(x);
			var v = Mathf.Floor(y);
			var l = (int) v * _stride + (int) u * 4;
			float _u00 = _pixels[l];
			float _u01 = _pixels[l + 1];
			float _u02 = _pixels[l + 2];

			float _u10 = _pixels[l + 4];
			float _u11 = _pixels[l + 5];
			float _u12 = _pixels[l + 6];

			var l2 = l + _stride;
			float _v00 = _pixels[l2];
			float _v01 = _pixels[l2 + 1];
			float _v02 = _pixels[l2 + 2];

			float _v10 = _pixels[l2 + 4];
			float _v11 = _pixels[l2 + 5];
			float _v12 = _pixels[l2 + 6];

			var p = x - u;
			var q = y - v;
			var _p = 1f - p;
			var _q = 1f - q;
			var w00 = _p * _q;
			var w10 = p * _q;
			var w01 = _p * q;
			var w11 = p * q;

			var _rslt_r = (byte) (_u00 * w00 + _u10 * w10 + _v00 * w01 + _v10 * w11);
			var _rslt_g = (byte) (_u01 * w00 + _u11 * w10 + _v01 * w01 + _v11 * w11);
			var _rslt_b = (byte) (_u02 * w00 + _u12 * w10 + _v02 * w01 + _v12 * w11);
			return new Color32(_rslt_r, _rslt_g, _rslt_b, 255);
		}

		public override void OverprintImage(RawImage_RGBA8888 image, float xPos = 0.0f, float yPos = 0.0f,
			int maskScale = 1)
		{
			// Compositing onto an RGBA target is not available; callers must draw onto an RGB888
			// image instead.
			throw new NotSupportedException("OverprintImage is not supported for RGBA8888 images");
		}

		public override void OverprintColor(RawImage_Aplha8 printMask, Color32 printColor, float xPos = 0.0f,
			float yPos = 0.0f,
			int maskScale = 1)
		{
			throw new NotSupportedException("OverprintColor is not supported for RGBA8888 images");
		}

		public override void OverprintOcclusion(RawImage_Aplha8 printMask)
		{
			throw new NotSupportedException("OverprintOcclusion is not supported for RGBA8888 images");
		}

		public override void Fill(Color32 arg)
		{
			// Steps four bytes at a time, so the buffer length must be a multiple of 4.
			for (var i = 0; i < _pixels.Length;)
			{
				_pixels[i++] = arg.r;
				_pixels[i++] = arg.g;
				_pixels[i++] = arg.b;
				_pixels[i++] = arg.a;
			}
		}

		public override pixelFormat GetFormat()
		{
			return pixelFormat.RGBA8888;
		}
	}
}
