/*
 * Exercises the raw image classes on made-up pictures: unwarping a perspective quad, ranking
 * sharpness, cloning, and printing images, colours and occlusion masks over a plain picture. Frame
 * draws four colour quadrants through a FastTranslator quad by mapping each pixel back to quad
 * space. Plain gives a uniform picture, and Mask builds an Alpha8 mask from an engine texture.
 * Near allows two levels of rounding per channel. The assembly attribute runs all test classes one
 * at a time, because tests set shared state such as Input and named texture pools.
 */
using System;
using UnityEngine;
using Xunit;
using zenvanor.ARC.Core;
using zenvanor.ARC.Impl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RawImageTests
{
    static readonly Color32 Red = new Color32(220, 40, 40, 255), Green = new Color32(40, 160, 60, 255),
        Blue = new Color32(40, 80, 220, 255), Yellow = new Color32(240, 200, 30, 255), Grey = new Color32(128, 128, 128, 255);

    static Color32 Quadrant(float u, float v)
    {
        // For example, (0.2, 0.2) gives Red, (0.2, 0.7) Blue, (0.7, 0.2) Green and (0.7, 0.7)
        // Yellow.
        return u < 0.5f ? (v < 0.5f ? Red : Blue) : (v < 0.5f ? Green : Yellow);
    }

    static FastTranslator Quad(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
    {
        // Maps the unit square's corners, in order, onto a, b, c and d, so quad space runs 0 to 1
        // on both axes.
        return new FastTranslator(new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1), a, b, c, d);
    }

    // A 100 × 80 frame showing the quadrants through a perspective quad, grey around it.
    static RawImage_RGB888 Frame()
    {
        var img = new RawImage_RGB888(100, 80);
        img.TransCoords = Quad(new Vector2(10, 10), new Vector2(90, 5), new Vector2(85, 70), new Vector2(15, 75));
        for (int y = 0; y < 80; y++)
            for (int x = 0; x < 100; x++)
            {
                // TranslateInv takes a frame pixel back to quad space; anything outside 0 to 1 on
                // either axis lies outside the quad and is painted grey.
                Vector4 uv = img.TransCoords.TranslateInv(x, y);
                bool inside = uv.x >= 0 && uv.x <= 1 && uv.y >= 0 && uv.y <= 1;
                img.SetPixel(x, y, inside ? Quadrant(uv.x, uv.y) : Grey);
            }
        return img;
    }

    static bool Near(Color32 a, Color32 b)
    {
        // Alpha is not compared.
        return Math.Abs(a.r - b.r) <= 2 && Math.Abs(a.g - b.g) <= 2 && Math.Abs(a.b - b.b) <= 2;
    }

    [Fact]
    public void ExtractTexture_Billinear_UnwarpsTheQuad()
    {
        var progress = new ProgressIndicator(0);
        var pr = progress.CreateReporter(1);
        // The source is RGB888, but the assertion below expects the extracted texture to come back
        // as RGBA8888.
        ARawImage tex = Frame().ExtractTexture_Billinear(40, 40, new RectF(0, 0, 1, 1), true, pr);

        Assert.Equal(pixelFormat.RGBA8888, tex.GetFormat());
        for (int j = 0; j < 40; j++)
            for (int i = 0; i < 40; i++)
            {
                float u = i / 40f, v = j / 40f;
                // Skips samples within 0.05 of the quadrant seams at 0.5 and of the quad's edges,
                // where bilinear sampling mixes in a neighbouring colour or the grey surround; for
                // example, i = 20 gives u = 0.5 and i = 1 gives u = 0.025.
                if (Math.Abs(u - 0.5f) < 0.05f || Math.Abs(v - 0.5f) < 0.05f || u < 0.05f || v < 0.05f || u > 0.95f || v > 0.95f) continue;
                Assert.True(Near(Quadrant(u, v), tex.GetPixel(i, j)), "pixel " + i + ", " + j);
            }
        // A single extraction must drive its reporter all the way to 1.
        Assert.Equal(1f, pr.getProgress());
    }

    [Fact]
    public void CalcSharpness_RanksASharpFrameOverABlurredOne()
    {
        var sharp = new RawImage_RGB888(60, 60);
        var blurred = new RawImage_RGB888(60, 60);
        for (int y = 0; y < 60; y++)
            for (int x = 0; x < 60; x++)
            {
                // The sharp picture is a checkerboard of 3-pixel squares at 0 and 255. The blurred
                // one is a smooth ramp x * 2 + y, which peaks at 177 and so never wraps the byte.
                byte s = (byte)(((x / 3 + y / 3) % 2) * 255);
                byte b = (byte)(x * 2 + y);
                sharp.SetPixel(x, y, new Color32(s, s, s, 255));
                blurred.SetPixel(x, y, new Color32(b, b, b, 255));
            }
        // Both pictures share one quad object, so they are measured over the same region.
        sharp.TransCoords = blurred.TransCoords = Quad(new Vector2(5, 5), new Vector2(55, 5), new Vector2(55, 55), new Vector2(5, 55));

        Assert.True(sharp.CalcSharpness(20, 20) > blurred.CalcSharpness(20, 20));
        // Reading Sharpness after the call shows the value it keeps is never negative.
        Assert.True(blurred.Sharpness >= 0);
    }

    [Fact]
    public void Clone_OwnsItsPixels()
    {
        RawImage_RGB888 img = Frame();
        ARawImage copy = img.Clone();
        copy.SetPixel(50, 40, new Color32(1, 2, 3, 255));

        // Frame is deterministic, so a fresh one shows the original's pixel was not touched by
        // writing to the copy.
        Assert.Equal(img.GetPixel(50, 40).r, Frame().GetPixel(50, 40).r);
        Assert.Equal(1, copy.GetPixel(50, 40).r);
        Assert.Equal(img.GetPixel(12, 12).g, copy.GetPixel(12, 12).g);
        // Pixels are duplicated, but the coordinate translator is shared by reference.
        Assert.Same(img.TransCoords, copy.TransCoords);
        Assert.Equal(new[] { 100, 80 }, new[] { copy.Width, copy.Height });

        // An empty image clones to an empty image, not to an error.
        Assert.True(ARawImage.Create(pixelFormat.RGB888, 0, 0, 0, null, null).Clone().isEmpty);
    }

    static RawImage_RGB888 Plain(int size, byte v)
    {
        var img = new RawImage_RGB888(size, size);
        img.Fill(new Color32(v, v, v, 255));
        return img;
    }

    // An Alpha8 mask, its rows as given; only the engine's textures make one.
    static RawImage_Aplha8 Mask(int w, int h, params byte[] alpha)
    {
        // Only an engine texture can back an Alpha8 image, so the alpha values go into a Texture2D
        // in the order given.
        var tex = new Texture2D(w, h, TextureFormat.Alpha8, false);
        var px = new Color32[alpha.Length];
        for (int i = 0; i < alpha.Length; i++) px[i] = new Color32(0, 0, 0, alpha[i]);
        tex.SetPixels32(px);
        return new RawImage_Aplha8(new UnityTexture2D(tex));
    }

    [Fact]
    public void OverprintImage_PlacesScalesAndBlends()
    {
        RawImage_RGB888 img = Plain(8, 100);
        var stamp = new RawImage_RGBA8888(2, 2);
        stamp.SetPixel(0, 0, new Color32(255, 0, 0, 255));
        stamp.SetPixel(1, 0, new Color32(9, 9, 9, 0));
        stamp.SetPixel(0, 1, new Color32(0, 0, 255, 128));
        stamp.SetPixel(1, 1, new Color32(0, 255, 0, 255));

        // xPos 0.5 and yPos 0 at scale 2: columns 4 to 7 of the last four rows.
        img.OverprintImage(stamp, 0.5f, 0f, 2);

        // Column 3 lies left of the stamp's columns 4 to 7, so it stays at the plain value.
        Assert.Equal(new Color32(100, 100, 100, 255), img.GetPixel(3, 4));
        // At scale 2, stamp row 0 covers rows 4 and 5 and row 1 covers rows 6 and 7; stamp pixel
        // (0, 0) fills columns 4 to 5.
        Assert.Equal(new Color32(255, 0, 0, 255), img.GetPixel(5, 5));
        // Stamp pixel (1, 0) has alpha 0, so the picture shows through unchanged.
        Assert.Equal(new Color32(100, 100, 100, 255), img.GetPixel(6, 5));
        // Alpha 128 blends as (old * 127 + new * 128) >> 8: r and g are 12700 >> 8 = 49, and b is
        // (12700 + 32640) >> 8 = 177.
        Assert.Equal(new Color32(49, 49, 177, 255), img.GetPixel(4, 7));
        Assert.Equal(new Color32(0, 255, 0, 255), img.GetPixel(7, 6));

        // A null stamp, an xPos of 1.5, a scale of 3, and xPos 0.9 at scale 1 are each rejected
        // with an exception.
        Assert.Throws<Exception>(() => img.OverprintImage(null));
        Assert.Throws<Exception>(() => img.OverprintImage(stamp, 1.5f));
        Assert.Throws<Exception>(() => img.OverprintImage(stamp, 0, 0, 3));
        Assert.Throws<Exception>(() => img.OverprintImage(stamp, 0.9f, 0, 1));
    }

    [Fact]
    public void OverprintColor_PaintsThroughTheMask()
    {
        // The 2 × 1 mask grows to 2 * scale by scale pixels.
        foreach (int scale in new[] { 1, 2, 4 })
        {
            RawImage_RGB888 img = Plain(8, 100);
            img.OverprintColor(Mask(2, 1, 255, 128), new Color32(200, 0, 0, 255), 0f, 0f, scale);
            // The mask's row lands at the bottom of the picture, counted up from the last row.
            int row = 8 - scale;
            Assert.Equal(new Color32(200, 0, 0, 255), img.GetPixel(0, row));
            // Alpha 128 over grey 100 with red 200: r = (12700 + 25600) >> 8 = 149, while g and b
            // = 12700 >> 8 = 49.
            Assert.Equal(new Color32((127 * 100 + 128 * 200) >> 8, (127 * 100) >> 8, (127 * 100) >> 8, 255), img.GetPixel(scale, row));
            Assert.Equal(new Color32(100, 100, 100, 255), img.GetPixel(0, row - 1));
            // At scale 4 the mask covers all eight columns, so there is no untouched column to its
            // right to check.
            if (scale < 4) Assert.Equal(new Color32(100, 100, 100, 255), img.GetPixel(2 * scale, row));
        }
        RawImage_RGB888 small = Plain(4, 0);
        Assert.Throws<Exception>(() => small.OverprintColor(null, new Color32()));
        Assert.Throws<Exception>(() => small.OverprintColor(Mask(2, 1, 0, 0), new Color32(), -0.1f));
        // On a 4-pixel picture the 2-wide mask is 12 wide at scale 6 and 8 wide at scale 4; both
        // are rejected.
        Assert.Throws<Exception>(() => small.OverprintColor(Mask(2, 1, 0, 0), new Color32(), 0, 0, 6));
        Assert.Throws<Exception>(() => small.OverprintColor(Mask(2, 1, 0, 0), new Color32(), 0, 0, 4));
    }

    [Fact]
    public void OverprintOcclusion_MultipliesByTheMask()
    {
        RawImage_RGB888 img = Plain(2, 200);
        // Mask index y * 2 + x matches picture pixel (x, y) here. Alpha 255 keeps 200, alpha 0
        // gives 0, and alpha 128 gives 100, which matches 200 * 128 / 255 rounded down.
        img.OverprintOcclusion(Mask(2, 2, 255, 0, 128, 255));

        Assert.Equal(200, img.GetPixel(0, 0).r);
        Assert.Equal(0, img.GetPixel(1, 0).g);
        Assert.Equal(100, img.GetPixel(0, 1).b);
        Assert.Throws<Exception>(() => img.OverprintOcclusion(null));
        // A null mask and a 1 × 1 mask on this 2 × 2 picture are both rejected.
        Assert.Throws<Exception>(() => img.OverprintOcclusion(Mask(1, 1, 0)));
    }
}
