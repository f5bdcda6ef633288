/*
 * Abstract byte-buffer image whose subclasses decide the pixel layout, with shared routines that
 * read it through the marker coordinate mapping in TransCoords. Images come from the static Create
 * factories or from a tracking script, which sets CameraPitch and TransCoords. Clone copies an
 * image and gives the copy its own pixel array. The mapping turns fractions 0..1 of the marker
 * into pixel positions, and these positions drive the region checks, the sharpness score and
 * texture extraction. Results leave as new images, Unity textures or picked colours.
 */
using System;
using UnityEngine;

namespace zenvanor.ARC.Core
{
    /// <summary>
    /// Base class for any multichannel image type
    /// </summary>
    public abstract class ARawImage
    {
        public float CameraPitch; //camera pitch angle of tracking key points
        /// <summary>
        /// Largest per-sample local contrast found by CalcSharpness; BestImagePicker compares it
        /// across frames to keep the crispest.
        /// </summary>
        public float Sharpness;
        /// <summary>
        /// Maps marker fractions (0..1 across and down the marker) to pixel positions in this
        /// image; null when the image came without tracking data, which the marker-size getters
        /// report as size 0.
        /// </summary>
        public FastTranslator TransCoords;
        public bool isEmpty; //if Image is empty! No data stored in image
        /// <summary>
        /// Raw bytes stored row after row, _stride bytes per row; the layout within a row belongs
        /// to the subclass.
        /// </summary>
        protected byte[] _pixels;
        public int Width;
        public int Height;
        /// <summary>
        /// Bytes per row; CalcSharpness derives bytes per pixel as _stride / Width, e.g. 960 / 320
        /// = 3.
        /// </summary>
        protected int _stride;
        public abstract Color32 GetPixel(int x, int y);
        public abstract void SetPixel(int x, int y, Color32 arg);
        public abstract void Fill(Color32 arg);

        /// <summary>
        /// Bilinear filtering is a bitch
        /// </summary>
        /// <param name="x">0..1 and beyond. Fractions</param>
        /// <param name="y">0..1 and beyond. Fractions</param>
        /// <returns>Bilinearly filtered result</returns>
        public abstract Color32 GetPixel_Billinear(float x, float y);
        public abstract pixelFormat GetFormat();
        public abstract void OverprintImage(RawImage_RGBA8888 image, float xPos = 0, float yPos = 0, int maskScale = 1);
        public abstract void OverprintColor(RawImage_Aplha8 printMask, Color32 printColor, float xPos = 0, float yPos = 0, int maskScale = 1);
        public abstract void OverprintOcclusion(RawImage_Aplha8 printMask);
        /// <summary>
        /// Leaves the image empty with no pixels, pitch and sharpness at -1 and no marker mapping;
        /// subclasses that use it fill the fields themselves.
        /// </summary>
        protected ARawImage()
        {
            CameraPitch = -1;
            TransCoords = null;
            Sharpness = -1;
            isEmpty = true;
        }
        /// <summary>
        /// Copy constructor
        /// </summary>
        protected ARawImage(ARawImage arg)
        {
            // An empty source gives an empty copy with default sizes. Pixels and Sharpness are not
            // taken here; Clone copies the pixel array after this runs, and TransCoords refers to
            // the same object as the source's.
            isEmpty = arg.isEmpty;
            if (isEmpty)
                return;

            Width = arg.Width;
            Height = arg.Height;
            _stride = arg._stride;
            CameraPitch = arg.CameraPitch;
            TransCoords = arg.TransCoords;
        }

        /// <summary>
        /// Initializes raw marker picture
        /// </summary>
        /// <param name="scr"><c>ATrackableScript</c> to obtain marker corner coordinates from</param>
        protected ARawImage(int __width, int __height, int __stride, byte[] __pixels, ATrackableScript scr)
        {
            // The pixel array is kept by reference, not copied. With null pixels the image stays
            // empty and scr is never used; otherwise scr must be non-null.
            isEmpty = (__pixels == null);
            if (isEmpty)
                return;

            Width = __width;
            Height = __height;
            _stride = __stride;
            _pixels = __pixels;
            CameraPitch = scr.GetCameraPitch_Degrees();
            // InitCoords runs last, once size, stride and pixels are set, and it receives this
            // image.
            TransCoords = scr.InitCoords(this);
        }
        /// <summary>
        /// Pixel distance between the mapped midpoints of the marker's left and right edges, so a
        /// tilted marker is measured along its own axis; 0 without a mapping.
        /// </summary>
        public virtual float getMarkerPxWidth()
        {
            if (TransCoords == null)
                return 0f;
            return Vector2.Distance(TransCoords.Translate(0f, 0.5f), TransCoords.Translate(1f, 0.5f));
        }
        /// <summary>
        /// Same measure, taken between the midpoints of the top and bottom edges.
        /// </summary>
        public virtual float getMarkerPxHeight()
        {
            if (TransCoords == null)
                return 0f;
            return Vector2.Distance(TransCoords.Translate(0.5f, 0), TransCoords.Translate(0.5f, 1f));
        }
        /// <summary>
        /// Initializes non-memory image.
        /// </summary>
        public static ARawImage Create(ATexture2D tex)
        {
            // Picks the subclass from the texture's format; any format other than these three
            // throws.
            if (tex.getFormat() == pixelFormat.Alpha8)
                return new RawImage_Aplha8(tex);
            if (tex.getFormat() == pixelFormat.RGB888)
                return new RawImage_RGB888(tex);
            if (tex.getFormat() == pixelFormat.RGBA8888)
                return new RawImage_RGBA8888(tex);
            throw new Exception("Some weird shit is happening!");
        }
        /// <summary>
        /// Creates Raw image with the specified 
        /// pixel format, width and height.
        /// </summary>
        public static ARawImage Create(pixelFormat __format, int __width, int __height, int __stride, byte[] __pixels, ATrackableScript scr)
        {
            // Null pixels or an unknown format give an empty RGB888 image of size 0. Alpha8 is not
            // among the formats built here, so it throws like any other format.
            if (__pixels == null || __format == pixelFormat.Unknown)
                return new RawImage_RGB888(0, 0, 0, null, scr);
            if (__format == pixelFormat.RGB888)
                return new RawImage_RGB888(__width, __height, __stride, __pixels, scr);
            if (__format == pixelFormat.RGBA8888)
                return new RawImage_RGBA8888(__width, __height, __stride, __pixels, scr);
            throw new Exception("No such pixel format supported!");
        }
        /// <summary>
        /// Abstract clone method
        /// </summary>
        public ARawImage Clone()
        {
            ARawImage new_image;
            // The copy constructor is chosen by the runtime format, so the clone has this image's
            // concrete type.
            if (GetFormat() == pixelFormat.RGB888)
                new_image = new RawImage_RGB888(this);
            else if (GetFormat() == pixelFormat.RGBA8888)
                new_image = new RawImage_RGBA8888(this);
            else if (GetFormat() == pixelFormat.Alpha8)
                new_image = new RawImage_Aplha8(this);
            else
                throw new Exception("No clone method supported for this pixel format.");
            // Array Clone gives the copy its own pixel bytes, so writes to one image do not show
            // in the other; an empty source leaves the copy with no array.
            if (_pixels != null)
                new_image._pixels = (byte[])_pixels.Clone();
            return new_image;
        }
        /// <summary>
        /// Convert to texture and trigger Unity Apply()
        /// </summary>
        public ATexture2D toTexture2D(AEngine arg)
        {
            // Colours are laid out row by row at index j * Width + i; for Width 4, pixel (1, 2)
            // lands at 9. Apply is called before return so the texture holds the pixels.
            ATexture2D ret = arg.Create_ATexture2D(Width, Height);
            Color32[] colors = new Color32[Width * Height];
            for (int i = 0; i < Width; i++)
                for (int j = 0; j < Height; j++)
                {
                    colors[j * Width + i] = GetPixel(i, j);
                }
            ret.setPixels32(colors);
            ret.Apply();
            return ret;
        }
        public byte[] getRawData()
        {
            // Returns the live buffer, not a copy; writing to it changes this image.
            return _pixels;
        }

        public bool ContainsFullMarker()
        {
            // True only when the marker's bounding box lies inside the frame. Needs TransCoords,
            // because getROI dereferences it.
            RectF r = new RectF(0, 0, Width, Height);
            return r.Contains(getROI());
        }

        public RectF getROI()
        {
            // Bounding box of the four mapped marker corners: it starts as a zero-size rect at
            // corner (0, 0), each other corner is appended, and width and height then grow by one
            // pixel.
            Vector3 p1 = TransCoords.Translate(0, 0);
            RectF aux = new RectF(p1.x, p1.y, 0, 0);
            aux = aux.Append(TransCoords.Translate(0, 1));
            aux = aux.Append(TransCoords.Translate(1, 1));
            aux = aux.Append(TransCoords.Translate(1, 0));

            aux.width = aux.width + 1;
            aux.height = aux.height + 1;

            return aux;
        }

        /// <summary>
        /// For internal use. Get the camera orientation during the 
        /// capture of the image
        /// </summary>
        /// <returns>Pitch angle from -90 to 90</returns>
        public float GetCameraPitch_Degrees()
        {
            return CameraPitch;
        }

        public Color32[] Get_RectPerimColors(RectF r)
        {
            int i, count;
            Vector2 point;
            // Reads each perimeter point that RectF gives for r, truncating its coordinates to
            // pixel indices, so the array holds one colour per point in RectF's order.
            count = r.Get_PerimeterPxCount();
            Color32[] ret = new Color32[count];
            for (i = 0; i < count; i++)
            {
                point = r.Get_PerimPointN(i);
                ret[i] = GetPixel((int)point.x, (int)point.y);
            }
            return ret;
        }

        /// <summary>
        /// Samples a resX by resY grid of marker fractions and maps each sample to a pixel. Each
        /// pixel is scored by the mean absolute difference to its four neighbours over the first
        /// three bytes. Sharpness becomes the largest score and is returned. Needs TransCoords and
        /// at least three bytes per pixel.
        /// </summary>
        public virtual float CalcSharpness(int resX, int resY)
        {
            float maxX = Width - 1;
            float maxY = Height - 1;
            float start = 0;
            float stop = 1;

            // One grid step in marker fractions; resX 80 gives 0.0125, about 80 columns across the
            // marker.
            float stepX = (stop - start) / (resX);
            float stepY = (stop - start) / (resY);
            int unit = _stride / Width;
            Sharpness = 0;
            int checked_amount = 0;

            for (float i = start; i < stop; i += stepX)
                for (float j = start; j < stop; j += stepY)
                {
                    checked_amount++;
                    Vector2 trans = TransCoords.Translate(i, j);
                    int x = (int)trans.x;
                    int y = (int)trans.y;
                    int index = y * _stride + x * unit;
                    int a = 0;
                    // Four neighbours times three channels; a neighbour that falls off the image
                    // edge is dropped from both the sum and the count.
                    int n_checks = 4 * 3;
                    for (int k = 0; k < 3; k++)
                    {
                        int t = index + k;
                        byte center = _pixels[t];
                        if (x > 0)
                            a += Math.Abs(_pixels[t - unit] - center);
                        else
                            n_checks--;
                        if (x < maxX)
                            a += Math.Abs(_pixels[t + unit] - center);
                        else
                            n_checks--;
                        if (y > 0)
                            a += Math.Abs(_pixels[t - _stride] - center);
                        else
                            n_checks--;
                        if (y < maxY)
                            a += Math.Abs(_pixels[t + _stride] - center);
                        else
                            n_checks--;
                    }
                    // a / n_checks is integer division: a sum of 30 over 12 checks scores 2.
                    if (Sharpness < a / n_checks)
                        Sharpness = a / n_checks;
                }
            return Sharpness;
        }
        /// <summary>
        /// Creates an image of this format, Wres wide and as high as keeps area's aspect, showing
        /// area with its inside filled from its border: the pixel at fractions (u, v) is the mean
        /// of the blend of the left and right border pixels on its row and the blend of the top
        /// and bottom border pixels in its column. Hides what is printed inside under the paper.
        /// </summary>
        public ARawImage FillAreaLERP(ProgressReporter pr, RectF area, int Wres)
        {
            int W = Wres;
            // Height keeps the area's aspect: a 200 by 100 area with Wres 64 gives H = 32.
            int H = (int)(area.height * Wres / area.width);
            ARawImage ret;
            if (GetFormat() == pixelFormat.RGBA8888)
                ret = new RawImage_RGBA8888(W, H, this);
            else if (GetFormat() == pixelFormat.RGB888)
                ret = new RawImage_RGB888(W, H, this);
            else
                throw new Exception("No fill supported for this pixel format.");

            // Border pixels are the outermost ones inside area, as in RectF.Get_Corners.
            int left = (int)area.xMin(), right = (int)area.xMax() - 1;
            // For an area spanning x 10 to 210 the border columns are 10 and 209; top and bottom
            // rows follow the same rule.
            int top = (int)area.yMin(), bottom = (int)area.yMax() - 1;
            for (int j = 0; j < H; j++)
            {
                // Progress is the share of rows done, reported before each row.
                if (pr != null)
                    pr.Report((float)j / H);
                // Output pixel centres map to source rows: with H 32, top 0 and bottom 99, row j =
                // 0 gives v 0.015625 and reads y = 1.
                float v = (j + 0.5f) / H;
                int y = top + (int)(v * (bottom - top));
                // The left and right border colours are fixed for each row, so the inner loop
                // reads only the top and bottom ones.
                Color32 l = GetPixel(left, y), r = GetPixel(right, y);
                for (int i = 0; i < W; i++)
                {
                    float u = (i + 0.5f) / W;
                    int x = left + (int)(u * (right - left));
                    Color32 t = GetPixel(x, top), b = GetPixel(x, bottom);
                    // Each channel is the mean of a horizontal blend at u and a vertical blend at
                    // v, truncated to a byte. For example, l.r 100 and r.r 200 at u 0.5 blend to
                    // 150, and t.r 0 and b.r 100 at v 0.5 blend to 50, so 100 is stored.
                    ret.SetPixel(i, j, new Color32(
                        (byte)(((l.r + (r.r - l.r) * u) + (t.r + (b.r - t.r) * v)) / 2f),
                        (byte)(((l.g + (r.g - l.g) * u) + (t.g + (b.g - t.g) * v)) / 2f),
                        (byte)(((l.b + (r.b - l.b) * u) + (t.b + (b.b - t.b) * v)) / 2f),
                        (byte)(((l.a + (r.a - l.a) * u) + (t.a + (b.a - t.a) * v)) / 2f)));
                }
            }
            if (pr != null)
                pr.Report(1f);
            return ret;
        }
        /// <summary>
        /// Creates image from current data with extact 
        /// width and height and outside area flooded with 
        /// color of the image edge with respect to ROI! High
        /// precision fill. Use only with marker-containing images!
        /// </summary>
        /// <param name="w">Desired width of the output image</param>
        /// <param name="h">Desired height of the output image</param>
        /// <param name="ROI">RectF area to base the result on</param>
        /// <returns></returns>
        public virtual ARawImage ExtractTexture_Billinear(int W, int H, RectF ROI, bool wAplha, ProgressReporter pr)
        {
            // Output column i and row j sample marker fractions i / W and j / H, so the grid
            // covers 0 up to but not including 1; with W 4 the columns read 0, 0.25, 0.5 and 0.75.
            // Each sample is mapped through TransCoords and filtered bilinearly.
            float step_x = 1f / W;
            float step_y = 1f / H;
            float prog_step = 1f / W;

            ARawImage ret;
            // wAplha selects an RGBA8888 result; otherwise the result is RGB888.
            if (wAplha)
                ret = new RawImage_RGBA8888(W, H, this);
            else
                ret = new RawImage_RGB888(W, H, this);

            // Both branches fill the same pixels; the second also reports progress per column as i
            // / W, then 1 at the end.
            if (pr == null)
                for (int i = 0; i < W; i++)
                    for (int j = 0; j < H; j++)
                    {
                        Vector4 v = TransCoords.Translate(i * step_x, j * step_y);
                        ret.SetPixel(i, j, GetPixel_Billinear(v.x, v.y));
                    }
            else
            {
                for (int i = 0; i < W; i++)
                {
                    pr.Report(prog_step * i);
                    for (int j = 0; j < H; j++)
                    {
                        Vector4 v = TransCoords.Translate(i * step_x, j * step_y);
                        ret.SetPixel(i, j, GetPixel_Billinear(v.x, v.y));
                    }
                }
                pr.Report(1f);
            }

            return ret;
        }
        /// <summary>
        /// Same walk as ExtractTexture_Billinear, but each sample takes the pixel at the truncated
        /// mapped position, with no filtering.
        /// </summary>
        public virtual ARawImage ExtractTexture(int W, int H, RectF ROI, bool wAplha, ProgressReporter pr)
        {
            float step_x = 1f / W;
            float step_y = 1f / H;
            float prog_step = 1f / W;

            ARawImage ret;
            if (wAplha)
                ret = new RawImage_RGBA8888(W, H, this);
            else
                ret = new RawImage_RGB888(W, H, this);

            if (pr == null)
                for (int i = 0; i < W; i++)
                    for (int j = 0; j < H; j++)
                    {
                        Vector4 v = TransCoords.Translate(i * step_x, j * step_y);
                        ret.SetPixel(i, j, GetPixel((int)v.x, (int)v.y));
                    }
            else
            {
                for (int i = 0; i < W; i++)
                {
                    pr.Report(prog_step * i);
                    for (int j = 0; j < H; j++)
                    {
                        Vector4 v = TransCoords.Translate(i * step_x, j * step_y);
                        ret.SetPixel(i, j, GetPixel((int)v.x, (int)v.y));
                    }
                }
                pr.Report(1f);
            }

            return ret;
        }

        /// <summary>
        /// Walks the segment between two points given as fractions of the frame, with y counted
        /// upward and flipped as 1 - y. It returns the pixel with the highest ColorHSL juiciness,
        /// converted back to Color32.
        /// </summary>
        public Color32 getBestSaturation_Line(float x1, float y1, float x2, float y2)
        {
            // The sample count is the segment length in pixels; from (0, 0) to (1, 0) in a 320 by
            // 240 image it is 320. Samples start at the first point and stop one step short of the
            // second, and lengths of 0 or 1 use 2 samples.
            int len = (int)Mathf.Sqrt(Width * Width * (x2 - x1) * (x2 - x1) + Height * Height * (y2 - y1) * (y2 - y1));
            if (len <= 1)
                len = 2;
            ColorHSL clr = ColorHSL.black;
            float step_x = (x2 - x1) / len;
            // Negated because y is flipped: rows run from (1 - y1) * Height toward (1 - y2) *
            // Height.
            float step_y = (y1 - y2) / len;
            float offs_x = x1;
            float offs_y = 1 - y1;
            for (int i = 0; i < len; i++)
            {
                Color32 c = GetPixel((int)(Width * (offs_x + (step_x * i))), (int)(Height * (offs_y + (step_y * i))));
                clr.Challenge(c);
            }
            return clr;
        }
        //draws a criss-cross around the point
        public Color32 getBestSaturation_Cross(float x, float y, float size)
        {
            // Black scores 0, so any pixel scoring higher replaces it.
            ColorHSL clr = ColorHSL.black;
            int posX = (int)(x * Width);
            int posY = (int)((1 - y) * Height);
            // The arm length is size times the mean of width and height, at least 1. Size 0.01 on
            // a 320 by 240 image gives 2, so five pixels are read across and five down, with the
            // centre read twice.
            int radius = (int)(size * ((Width + Height) / 2f));
            if (radius <= 0)
                radius = 1;
            for (int i = posX - radius; i <= posX + radius; i++)
                clr.Challenge(GetPixel(i, posY));
            for (int i = posY - radius; i <= posY + radius; i++)
                clr.Challenge(GetPixel(posX, i));
            return clr;
        }
    }
}
