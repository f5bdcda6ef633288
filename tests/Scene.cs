using System;
using System.Collections.Generic;
using System.Threading;
using Example;
using UnityEngine;
using Vuforia;

/// <summary>
/// A page made for the tests, and frames run as the example's host runs them.
/// </summary>
static class Scene
{
    // Top left, top right, bottom left, bottom right of the scan region.
    public static readonly Color32[] Quadrants = { new Color32(220, 40, 40, 255), new Color32(40, 160, 60, 255),
        new Color32(40, 80, 220, 255), new Color32(240, 200, 30, 255) };

    /// <summary>
    /// A portrait page: white, its scan region (Trackable_Teremok_1's) in four coloured quadrants
    /// parted by a black cross.
    /// </summary>
    public static Page MakePage()
    {
        const int W = 420, H = 594;
        var page = new Page { Width = W, Height = H, Rgb = new byte[W * H * 3] };
        int x0 = (int)(0.0533f * W), x1 = (int)(0.9564f * W), y0 = (int)(0.1826f * H), y1 = (int)(0.6880f * H);
        int cx = (x0 + x1) / 2, cy = (y0 + y1) / 2;
        for (int y = 0; y < H; y++)
            for (int x = 0; x < W; x++)
            {
                Color32 c = new Color32(255, 255, 255, 255);
                if (x >= x0 && x < x1 && y >= y0 && y < y1)
                    c = Math.Abs(x - cx) < 3 || Math.Abs(y - cy) < 3 ? new Color32(0, 0, 0, 255)
                        : Quadrants[(x < cx ? 0 : 1) + (y < cy ? 0 : 2)];
                int i = (y * W + x) * 3;
                page.Rgb[i] = c.r; page.Rgb[i + 1] = c.g; page.Rgb[i + 2] = c.b;
            }
        return page;
    }

    /// <summary>The texture on a part of the host's Teremok model.</summary>
    public static Texture2D PartTexture(PageHost host, string part)
    {
        Transform inst = host.Target.transform.FindChild("prefab_terem_1(Clone)");
        return (Texture2D)inst.FindChild(part).GetComponent<Renderer>().sharedMaterial.mainTexture;
    }

    /// <summary>Frames under one status until the condition holds; false if it never does.</summary>
    public static bool Run(PageHost host, TrackableBehaviour.Status status, Func<bool> until, double seconds = 5)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end)
        {
            host.Frame(status);
            if (until()) return true;
            Thread.Sleep(10);
        }
        return false;
    }
}

/// <summary>
/// A test that destroys the objects it made.
/// </summary>
public abstract class MadeObjects : IDisposable
{
    readonly List<GameObject> made = new List<GameObject>();

    protected GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        made.Add(go);
        return go;
    }

    public void Dispose()
    {
        foreach (var go in made) UnityEngine.Object.Destroy(go);
    }
}
