/*
 * Holds an image as tightly packed 3-byte RGB pixels, rows _stride bytes apart. Its methods read,
 * write, sample and fill single pixels. It can also composite onto itself a scaled RGBA image, a
 * solid colour through an 8-bit mask, or a full-size darkening mask. Each compositing pass works
 * in place on _pixels. Each applies one alpha rule: 0 leaves the pixel, 255 replaces it, and other
 * values blend as (dst*(255-a) + src*a) >> 8.
 */
using System;
using UnityEngine;

namespace zenvanor.ARC.Core

{
	public class RawImage_RGB888 : ARawImage
	{
		public RawImage_RGB888(int __width, int __height, int __stride, byte[] __pixels, ATrackableScript scr)
			: base(__width, __height, __stride, __pixels, scr)
		{
		}

		public RawImage_RGB888(ATexture2D arg)
		{
			if (arg.getFormat() != pixelFormat.RGB888)
			{
				throw new Exception("Only RGB888 allowed here!");
			}

			// The stride assumes the texture's raw data has no row padding, width*3 bytes per row.
			_pixels = arg.getRawTextureData();
			Width = arg.getWidth();
			Height = arg.getHeight();
			_stride = arg.getWidth() * 3;
		}

		internal RawImage_RGB888(ARawImage arg) : base(arg)
		{
		}

		public RawImage_RGB888(int W, int H)
		{
			Width = W;
			Height = H;
			_stride = 3 * W;
			_pixels = new byte[W * H * 3];
			// The buffer starts zeroed, which is black.
			isEmpty = false;
		}

		/// <summary>
		/// Copies the base state from arg and then replaces size, stride and pixels with a new
		/// zeroed buffer of W*H.
		/// </summary>
		internal RawImage_RGB888(int W, int H, ARawImage arg) : base(arg)
		{
			Width = W;
			Height = H;
			_stride = 3 * W;
			_pixels = new byte[W * H * 3];
		}

		public override void SetPixel(int x, int y, Color32 arg)
		{
			// Row-major index; for width 4, pixel (1, 2) starts at byte 2*12 + 3 = 27.
			var colorOffset = y * _stride + x * 3;
			_pixels[colorOffset] = arg.r;
			_pixels[colorOffset + 1] = arg.g;
			_pixels[colorOffset + 2] = arg.b;
		}

		public override Color32 GetPixel(int x, int y)
		{
			var colorInd = y * _stride + x * 3;
			return new Color32(_pixels[colorInd], _pixels[colorInd + 1], _pixels[colorInd + 2], 255);
		}

		/// <summary>
		/// Blends the four pixels at (floor x, floor y) and its right, lower and lower-right
		/// neighbours, so x must stay below Width-1 and y below Height-1. For x = 2.25 and y = 0.5
		/// the weights are 0.375, 0.125, 0.375 and 0.125. Each channel is truncated to a byte.
		/// </summary>
		public override Color32 GetPixel_Billinear(float x, float y)
		{
			var u = Mathf.Floor(x);
			var v = Mathf.Floor(y);
			var l = (int) v * _stride + (int) u * 3;
			float _u00 = _pixels[l];
			float _u01 = _pixels[l + 1];
			float _u02 = _pixels[l + 2];

			float _u10 = _pixels[l + 3];
			float _u11 = _pixels[l + 4];
			float _u12 = _pixels[l + 5];

			var l2 = l + _stride;
			float _v00 = _pixels[l2];
			float _v01 = _pixels[l2 + 1];
			float _v02 = _pixels[l2 + 2];

			float _v10 = _pixels[l2 + 3];
			float _v11 = _pixels[l2 + 4];
			float _v12 = _pixels[l2 + 5];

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

		public override void Fill(Color32 arg)
		{
			// Writes three bytes per step, so the buffer length must be a multiple of 3.
			for (var i = 0; i < _pixels.Length;)
			{
				_pixels[i++] = arg.r;
				_pixels[i++] = arg.g;
				_pixels[i++] = arg.b;
			}
		}

		public override pixelFormat GetFormat()
		{
			return pixelFormat.RGB888;
		}

		public override void OverprintImage(RawImage_RGBA8888 image, float xPos = 0.0f, float yPos = 0.0f,
			int imgScale = 1)
		{
			if (image == null)
				throw new Exception(
					"NULL passed as OverprintImage image. You probably forgot to load it at PreLoadMasks");

			if (image.GetFormat() != pixelFormat.RGBA8888)
			{
				throw new Exception("NO! NONONONO!");
			}

			if (xPos > 1.0f || xPos < 0.0f || yPos > 1.0f || yPos < 0.0f)
			{
				throw new Exception("OverprintImage: xShift & yShift should be between 0 and 1");
			}

			// The scale must be a power of two so that it can be applied as a right shift by
			// log2(scale).
			if (imgScale != 1 && imgScale != 2 && imgScale != 4 && imgScale != 8 && imgScale != 16 && imgScale != 32 &&
				imgScale != 64 && imgScale != 128 && imgScale != 256 && imgScale != 512 && imgScale != 1024 &&
				imgScale != 2048)
			{
				throw new Exception("Only powers of 2 are allowed as scale!");
			}

			var _img_XPosInt = (int) (Width * xPos);
			// yPos is measured from the last buffer row upward. With Height 512, yPos 0 and a
			// 64-row image at scale 2, the image covers rows 384..511.
			var _img_YPosInt = Height - (int) (Height * yPos) - image.Height * imgScale;
			var _img_XmaxInt = _img_XPosInt + image.Width * imgScale;
			var _img_YmaxInt = _img_YPosInt + image.Height * imgScale;
			// xPos in 0..1 keeps the left edge at column 0 or beyond, so the other three edges are
			// tested here.
			if (_img_XmaxInt > Width || _img_YmaxInt > Height || _img_YPosInt < 0) throw new Exception("OverprintImage: Out of border!");
			var _img_Stride = image.Width * 4;
			var _img_Data = image.getRawData();
			var _scaleShift = (int) Math.Log(imgScale, 2);
			byte _curAlpha = 0;
			var _img_relY = _img_YmaxInt - _img_YPosInt;
			var _img_relX = _img_XmaxInt - _img_XPosInt;
			// Byte offset of the overlay's first pixel in this buffer; s and d below are the
			// destination and source indices for each output pixel.
			var _img_XPosIntRGB = 3 * _img_XPosInt + _img_YPosInt * _stride;
			for (var y = 0; y < _img_relY; ++y)
			{
				for (var x = 0; x < _img_relX; ++x)
				{
					var s = _img_XPosIntRGB + x * 3 + y * _stride;
					// Shifting both coordinates maps an imgScale x imgScale block of output pixels
					// onto one source pixel; at scale 4, output columns 0..3 read source column 0.
					var d = (x >> _scaleShift) * 4 + (y >> _scaleShift) * _img_Stride;
					// Alpha is read only at the first column of each block and then reused for the
					// rest of that block's columns in the row.
					if (x % imgScale == 0)
					{
						_curAlpha = _img_Data[d + 3];
						if (_curAlpha == 0)
						{
							// A transparent block skips its remaining imgScale-1 columns.
							x += imgScale - 1;
							continue;
						}

						if (_curAlpha == 255)
						{
							// An opaque block copies the source colour across all imgScale columns
							// at once and then skips past them.
							var _src_rowEnd = s + imgScale * 3;
							while (s < _src_rowEnd)
							{
								_pixels[s++] = _img_Data[d];
								_pixels[s++] = _img_Data[d + 1];
								_pixels[s++] = _img_Data[d + 2];
							}

							x += imgScale - 1;
							continue;
						}
					}

					var invAlpha = (byte) (255 - _curAlpha);
					// Partial alpha: with alpha 128, dst 200 and src 100, the result is (127*200 +
					// 128*100) >> 8 = 149.
					_pixels[s] = (byte) ((invAlpha * _pixels[s] + _curAlpha * _img_Data[d]) >> 8);
					++s;
					_pixels[s] = (byte) ((invAlpha * _pixels[s] + _curAlpha * _img_Data[d + 1]) >> 8);
					++s;
					_pixels[s] = (byte) ((invAlpha * _pixels[s] + _curAlpha * _img_Data[d + 2]) >> 8);
				}
			}
		}

		public override void OverprintOcclusion(RawImage_Aplha8 oclMask)
		{
			if (oclMask == null)
				throw new Exception(
					"NULL passed as OverprintOcclusion mask. You probably forgot to load it at PreLoadMasks");
			if (Width != oclMask.Width || Height != oclMask.Height)
				throw new Exception("Occlusion map should fit texture 1 to 1 in terms of size!");
			var _o_RawData = oclMask.getRawData();
			byte _curAlpha = 0;
			// The flat index i2*3 assumes rows are exactly Width*3 bytes apart with no padding.
			for (int i2 = 0, ie = Width * Height; i2 < ie; ++i2)
			{
				var xy = i2 * 3;
				_curAlpha = _o_RawData[i2];
				// Alpha:255(full) => continue
				if (_curAlpha == 255) continue;
				// Mask 0 blacks the pixel out; other values scale each channel down, so 200 at
				// alpha 128 gives (200*128) >> 8 = 100.
				if (_curAlpha == 0)
				{
					_pixels[xy] = 0;
					_pixels[xy + 1] = 0;
					_pixels[xy + 2] = 0;
				}
				else
				{
					// R
					_pixels[xy] = (byte) ((_pixels[xy] * _curAlpha) >> 8);
					++xy;
					// G
					_pixels[xy] = (byte) ((_pixels[xy] * _curAlpha) >> 8);
					++xy;
					// B
					_pixels[xy] = (byte) ((_pixels[xy] * _curAlpha) >> 8);
				}
			} // for
		} // OverprintOcclusion

		public override void OverprintColor(RawImage_Aplha8 printMask, Color32 printColor, float xPos = 0,
			float yPos = 0,
			int maskScale = 1)
		{
			if (xPos > 1.0f || xPos < 0.0f || yPos > 1.0f || yPos < 0.0f)
			{
				throw new Exception("OverprintColor: xShift & yShift should be between 0 and 1");
			}

			if (maskScale != 1 && maskScale != 2 && maskScale != 4 && maskScale != 8 && maskScale != 16 && maskScale != 32 &&
				maskScale != 64 && maskScale != 128 && maskScale != 256 && maskScale != 512 && maskScale != 1024 &&
				maskScale != 2048)
			{
				throw new Exception("Only powers of 2 are allowed as scale!");
			}

			if (printMask == null)
				throw new Exception(
					"NULL passed as OverprintColor mask. You probably forgot to load it at PreLoadMasks");
			var _mask_XPosInt = (int) (Width * xPos);
			// Placement follows the same rules as OverprintImage: xPos from the left, yPos upward
			// from the last row, and the scaled mask must fit inside the image.
			var _mask_YPosInt = Height - (int) (Height * yPos) - printMask.Height * maskScale;
			var _mask_XmaxInt = _mask_XPosInt + printMask.Width * maskScale;
			var _mask_YmaxInt = _mask_YPosInt + printMask.Height * maskScale;
			if (_mask_XmaxInt > Width || _mask_YmaxInt > Height || _mask_YPosInt < 0) throw new Exception("OverprintColor: Out of border!");
			var _m_Stride = printMask.Width;
			var _m_RawData = printMask.getRawData();
			var _scaleShift = (int) Math.Log(maskScale, 2);
			var _c_r = printColor.r;
			var _c_g = printColor.g;
			var _c_b = printColor.b;
			byte _curAlpha = 0;
			var _m_relY = _mask_YmaxInt - _mask_YPosInt;
			var _m_relX = _mask_XmaxInt - _mask_XPosInt;
			var _m_XPosIntRGB = 3 * _mask_XPosInt + _mask_YPosInt * _stride;

			// Three loops with the same result: scale 1 samples the mask at every pixel, scale 2
			// handles pixel pairs explicitly, and the general loop handles runs of maskScale
			// pixels.
			if (maskScale == 1)
			{
				for (var y = 0; y < _m_relY; ++y)
				{
					for (var x = 0; x < _m_relX; ++x)
					{
						_curAlpha = _m_RawData[(x >> _scaleShift) + (y >> _scaleShift) * _m_Stride];
						var pixelIndex = _m_XPosIntRGB + x * 3 + y * _stride;
						if (_curAlpha == 0)
						{
							continue;
						}

						if (_curAlpha == 255)
						{
							_pixels[pixelIndex++] = _c_r;
							_pixels[pixelIndex++] = _c_g;
							_pixels[pixelIndex] = _c_b;
							continue;
						}

						var invAlpha = (byte) (255 - _curAlpha);
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_r) >> 8);
						pixelIndex++;
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_g) >> 8);
						pixelIndex++;
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_b) >> 8);
					}
				}
			}
			else if (maskScale == 2)
			{
				for (var y = 0; y < _m_relY; ++y)
				{
					for (var x = 0; x < _m_relX; ++x)
					{
						int pixelIndex;
						// At odd columns _curAlpha still holds the value read at the even column
						// to its left, so the pair shares one mask sample.
						if (x % maskScale == 0)
						{
							_curAlpha = _m_RawData[(x >> _scaleShift) + (y >> _scaleShift) * _m_Stride];
							pixelIndex = _m_XPosIntRGB + x * 3 + y * _stride;
							if (_curAlpha == 0)
							{
								++x;
								continue;
							}

							if (_curAlpha == 255)
							{
								_pixels[pixelIndex++] = _c_r;
								_pixels[pixelIndex++] = _c_g;
								_pixels[pixelIndex++] = _c_b;
								_pixels[pixelIndex++] = _c_r;
								_pixels[pixelIndex++] = _c_g;
								_pixels[pixelIndex] = _c_b;
								++x;
								continue;
							}
						}
						else
						{
							pixelIndex = _m_XPosIntRGB + x * 3 + y * _stride;
						}

						var invAlpha = (byte) (255 - _curAlpha);
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_r) >> 8);
						pixelIndex++;
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_g) >> 8);
						pixelIndex++;
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_b) >> 8);
					}
				}
			}
			else
			{
				for (var y = 0; y < _m_relY; ++y)
				{
					for (var x = 0; x < _m_relX; ++x)
					{
						int pixelIndex;
						// Alpha is sampled once per block of maskScale columns; the remaining
						// columns of the block blend with that same value.
						if (x % maskScale == 0)
						{
							_curAlpha = _m_RawData[(x >> _scaleShift) + (y >> _scaleShift) * _m_Stride];
							pixelIndex = _m_XPosIntRGB + x * 3 + y * _stride;
							if (_curAlpha == 0)
							{
								x += maskScale - 1;
								continue;
							}

							if (_curAlpha == 255)
							{
								var _src_rowEnd = pixelIndex + maskScale * 3;
								while (pixelIndex < _src_rowEnd)
								{
									_pixels[pixelIndex++] = _c_r;
									_pixels[pixelIndex++] = _c_g;
									_pixels[pixelIndex++] = _c_b;
								}

								x += maskScale - 1;
								continue;
							}
						}
						else
						{
							pixelIndex = _m_XPosIntRGB + x * 3 + y * _stride;
						}

						var invAlpha = (byte) (255 - _curAlpha);
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_r) >> 8);
						pixelIndex++;
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_g) >> 8);
						pixelIndex++;
						_pixels[pixelIndex] = (byte) ((invAlpha * _pixels[pixelIndex] + _curAlpha * _c_b) >> 8);
					}
				}
			}
		} // OverprintColor
	}
}
