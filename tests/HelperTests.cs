/*
 * Checks the geometry and colour helpers with traced numbers. RectF fitting, corner ordering,
 * appending, containment, relative coordinates and the perimeter walk are each pinned to
 * hand-worked values. A perspective map from the unit square to a quad is checked at its corners,
 * its centre and on the way back. So are colour picking by saturation and NotTooRandom's inclusive
 * bounds and once-per-round dealing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using zenvanor.ARC.Core;

public class HelperTests
{
    /// <summary>
    /// Comparing to three decimal places lets float rounding in the rectangle math pass.
    /// </summary>
    static void Same(RectF expected, RectF actual)
    {
        Assert.Equal(expected.xMin(), actual.xMin(), 3);
        Assert.Equal(expected.yMin(), actual.yMin(), 3);
        Assert.Equal(expected.width, actual.width, 3);
        Assert.Equal(expected.height, actual.height, 3);
    }

    [Fact]
    public void RectF_LocateInside_FitsAndCentresWithoutEnlarging()
    {
        var overlay = new RectF(0, 0, 256, 256);
        // A 25% margin on each side leaves a 320 × 240 box on a 640 × 480 screen.
        Same(new RectF(200, 120, 240, 240), new RectF(0, 0, 640, 480).LocateInside(overlay, 25));
        // In portrait the box is 240 × 320, so the width limits the fit to 240. It is centred at y
        // = 320 − 120 = 200.
        Same(new RectF(120, 200, 240, 240), new RectF(0, 0, 480, 640).LocateInside(overlay, 25));
        // The box is 350 × 100, so the height limits the fit to a 100 square at (350 − 50, 100 −
        // 50).
        Same(new RectF(300, 50, 100, 100), new RectF(0, 0, 700, 200).LocateInside(overlay, 25));
        // An overlay smaller than the box keeps its size and is only centred: 320 − 32 = 288 and
        // 240 − 16 = 224.
        Same(new RectF(288, 224, 64, 32), new RectF(0, 0, 640, 480).LocateInside(new RectF(0, 0, 64, 32), 25));
    }

    [Fact]
    public void RectF_OrdersCornersAppendsContainsAndRelates()
    {
        // The corners may come in either order. The minimum (0.1, 0.2) becomes the origin and the
        // size is 0.8 × 0.5.
        Same(new RectF(0.1f, 0.2f, 0.8f, 0.5f), RectF.New_RectBy2Points(0.9f, 0.7f, 0.1f, 0.2f));
        Same(new RectF(2, 1, 3, 3), new RectF(new Vector2(5, 1), new Vector2(2, 4)));

        var unit = new RectF(0, 0, 1, 1);
        // Taking in (3, −2) stretches the unit square to run from (0, −2) to (3, 1).
        Same(new RectF(0, -2, 3, 3), unit.Append(new Vector2(3, -2)));
        // Append returns a new rectangle and leaves the original as it was.
        Same(new RectF(0, 0, 1, 1), unit);

        var outer = new RectF(10, 10, 20, 20);
        // A rectangle touching the outer edges still counts as contained. The next one reaches x =
        // 31, past the edge at 30.
        Assert.True(outer.Contains(new RectF(10, 15, 20, 5)));
        Assert.False(outer.Contains(new RectF(25, 15, 6, 5)));

        var inner = new RectF(15, 20, 10, 5);
        // Each value is measured against outer's origin and size: (15 − 10) / 20 = 0.25, (20 − 10)
        // / 20 = 0.5, 10 / 20 = 0.5 and 5 / 20 = 0.25.
        Same(new RectF(0.25f, 0.5f, 0.5f, 0.25f), inner.Get_CoordsRelativeTo(outer));
        // With the flag set, y becomes −(0.5 + 0.25) = −0.75 and the size stays the same.
        Same(new RectF(0.25f, -0.75f, 0.5f, 0.25f), inner.Get_CoordsRelativeTo(outer, true));
    }

    [Fact]
    public void RectF_WalksItsPerimeterInOrder()
    {
        var r = new RectF(10, 20, 4, 3);
        // A 4 × 3 rectangle has 2 × (4 + 3) − 4 = 10 edge pixels, since each corner is counted
        // once.
        Assert.Equal(10, r.Get_PerimeterPxCount());
        var walk = Enumerable.Range(0, 11).Select(n => r.Get_PerimPointN(n)).Select(p => ((int)p.x, (int)p.y)).ToArray();
        // The walk goes clockwise from the top-left corner. Index 10, one past the end, gives (0,
        // 0).
        Assert.Equal(new[] { (10, 20), (11, 20), (12, 20), (13, 20), (13, 21), (13, 22), (12, 22), (11, 22), (10, 22), (10, 21), (0, 0) }, walk);
    }

    [Fact]
    public void FastTranslator_MapsTheSquareOntoTheQuadThroughThePerspective()
    {
        Vector2[] quad = { new Vector2(0, 0), new Vector2(10, 0), new Vector2(8, 6), new Vector2(2, 6) };
        var t = new FastTranslator(new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1), quad[0], quad[1], quad[2], quad[3]);

        Vector2[] square = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        for (int i = 0; i < 4; i++)
        {
            Vector2 p = t.Translate(square[i]);
            Assert.Equal(quad[i].x, p.x, 3);
            Assert.Equal(quad[i].y, p.y, 3);
        }
        // The square's centre goes where the quad's diagonals cross, not to the corners' mean.
        Vector2 c = t.Translate(0.5f, 0.5f);
        Assert.Equal(5f, c.x, 3);
        // The diagonals (0, 0)–(8, 6) and (10, 0)–(2, 6) meet at 0.625 of the way along each,
        // which is (5, 3.75). The mean of the corners would be (5, 3).
        Assert.Equal(3.75f, c.y, 3);
        Vector2 back = t.TranslateInv(c.x, c.y);
        Assert.Equal(0.5f, back.x, 3);
        Assert.Equal(0.5f, back.y, 3);
    }

    [Fact]
    public void ColorHSL_ConvertsBackAndKeepsTheJuiciestColour()
    {
        var orange = new Color32(200, 100, 50, 255);
        Color32 back = (ColorHSL)orange;
        // Going to HSL and back may lose at most one step per channel.
        Assert.InRange(back.r, 199, 200);
        Assert.InRange(back.g, 99, 100);
        Assert.InRange(back.b, 49, 50);

        ColorHSL best = ColorHSL.black;
        best.Challenge(new Color32(128, 128, 128, 255));
        best.Challenge(orange);
        best.Challenge(new Color32(250, 250, 250, 255));
        // Grey and near-white have no saturation, so the orange must survive both challenges.
        Assert.InRange(((Color32)best).r, 199, 200);

        var img = new RawImage_RGB888(20, 20);
        img.Fill(new Color32(128, 128, 128, 255));
        img.SetPixel(13, 10, new Color32(200, 30, 30, 255));
        // Pixel (13, 10) is on the centre row, 3 pixels off, within 0.2 × 20 = 4 pixels of the
        // centre.
        Color32 picked = img.getBestSaturation_Cross(0.5f, 0.5f, 0.2f);
        Assert.InRange(picked.r, 199, 200);
        Assert.InRange(picked.g, 29, 30);

        // Red only below and left of the line that rises from (0.1, 0.1) to (0.4, 0.4); its
        // mirror, falling from (0.1, 0.4), misses it.
        img.Fill(new Color32(128, 128, 128, 255));
        for (int y = 16; y < 20; y++)
            for (int x = 0; x < 5; x++) img.SetPixel(x, y, new Color32(200, 30, 30, 255));
        Assert.InRange(((Color32)img.getBestSaturation_Line(0.1f, 0.1f, 0.4f, 0.4f)).r, 199, 200);
    }

    [Fact]
    public void NotTooRandom_StaysInBounds_AndDealsEachValueOnceARound()
    {
        var rnd = new NotTooRandom();
        var seen = new HashSet<int>();
        for (int i = 0; i < 500; i++) seen.Add(rnd.Next(3, 6));
        // Both bounds are inclusive, so all four values from 3 to 6 must turn up in 500 draws.
        Assert.Equal(new[] { 3, 4, 5, 6 }, seen.OrderBy(v => v));
        Assert.All(Enumerable.Range(0, 200).Select(i => rnd.Next(2)), v => Assert.InRange(v, 0, 2));

        for (int round = 0; round < 3; round++)
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Enumerable.Range(0, 5).Select(i => rnd.Next_PQ(1, 5)).OrderBy(v => v));
        rnd.Next_PQ(1, 5);
        // A draw left over from the 1–5 round must not disturb the new range, which deals 10, 11
        // and 12 once each.
        Assert.Equal(new[] { 10, 11, 12 }, Enumerable.Range(0, 3).Select(i => rnd.Next_PQ(10, 12)).OrderBy(v => v));
    }
}
