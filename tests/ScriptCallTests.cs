/*
 * Drives page scripts through a PageHost to check the calls a script can make: loading masks and
 * building extra textures, the named texture pool, the animation queue, delayed actions and
 * sounds, the background track, visibility, click routing and scan progress. Each small script
 * class sets, in OnInit, what one test needs. Start builds a host on the test page, runs one
 * NOT_FOUND frame so the script has its parameters, and records the host. Host is always the most
 * recent one. Dispose destroys every recorded host, both named pools and any leftover Animation
 * object, and releases the mouse.
 */
using System;
using System.Collections.Generic;
using Example;
using UnityEngine;
using Xunit;
using zenvanor.ARC.Core;
using zenvanor.ARC.Impl;
using Status = Vuforia.TrackableBehaviour.Status;

// Page scripts of the tests; each is named after its target, as Trackable_Teremok_1 is.

/// <summary>Prints magenta through a mask over the left half of an RGB888 copy of the scan.</summary>
public class Trackable_Masks_1 : Trackable_Teremok_1
{
    /// <summary>
    /// Null until ApplyTextures runs, which lets the test read the textures that were actually
    /// applied.
    /// </summary>
    public TextureList Applied;
    /// <summary>
    /// Declares the mask before the scan so that PrepareTextures can find it; the test registers it
    /// at Teremok/Textures/half_mask.
    /// </summary>
    public override void PreLoadMasks(IMaskLoader Manager) { Manager.Acquire("half_mask"); }
    public override void PrepareTextures(ARawImage arg, IMaskProvider masks, TextureList result)
    {
        base.PrepareTextures(arg, masks, result);
        RawImage_Aplha8 mask = masks.Find_A8("half_mask");
        // Copies the scan pixel by pixel into a new RGB888 picture, so the incoming image is not
        // changed.
        var tinted = new RawImage_RGB888(arg.Width, arg.Height);
        for (int y = 0; y < arg.Height; y++)
            for (int x = 0; x < arg.Width; x++)
                tinted.SetPixel(x, y, arg.GetPixel(x, y));
        // The scale is 512 / 64 = 8 in the test, so the mask's 32 opaque columns cover columns 0
        // to 255, the left half, in magenta.
        tinted.OverprintColor(mask, new Color32(255, 0, 255, 255), 0, 0, arg.Width / mask.Width);
        // The list also holds the base's "main" texture, which the test compares against.
        result.Add("tinted", tinted);
    }
    public override void ApplyTextures(ATexture2D mainTex, TextureList textures)
    {
        base.ApplyTextures(mainTex, textures);
        Applied = textures;
    }
}

/// <summary>Scans only once the pool holds the cover.</summary>
public class Trackable_Pooled_1 : Trackable_Teremok_1
{
    public override void OnInit(TrackableParams tp)
    {
        base.OnInit(tp);
        // Replaces the base's pool name; the test shows the scan makes no progress until this pool
        // holds "Cover".
        tp.texturePool_name = "test_pool";
        RequireTexture("Cover");
    }
}

/// <summary>Not paintable: shows the Teremok model as soon as the page is tracked.</summary>
public class Trackable_Model_1 : ATrackableScript
{
    public readonly List<string> Emptied = new List<string>(), Clicks = new List<string>();
    public Trackable_Model_1() { isPaintable = false; }
    public override void OnInit(TrackableParams tp)
    {
        tp.bundle_name = "Teremok";
        tp.prefab_name = "prefab_terem_1";
        // The queue drives the object named "Animated", which the animation test creates before
        // starting the page.
        tp.animationObject_name = "Animated";
        // With click tracing on, each click reaches OnGOClicked and then OnClick, as the click
        // test expects.
        tp.traceClicks = true;
    }
    public AnimQueue Anim { get { return lbAnim; } }
    public override void OnlbAnimEmpty(string PrevAnim) { Emptied.Add(PrevAnim); }
    public override void OnClick() { Clicks.Add("click"); }
    /// <summary>
    /// A click that hits nothing arrives with a null object.
    /// </summary>
    public override void OnGOClicked(AGameObject go) { Clicks.Add("on " + (go == null ? "nothing" : go.getName())); }
}

/// <summary>Loops terem1 as its background track.</summary>
public class Trackable_Music_1 : ATrackableScript
{
    public Trackable_Music_1() { isPaintable = false; }
    public override void OnInit(TrackableParams tp)
    {
        tp.bundle_name = "Teremok";
        tp.prefab_name = "prefab_terem_1";
        tp.bgMusicTrack_name = "terem1";
    }
}

public class Trackable_MusicAndPlaylist_1 : Trackable_Music_1
{
    /// <summary>
    /// Any override here, together with a background track, makes the first tracked frame throw an
    /// error naming bgMusicTrack_name.
    /// </summary>
    public override void OnlbAudioEmpty(string PrevTrack) { }
}

public class ScriptCallTests : IDisposable
{
    readonly List<PageHost> hosts = new List<PageHost>();

    T Start<T>(string target) where T : ATrackableScript
    {
        var host = new PageHost(Scene.MakePage(), target: target);
        hosts.Add(host);
        // One lost frame is enough for the script's parameters to be set, without starting a scan.
        host.Frame(Status.NOT_FOUND);
        return (T)host.Script.getScript();
    }
    PageHost Host { get { return hosts[hosts.Count - 1]; } }

    public void Dispose()
    {
        foreach (var h in hosts) h.Destroy();
        foreach (var name in new[] { "teremok_tex_pool", "test_pool" }) TexturePool.Destroy(name);
        // Removes the object from the animation test, so the next FindObjectOfType does not pick
        // it up.
        var animated = GameObject.FindObjectOfType<Animation>();
        if (animated != null) UnityEngine.Object.Destroy(animated.gameObject);
        // Releases the button so the next test's frames don't see a press.
        Input.mouseButtonDown = false;
    }

    Texture2D Native(ATexture2D t) { return ((UnityTexture2D)t).getNativeTexture(); }

    Texture2D PartTexture(string part) { return Scene.PartTexture(Host, part); }

    static void AddTexture(string path, TextureFormat format)
    {
        var tex = new Texture2D(64, 64, format, false) { name = path };
        var px = new Color32[64 * 64];
        // With rows 64 wide, i % 64 is the column: columns 0 to 31 get alpha 255 and columns 32 to
        // 63 get 0.
        for (int i = 0; i < px.Length; i++) px[i] = new Color32(0, 0, 0, (byte)(i % 64 < 32 ? 255 : 0));
        tex.SetPixels32(px);
        Resources.Add(path, tex);
    }

    [Fact]
    public void Masks_AreLoadedFromTheBundle_AndBuildASecondTexture()
    {
        AddTexture("Teremok/Textures/half_mask", TextureFormat.Alpha8);
        // RGB24, so MaskManager can acquire it but Find_A8 rejects it below.
        AddTexture("Teremok/Textures/colour", TextureFormat.RGB24);
        var page = Start<Trackable_Masks_1>("Masks_1");
        Assert.True(Scene.Run(Host, Status.TRACKED, () => page.IsModelDisplayed()));

        Assert.True(page.Applied.Stores("main"));
        Color32[] main = Native(page.Applied.Find("main")).GetPixels32();
        Color32[] tinted = Native(page.Applied.Find("tinted")).GetPixels32();
        // Index 100 * 512 + 100 is column 100, inside the magenta half; column 400 lies in the
        // untinted half and matches main.
        Assert.Equal(new Color32(255, 0, 255, 255), tinted[100 * 512 + 100]);
        Assert.Equal(main[100 * 512 + 400].g, tinted[100 * 512 + 400].g);

        // A fresh manager on the same page shows that a texture without alpha-only format fails
        // when asked for as an Alpha8 mask.
        var masks = new MaskManager(page);
        masks.Acquire("colour");
        Assert.Throws<Exception>(() => masks.Find_A8("colour"));
    }

    [Fact]
    public void TexturePool_HoldsTheScanForRequiredTextures_AndServesPooledOnes()
    {
        var page = Start<Trackable_Pooled_1>("Pooled_1");
        // Half a second of tracking without "Cover" leaves progress at 0 and the page ready to
        // restart.
        Assert.False(Scene.Run(Host, Status.TRACKED, () => page.GetProgress() > 0, 0.5));
        Assert.Equal(detectionState.ReadyForRestart, page.DetState);

        var cover = new UnityTexture2D(new Texture2D(8, 8));
        // Once the pooled texture is present, the same page scans through to the model.
        TexturePool.Obtain("test_pool").Add("Cover", cover);
        Assert.True(Scene.Run(Host, Status.TRACKED, () => page.IsModelDisplayed()));

        AddTexture("Teremok/Textures/fallback", TextureFormat.RGBA32);
        // A pooled texture is used as the very same object; a missing pooled name falls back to
        // the bundle texture, and if both are missing the call throws.
        page.SetTexture_tryPooled("Box018", "Cover", "fallback");
        Assert.Same(cover.getNativeTexture(), PartTexture("Box018"));
        page.SetTexture_tryPooled("Box021", "Missing", "fallback");
        Assert.Equal("Teremok/Textures/fallback", PartTexture("Box021").name);
        Assert.Throws<Exception>(() => page.SetTexture_tryPooled("Box023", "Missing", "nowhere"));

        // With no pool name, RequireTexture throws.
        page.getParams().texturePool_name = string.Empty;
        Assert.Throws<Exception>(() => page.RequireTexture("Cover"));
    }

    // Frames until the condition holds, false if it never does; a tenth of a second is plenty
    // for clips of 0.1 s.
    bool Until(Func<bool> until, double seconds = 1) { return Scene.Run(Host, Status.NOT_FOUND, until, seconds); }

    [Fact]
    public void AnimationQueue_PlaysClipsInOrder()
    {
        var animated = new GameObject("Animated").AddComponent<Animation>();
        foreach (string clip in new[] { "a", "b", "long" })
            animated.AddClip(new AnimationClip { name = clip, length = clip == "long" ? 5f : 0.1f }, clip);
        var page = Start<Trackable_Model_1>("Model_1");
        AnimQueue q = page.Anim;

        q.Queue("a");
        q.Queue("b");
        // The first queued clip starts at once, without waiting for a frame.
        Assert.True(animated.IsPlaying("a"));
        Assert.True(Until(() => animated.IsPlaying("b")));
        // When the queue runs dry, OnlbAnimEmpty receives the last clip, "b".
        Assert.True(Until(() => page.Emptied[page.Emptied.Count - 1] == "b"));

        q.Queue_Loop("a");
        Assert.True(Until(() => !animated.IsPlaying("a")));
        // A looped clip stops and then starts again.
        Assert.True(Until(() => animated.IsPlaying("a")));
        q.Clear();
        animated.Stop();

        q.Queue_Reversed("b");
        Until(() => false, 0.05);
        // After 0.05 s of a 0.1 s clip played reversed, the clip's time is somewhere in between,
        // not at either end.
        Assert.InRange(animated["b"].normalizedTime, 0.01f, 0.9f);
        Assert.True(Until(() => !animated.isPlaying));

        q.Queue_Frozen("a", 150, 0.5f);
        q.Queue("b");
        Until(() => false, 0.1);
        // A frozen entry holds "a" at half its length for 150 ms and keeps "b" waiting; after 0.1
        // s both are still held.
        Assert.Equal(0.5f, animated["a"].normalizedTime);
        Assert.False(animated.IsPlaying("b"));
        Assert.True(Until(() => animated.IsPlaying("b")));
        Assert.True(Until(() => !animated.isPlaying));

        q.Queue_Delay(150);
        q.Queue("a");
        Until(() => false, 0.1);
        // A 150 ms delay leaves nothing playing at 0.1 s, and then "a" starts.
        Assert.False(animated.isPlaying);
        Assert.True(Until(() => animated.IsPlaying("a")));
        Assert.True(Until(() => !animated.isPlaying));

        q.Queue("long");
        // Cease stops even the five-second clip at once.
        q.Cease();
        Assert.False(animated.isPlaying);
    }

    [Fact]
    public void DelayedActions_RunWhileTracked_AndLbResetRunsOnlyDoAnyway()
    {
        Resources.Add("Teremok/Sounds/terem1", AudioClip.Create("terem1", 4410, 1, 44100, false));
        var page = Start<Trackable_Model_1>("Model_1");
        var ran = new List<string>();
        // After only a lost frame the page refuses to play a sound.
        Assert.Throws<Exception>(() => page.PlaySound("terem1"));

        page.DoActions_Delayed(100, () => ran.Add("delayed"));
        Until(() => false, 0.25);
        // The delayed action is due after 0.1 s but has not run after 0.25 s of lost frames; it
        // runs once the page is tracked.
        Assert.Empty(ran);
        Assert.True(Scene.Run(Host, Status.TRACKED, () => ran.Count > 0, 1));

        // With the third argument true the action survives lbReset and runs there, while the
        // action without it is dropped; the list order shows this.
        page.DoActions_Delayed(1000, () => ran.Add("anyway"), true);
        page.DoActions_Delayed(1000, () => ran.Add("dropped"));
        // The sound plays through the AudioObj in the model instance and starts after 50 ms, not
        // at once.
        page.PlaySound_Delayed("terem1", 50);
        AudioSource src = Host.Target.transform.FindChild("prefab_terem_1(Clone)").FindChild("AudioObj").GetComponent<AudioSource>();
        Assert.False(src.isPlaying);
        Assert.True(Scene.Run(Host, Status.TRACKED, () => src.isPlaying, 1));
        page.lbReset();
        Assert.Equal(new[] { "delayed", "anyway" }, ran);
    }

    [Fact]
    public void BackgroundTrack_Loops_AndRefusesAnOnlbAudioEmptyOverride()
    {
        // 2205 samples at 44100 Hz last 0.05 s, so three starts fit within the one-second run.
        Resources.Add("Teremok/Sounds/terem1", AudioClip.Create("terem1", 2205, 1, 44100, false));
        Start<Trackable_Music_1>("Music_1");
        int starts = 0;
        bool was = false;
        Scene.Run(Host, Status.TRACKED, () =>
        {
            AudioSource src = UnityEngine.Object.FindObjectOfType<AudioSource>();
            bool now = src != null && src.isPlaying && src.clip.name == "terem1";
            // Counts only a change from not playing to playing, so one play spread over many
            // frames counts once.
            if (now && !was) starts++;
            was = now;
            return starts == 3;
        }, 1);
        Assert.Equal(3, starts);
        Host.Destroy();

        Start<Trackable_MusicAndPlaylist_1>("MusicAndPlaylist_1");
        // ThrowsAny accepts any exception type; only the message is checked.
        var e = Assert.ThrowsAny<Exception>(() => Host.Frame(Status.TRACKED));
        Assert.Contains("bgMusicTrack_name", e.Message);
    }

    [Fact]
    public void Visibility_HidesObjectsUntilShownAgain()
    {
        var page = Start<Trackable_Model_1>("Model_1");
        Host.Frame(Status.TRACKED);
        Transform inst = Host.Target.transform.FindChild("prefab_terem_1(Clone)");
        Func<string, bool> shown = n => inst.FindChild(n).GetComponent<Renderer>().enabled;
        Assert.True(shown("Box018"));

        page.SetVisibility("Box018", false);
        // A part hidden with SetVisibility stays hidden after ShowModel(true).
        page.ShowModel(true);
        Assert.False(shown("Box018"));
        page.SetVisibility("Box018", true);
        Assert.True(shown("Box018"));

        // Hiding the instance recursively hides every part; the list call then shows only the two
        // parts given, and an unknown name throws.
        page.SetVisibility_Rec(page.GOFind("prefab_terem_1(Clone)"), false);
        Assert.All(PageHost.Parts, p => Assert.False(shown(p)));
        page.SetVisibility_List(new[] { page.GOFind("Box021"), page.GOFind("Line001") }, true);
        Assert.True(shown("Box021") && shown("Line001") && !shown("Box024"));
        Assert.Throws<Exception>(() => page.SetVisibility("NoSuchPart", true));
    }

    [Fact]
    public void Clicks_ReachTheScriptOnlyWhileTracked()
    {
        var button = new GameObject("Button");
        button.AddComponent<BoxCollider>();
        // A thin box at the origin; a click at (320, 240) hits it and a click at (5, 5) does not,
        // as the expected list shows.
        button.transform.localScale = new Vector3(0.2f, 0.01f, 0.2f);
        var page = Start<Trackable_Model_1>("Model_1");
        try
        {
            Input.mouseButtonDown = true;
            Host.Frame(Status.NOT_FOUND);
            // A press while the page is lost reaches neither handler.
            Assert.Empty(page.Clicks);

            Input.mouseButtonDown = false;
            Host.Frame(Status.TRACKED);
            // Tracked frames without a press report nothing.
            Assert.Empty(page.Clicks);

            Input.mouseButtonDown = true;
            Input.mousePosition = new Vector3(320, 240, 0);
            Host.Frame(Status.TRACKED);
            Input.mousePosition = new Vector3(5, 5, 0);
            Host.Frame(Status.TRACKED);
            // Each tracked press gives OnGOClicked first, then OnClick.
            Assert.Equal(new[] { "on Button", "click", "on nothing", "click" }, page.Clicks);
        }
        finally { UnityEngine.Object.Destroy(button); }
    }

    [Fact]
    public void Progress_RisesDuringTheScan_AndTheDebugDisplayShowsTheTextureSize()
    {
        var page = Start<Trackable_Teremok_1>("Teremok_1");
        var progress = new List<float>();
        var best = new List<float>();
        Assert.True(Scene.Run(Host, Status.TRACKED, () =>
        {
            progress.Add(page.GetProgress());
            best.Add(ATrackable.GetBestProgress());
            return page.IsModelDisplayed();
        }));
        // Progress read once per frame never falls during the scan.
        for (int i = 1; i < progress.Count; i++) Assert.True(progress[i] >= progress[i - 1]);
        // At some frame the best progress over all trackables must lie strictly between 0 and 1,
        // and it must always stay within 0 to 1.
        Assert.Contains(best, b => b > 0 && b < 1);
        Assert.All(best, b => Assert.InRange(b, 0f, 1f));
        // The debug text shows the 512 texture size that the scan produces.
        Assert.Contains("TexSize: 512", AScript.DebugParamsDisplay_GetText());
    }
}
