/*
 * Checks that a page can cover its scan region with an overlay plane of its own material, and that
 * FillAreaLERP fills a rectangle from its border colours. The first test runs a Masked_1 host
 * under TRACKED until the model shows. It then checks that the plane has the script's material,
 * renders, and holds a 256 × 256 texture whose centre colour lies between the colours at the four
 * edge midpoints of the model's Box018 texture. The second test builds a picture with known
 * borders and checks the fill's format, size, centre value and reported progress.
 */
using System;
using Example;
using UnityEngine;
using Xunit;
using zenvanor.ARC.Core;
using zenvanor.ARC.Impl;

/// <summary>
/// A page like Teremok's whose scan region the overlay plane covers with its own material.
/// </summary>
public class Trackable_Masked_1 : Trackable_Teremok_1
{
    public override void OnInit(TrackableParams tp)
    {
        base.OnInit(tp);
        // Set after base.OnInit, so this mask replaces whatever the base set up for the same
        // field.
        tp.overlayPlaneMask_MaskTexture = getEngine().Acquire_ATexture2d("local", "overlay_toofar");
    }
    public AMaterial PlaneMat { get { return _planeMat_Self; } }
}

public class OverlayMaskTests
{
    [Fact]
    public void AMaskedPage_EndsWithTheModelShownAndThePlaneTextured()
    {
        var host = new PageHost(Scene.MakePage(), target: "Masked_1");
        try
        {
            var page = (Trackable_Masked_1)host.Script.getScript();
            // Scene.Run gives up after its default five seconds, so a page that never displays
            // fails here and does not hang.
            Assert.True(Scene.Run(host, Vuforia.TrackableBehaviour.Status.TRACKED, () => page.IsModelDisplayed()));

            Assert.Same(page.PlaneMat, page.GO_Plane.getMaterial(0));
            Assert.True(((UnityGameObject)page.GO_Plane).getNativeGO().GetComponent<Renderer>().enabled);
            Texture2D plane = ((UnityTexture2D)page.PlaneMat.getMainTexture()).getNativeTexture();
            Assert.Equal(new[] { 256, 256 }, new[] { plane.width, plane.height });

            // Centre of the 256 × 256 plane texture: row 128, column 128, index 128 * 256 + 128.
            Color32 c = plane.GetPixels32()[128 * 256 + 128];
            Color32[] main = Scene.PartTexture(host, "Box018").GetPixels32();
            // Midpoints of the 512-wide Box018 texture: l is row 256 column 0, r is row 256 column
            // 511, t is row 0 column 256, b is row 511 column 256.
            Color32 l = main[256 * 512], r = main[256 * 512 + 511], t = main[256], b = main[511 * 512 + 256];
            // Each channel of the plane centre must lie between the smallest and largest of the
            // four midpoint values, as any blend of the surrounding colours would.
            Assert.InRange(c.r, Math.Min(Math.Min(l.r, r.r), Math.Min(t.r, b.r)), Math.Max(Math.Max(l.r, r.r), Math.Max(t.r, b.r)));
            Assert.InRange(c.g, Math.Min(Math.Min(l.g, r.g), Math.Min(t.g, b.g)), Math.Max(Math.Max(l.g, r.g), Math.Max(t.g, b.g)));
            Assert.InRange(c.b, Math.Min(Math.Min(l.b, r.b), Math.Min(t.b, b.b)), Math.Max(Math.Max(l.b, r.b), Math.Max(t.b, b.b)));
        }
        finally
        {
            host.Destroy();
            // The pool is reached by name through static calls, so it is destroyed here to keep
            // this scan's textures out of other tests.
            TexturePool.Destroy("teremok_tex_pool");
        }
    }

    [Fact]
    public void FillAreaLERP_FillsTheAreaFromItsBorder()
    {
        // A 13 × 13 picture whose area (2, 2, 9, 9) has a red left, blue right and green top and
        // bottom border, and noise inside.
        var img = new RawImage_RGB888(13, 13);
        var rnd = new Random(1);
        for (int y = 0; y < 13; y++)
            for (int x = 0; x < 13; x++)
                img.SetPixel(x, y, new Color32((byte)rnd.Next(256), (byte)rnd.Next(256), (byte)rnd.Next(256), 255));
        // The area (2, 2, 9, 9) spans pixels 2 to 10, so its border is columns 2 and 10 and rows 2
        // and 10; for each k the row writes come after the column writes and win where they meet.
        for (int k = 2; k <= 10; k++)
        {
            img.SetPixel(2, k, new Color32(200, 0, 0, 255));
            img.SetPixel(10, k, new Color32(0, 0, 200, 255));
            img.SetPixel(k, 2, new Color32(0, 200, 0, 255));
            img.SetPixel(k, 10, new Color32(0, 200, 0, 255));
        }
        var pr = new ProgressIndicator(0).CreateReporter(1);

        // Crops the 9 × 9 area and asks for 9 on the longer side, so no scaling happens.
        ARawImage fill = img.FillAreaLERP(pr, new RectF(2, 2, 9, 9), 9);

        Assert.Equal(pixelFormat.RGB888, fill.GetFormat());
        Assert.Equal(new[] { 9, 9 }, new[] { fill.Width, fill.Height });
        // Pixel (4, 4) is the area's centre, four steps from every side; the mean of red (200, 0,
        // 0), blue (0, 0, 200) and green (0, 200, 0) twice gives r 200 / 4 = 50, g 400 / 4 = 100
        // and b 200 / 4 = 50.
        Assert.Equal(new Color32(50, 100, 50, 255), fill.GetPixel(4, 4));
        Assert.Equal(1f, pr.getProgress());
        // A null reporter is accepted; the 8 × 4 area with 4 on the longer side becomes 4 × 2,
        // keeping its 2:1 ratio.
        ARawImage wide = img.FillAreaLERP(null, new RectF(2, 2, 8, 4), 4);
        Assert.Equal(new[] { 4, 2 }, new[] { wide.Width, wide.Height });
    }
}
