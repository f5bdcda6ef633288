/*
 * Runs the Teremok page end to end: start-up, the overlays that report a bad view, the scan that
 * textures the model, the sound playlist, and loss of tracking. Start clears the wrapper's overlay
 * and builds a host at the given camera height and tilt, keeping the page script. Dispose destroys
 * the host and the Teremok pool. Scan runs tracked frames until the model shows and fails with a
 * message if it never does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Vuforia;
using Xunit;
using zenvanor.ARC.Core;
using zenvanor.ARC.Impl;
using Status = Vuforia.TrackableBehaviour.Status;

public class TeremokTests : IDisposable
{
    PageHost host;
    Trackable_Teremok_1 page;

    void Start(float height = 0.6f, float tilt = 0f)
    {
        // Cleared so the feedback test sees only an overlay set during this run.
        UnityEngineWrapper.Main.overlay = null;
        host = new PageHost(Scene.MakePage(), height, tilt);
        page = (Trackable_Teremok_1)host.Script.getScript();
    }

    public void Dispose()
    {
        if (host != null) host.Destroy();
        TexturePool.Destroy("teremok_tex_pool");
    }

    Transform Instance { get { return host.Target.transform.FindChild("prefab_terem_1(Clone)"); } }

    Texture2D PartTexture(string part) { return Scene.PartTexture(host, part); }

    void Scan()
    {
        Assert.True(Scene.Run(host, Status.TRACKED, () => page.IsModelDisplayed()), "the page was not scanned");
    }

    [Fact]
    public void StartUp_CreatesTheScriptFromTheTargetsName_AndSetsTheCameraUp()
    {
        // The factory and camera are reset first, so the checks below show that start-up itself
        // sets them.
        BehaviourComponentFactory.Instance = null;
        CameraDevice.Instance.Reset();
        Start();
        Assert.Equal("Trackable_Teremok_1", host.Script.scriptName);
        Assert.IsType<VuforiaBehaviourComponentFactory>(BehaviourComponentFactory.Instance);

        // After one lost frame the parameters are set, but the plane is hidden, the model is
        // neither displayed nor instantiated, and there is no camera image yet.
        host.Frame(Status.NOT_FOUND);
        Assert.Equal("Teremok_1", page.scriptName);
        Assert.Equal("Teremok", page.getParams().bundle_name);
        Assert.Equal("teremok_tex_pool", page.getParams().texturePool_name);
        Transform plane = host.Target.transform.FindChild("OverlayPlane(Clone)");
        Assert.False(plane.GetComponent<Renderer>().enabled);
        Assert.False(page.IsModelDisplayed());
        Assert.Null(Instance);
        Assert.Null(CameraDevice.Instance.GetCameraImage(Vuforia.Image.PIXEL_FORMAT.RGB888));

        // A camera image appears only once the page is tracked.
        Assert.True(Scene.Run(host, Status.TRACKED, () => CameraDevice.Instance.GetCameraImage(Vuforia.Image.PIXEL_FORMAT.RGB888) != null));
    }

    /// <summary>
    /// A camera at height 1.0 gives "too far", 0.5 gives "incomplete", and 0.6 tilted by 40 gives
    /// "wrong angle"; the default 0.6 with no tilt scans in the other tests.
    /// </summary>
    [Theory]
    [InlineData(1.0f, 0f, "overlay_toofar")]
    [InlineData(0.5f, 0f, "overlay_incomplete")]
    [InlineData(0.6f, 40f, "overlay_wrongangle")]
    public void Feedback_ShowsTheOverlayOfTheUsersMistake(float height, float tilt, string overlay)
    {
        Start(height, tilt);
        Assert.True(Scene.Run(host, Status.TRACKED, () => UnityEngineWrapper.Main.overlay != null, 3));
        Assert.Equal(overlay, UnityEngineWrapper.Main.overlay.name);
        Assert.False(page.IsModelDisplayed());
    }

    [Fact]
    public void Scan_PutsThePagesTextureOnTheModel()
    {
        Start();
        Scan();

        Texture2D tex = PartTexture(PageHost.Parts[0]);
        // All parts share one texture object, not copies.
        Assert.All(PageHost.Parts, p => Assert.Same(tex, PartTexture(p)));
        Assert.Equal(new[] { 512, 512 }, new[] { tex.width, tex.height });
        Color32[] px = tex.GetPixels32();
        // Rows run bottom-up: the last row is the top of the scan region.
        var corners = new[] { px[511 * 512 + 8], px[511 * 512 + 503], px[8 * 512 + 8], px[8 * 512 + 503] };
        // Corners sit 8 pixels in from each edge, and index i matches Scene.Quadrants: top left,
        // top right, bottom left, bottom right, each within 3 per channel.
        for (int i = 0; i < 4; i++)
        {
            Assert.InRange(corners[i].r, Scene.Quadrants[i].r - 3, Scene.Quadrants[i].r + 3);
            Assert.InRange(corners[i].g, Scene.Quadrants[i].g - 3, Scene.Quadrants[i].g + 3);
            Assert.InRange(corners[i].b, Scene.Quadrants[i].b - 3, Scene.Quadrants[i].b + 3);
        }
        // The scan is also pooled under the target's name as the same texture object.
        Assert.Same(tex, ((UnityTexture2D)page.TexPool.Find("Teremok_1")).getNativeTexture());
        Assert.True(Scene.Run(host, Status.TRACKED, () => page.GetProgress() == 1f, 1));
    }

    [Fact]
    public void Playlist_PlaysTerem1ToTerem7_ThenStartsOver()
    {
        Start();
        // Each clip is 0.05 s long, so eight starts fit in the default five seconds.
        for (int i = 1; i <= 7; i++)
            Resources.Add("Teremok/Sounds/terem" + i, AudioClip.Create("terem" + i, 2205, 1, 44100, false));
        Scan();

        var played = new List<string>();
        AudioSource src = Instance.FindChild("AudioObj").GetComponent<AudioSource>();
        Scene.Run(host, Status.TRACKED, () =>
        {
            // A name is recorded only when it differs from the last one, so each start of a track
            // counts once.
            if (src.isPlaying && (played.Count == 0 || played.Last() != src.clip.name)) played.Add(src.clip.name);
            return played.Count == 8;
        });
        Assert.Equal(new[] { "terem1", "terem2", "terem3", "terem4", "terem5", "terem6", "terem7", "terem1" }, played);
    }

    [Fact]
    public void Loss_HidesTheModel_AndPastTheTimeoutDropsTheInstance()
    {
        Start();
        host.Frame(Status.NOT_FOUND);
        // Set after the first frame has filled in the parameters, and before the scan.
        page.getParams().markerLossTimeout = TimeSpan.FromMilliseconds(300);
        Scan();
        Texture2D tex = PartTexture(PageHost.Parts[0]);

        // A single lost frame hides the model; tracking again within the timeout shows it with the
        // same texture and the state AllApplied.
        host.Frame(Status.NOT_FOUND);
        Assert.False(page.IsModelDisplayed());
        Assert.True(Scene.Run(host, Status.TRACKED, () => page.IsModelDisplayed(), 1));
        Assert.Equal(detectionState.AllApplied, page.DetState);
        Assert.Same(tex, PartTexture(PageHost.Parts[0]));

        // Past the 300 ms timeout the instance is removed and the page is ready to restart.
        Assert.True(Scene.Run(host, Status.NOT_FOUND, () => Instance == null, 2));
        Assert.Equal(detectionState.ReadyForRestart, page.DetState);
        Assert.True(tex != null);
        page.TexPool.Remove("Teremok_1");
        // Unity's overloaded == makes a destroyed object compare equal to null, so removing the
        // texture from the pool destroys it.
        Assert.True(tex == null);
    }
}
