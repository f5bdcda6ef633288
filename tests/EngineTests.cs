using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Example;
using UnityEngine;
using Xunit;
using zenvanor.ARC.Core;
using zenvanor.ARC.Impl;
using Status = Vuforia.TrackableBehaviour.Status;

public class EngineTests : MadeObjects
{
    /// <summary>
    /// Every test goes through this one static instance, so state set on it lasts beyond the test
    /// that set it.
    /// </summary>
    static UnityEngineWrapper Engine { get { return UnityEngineWrapper.Main; } }

    [Fact]
    public void Events_ReachASubscriberWithTheTrackable()
    {
        var heard = new List<string>();
        // Each handler logs the event's name and the trackable's scriptName, so the list records
        // both which events came and in what order.
        UnityEngineWrapper.ITSEventDelegate detected = t => heard.Add("detected " + t.scriptName), lost = t => heard.Add("lost " + t.scriptName),
            shown = t => heard.Add("shown " + t.scriptName), hidden = t => heard.Add("hidden " + t.scriptName),
            tooLong = t => heard.Add("too long " + t.scriptName);
        Engine.OnMarkerDetected += detected; Engine.OnMarkerLost += lost; Engine.OnModelShown += shown;
        Engine.OnModelHidden += hidden; Engine.OnMarkerLostTooLong += tooLong;
        var host = new PageHost(Scene.MakePage(), target: "Model_1");
        try
        {
            // Only two status changes are fed in, so all five events must come from them. The
            // too-long report has to arrive inside the lost frame here, with no wait between
            // frames.
            host.Frame(Status.TRACKED);
            host.Frame(Status.NOT_FOUND);
            // Detected comes before shown when tracking starts. When tracking ends, hidden comes
            // before lost, and lost comes before too long.
            Assert.Equal(new[] { "detected Model_1", "shown Model_1", "hidden Model_1", "lost Model_1", "too long Model_1" }, heard);
        }
        finally
        {
            host.Destroy();
            // Unsubscribing keeps these lambdas, and the list they hold, from hearing events
            // raised by later tests.
            Engine.OnMarkerDetected -= detected; Engine.OnMarkerLost -= lost; Engine.OnModelShown -= shown;
            Engine.OnModelHidden -= hidden; Engine.OnMarkerLostTooLong -= tooLong;
        }
    }

    [Fact]
    public void Assets_ComeFromTheBundleHookFirst_ThenFromResources()
    {
        // Both hooks are saved so the finally block can put back whatever was there before.
        UnityEngineWrapper.AcquireDelegate texHook = UnityEngineWrapper.AcquireTexture2d_deleg, goHook = UnityEngineWrapper.AcquireGameObject_deleg;
        var hooked = new Texture2D(2, 2) { name = "hooked" };
        var prefab = new GameObject("prefab");
        // The Resources paths read as bundle, then an optional type folder, then the asset name.
        // This lets one name sit both in a type folder and at the bundle root.
        Resources.Add("ui/Textures/logo", new Texture2D(2, 2) { name = "typed" });
        Resources.Add("ui/logo", new Texture2D(2, 2) { name = "root" });
        Resources.Add("ui/icon", new Texture2D(2, 2) { name = "icon" });
        Resources.Add("local/Textures/logo", new Texture2D(2, 2) { name = "local" });
        Resources.Add("ui/Sounds/beep", AudioClip.Create("beep", 100, 1, 1000, false));
        Resources.Add("ui/readme", new TextAsset { name = "readme" });
        try
        {
            UnityEngineWrapper.AcquireTexture2d_deleg = (b, a) => a == "logo" ? hooked : null;
            UnityEngineWrapper.AcquireGameObject_deleg = (b, a) => a == "prefab" ? prefab : null;

            // The hook ignores its bundle argument and answers "logo" for any bundle.
            Assert.Same(hooked, Engine.Acquire_Texture2d_native("ui", "logo"));
            // The hook would answer here too, yet the asset must come from Resources. So for the
            // "local" bundle the wrapper does not consult the hook.
            Assert.Equal("local", Engine.Acquire_Texture2d_native("local", "logo").name);
            // The hook returns null for "icon", so the lookup falls through to Resources and finds
            // it at the bundle root, with no type folder.
            Assert.Equal("icon", Engine.Acquire_Texture2d_native("ui", "icon").name);
            // Asking twice must return the very same wrapper, so texture wrappers are cached per
            // bundle and name.
            Assert.Same(Engine.Acquire_ATexture2d("ui", "logo"), Engine.Acquire_ATexture2d("ui", "logo"));
            Assert.Null(Engine.Acquire_ATexture2d("ui", "nothing"));
            // Bundle "any" has nothing in Resources, so this result can only come from the
            // GameObject hook.
            Assert.Same(prefab, ((UnityGameObject)Engine.Acquire_AGameObject("any", "prefab")).getNativeGO());
            Assert.Equal("beep", Engine.Acquire_AudioClip_native("ui", "beep").name);
            Assert.Equal("readme", Engine.Acquire_TextAsset_native("ui", "readme").name);

            // With the test's texture hook gone, the same request must fall back to Resources.
            UnityEngineWrapper.AcquireTexture2d_deleg = texHook;
            // Both "ui/Textures/logo" and "ui/logo" exist, and the typed-folder copy must win.
            Assert.Equal("typed", Engine.Acquire_Texture2d_native("ui", "logo").name);

            AGameObject parent = Engine.getGOWrapper(Make("parent"));
            AGameObject copy = Engine.Instantiate_GameObject("any", "prefab", parent);
            // The copy carries Unity's "(Clone)" suffix. It must be listed as the parent's first
            // child through the same wrapper object that Instantiate_GameObject returned.
            Assert.Equal("prefab(Clone)", copy.getName());
            Assert.Same(copy, parent.getChildren()[0]);
        }
        finally
        {
            UnityEngineWrapper.AcquireTexture2d_deleg = texHook;
            UnityEngineWrapper.AcquireGameObject_deleg = goHook;
            UnityEngine.Object.Destroy(prefab);
        }
    }

    [Fact]
    public void Objects_AreFoundMovedShownAndDressed()
    {
        GameObject root = Make("Root"), child = Make("Child", root.transform), leaf = Make("Leaf", child.transform);
        AGameObject r = Engine.getGOWrapper(root), c = Engine.getGOWrapper(child), l = Engine.getGOWrapper(leaf);
        // With no parent and the flag left off, only root objects are searched. Leaf sits two
        // levels down, so it is not found.
        Assert.Same(r, Engine.FindGameObject("Root", null));
        Assert.Null(Engine.FindGameObject("Leaf", null));
        Assert.Same(l, Engine.FindGameObject("Leaf", null, true));
        Assert.Same(c, Engine.FindGameObject("Child", r));
        // Under a parent, only direct children are searched unless the third argument is true.
        Assert.Null(Engine.FindGameObject("Leaf", r));
        Assert.Same(l, Engine.FindGameObject("Leaf", r, true));
        // getChildren returns the grandchild too, so it lists every descendant and not only the
        // direct children.
        Assert.Equal(new[] { c, l }, r.getChildren());

        var rend = leaf.AddComponent<MeshRenderer>();
        var box = leaf.AddComponent<BoxCollider>();
        // Turning the renderer off must switch off the BoxCollider as well, so a hidden object
        // also stops being hit.
        l.setRendererEnabled(false);
        Assert.False(rend.enabled || box.enabled);
        l.setRendererEnabled(true);
        Assert.True(rend.enabled && box.enabled);

        rend.sharedMaterials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };
        AMaterial first = l.getMaterial(0), mask = Engine.Create_AMaterial(false, true), glass = Engine.Create_AMaterial(true, false);
        // Material wrappers are cached per slot, so reading the same slot twice gives one object.
        Assert.Same(first, l.getMaterial(0));
        l.setMaterial(0, mask);
        l.setMaterial(1, glass);
        Assert.Same(mask, l.getMaterial(0));
        Assert.Same(glass, l.getMaterial(1));

        var skinned = Make("Skinned").AddComponent<SkinnedMeshRenderer>();
        skinned.sharedMesh = new Mesh { normals = new[] { new Vector3(0, 1, 0) } };
        skinned.sharedMesh.SetTriangles(new[] { 0, 1, 2, 3, 4, 5 }, 0);
        AGameObject s = Engine.getGOWrapper(skinned.gameObject);
        s.FlipNormals_VertexOrder();
        s.FlipNormals_Vectors();
        // Swapping the first two indices of each triangle turns (0, 1, 2) into (1, 0, 2) and (3,
        // 4, 5) into (4, 3, 5).
        Assert.Equal(new[] { 1, 0, 2, 4, 3, 5 }, skinned.sharedMesh.GetTriangles(0));
        // Each normal vector is negated, so (0, 1, 0) becomes (0, -1, 0).
        Assert.Equal(-1f, skinned.sharedMesh.normals[0].y);

        r.setPosition_abs(1, 0, 0);
        r.setRotation_abs(0, 90, 0);
        c.setPosition_rel(0, 0, 1);
        // Root sits at (1, 0, 0) with a 90° yaw, which turns the child's local offset (0, 0, 1)
        // into (1, 0, 0) in world space. The sum is (2, 0, 0).
        Assert.Equal(new Vector3(2, 0, 0), c.getPosition_abs());
        c.setRotation_abs(0, 90, 0);
        // The child's absolute yaw of 90 equals the root's, which leaves nothing relative.
        Assert.Equal(Vector3.zero, c.getRotation_rel());
        c.setRotation_rel(0, 90, 0);
        // Adding a relative 90 to the root's 90 gives an absolute 180.
        Assert.Equal(new Vector3(0, 180, 0), c.getRotation_abs());
        c.setScale_rel(2, 3, 4);
        Assert.Equal(new Vector3(2, 3, 4), c.getScale_rel());
        // Setting rotation and scale must leave the local offset set earlier unchanged.
        Assert.Equal(new Vector3(0, 0, 1), c.getPosition_rel());

        GameObject cam = Make("Camera");
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(2, 5, 0);
        // The camera sits 5 units above x = 2 and is pitched 90°, so it looks straight down.
        cam.transform.eulerAngles = new Vector3(90, 0, 0);
        // The ray through this screen point must hit Leaf, the only object given a BoxCollider. A
        // point near the screen corner hits nothing.
        Assert.Same(l, Engine.getGObyScreenPoint(new Vector2(320, 240)));
        Assert.Null(Engine.getGObyScreenPoint(new Vector2(5, 5)));
    }

    [Fact]
    public void MaterialsAndLights_KeepTheirSettings()
    {
        // Both flags together throw NotSupportedException. Neither flag gives null rather than a
        // plain material.
        Assert.Throws<NotSupportedException>(() => Engine.Create_AMaterial(true, true));
        Assert.Null(Engine.Create_AMaterial(false, false));
        AMaterial masked = Engine.Create_AMaterial(false, true), glass = Engine.Create_AMaterial(true, false);
        Assert.True(masked.supportsMask() && !masked.supportsTransparency());
        Assert.True(glass.supportsTransparency() && !glass.supportsMask());

        ATexture2D tex = Engine.Create_ATexture2D(4, 4);
        glass.setColor(new Color32(10, 20, 30, 40));
        glass.setMainTexture(tex);
        glass.setMainTextureOffset(new Vector2(0.25f, 0.5f));
        glass.setMainTextureScale(new Vector2(2, 3));
        Assert.Equal(new Color32(10, 20, 30, 40), glass.getColor());
        Assert.Same(tex, glass.getMainTexture());
        Assert.Equal(0.5f, glass.getMainTextureOffset().y);
        Assert.Equal(3f, glass.getMainTextureScale().y);

        var light = Make("Light").AddComponent<Light>();
        ALightSource ls = Engine.getGOWrapper(light.gameObject).getLightSource();
        ls.setColor(new Color32(255, 128, 0, 255));
        ls.setIntensity(2.5f);
        light.type = LightType.Spot;
        Assert.Equal(new Color32(255, 128, 0, 255), ls.getColor());
        Assert.Equal(2.5f, ls.getIntensity());
        Assert.Equal(LightSourceType.Spot, ls.getLightType());
        light.type = LightType.Disc;
        // The light type is read from the Light on each call, so changing it after wrapping
        // changes the answer. Disc has no LightSourceType of its own and maps to Unknown.
        Assert.Equal(LightSourceType.Unknown, ls.getLightType());
    }

    [Fact]
    public void Particles_StartStopAndTakeSettings()
    {
        var ps = Make("Sparks").AddComponent<ParticleSystem>();
        AGameObject sparks = Engine.getGOWrapper(ps.gameObject);
        Engine.particles_setEmissionRate(sparks, 1000);
        Engine.particles_setStartSpeed(sparks, 7);
        Engine.particles_setDisplayCap(sparks, 500);
        // The three setters write to emissionRate, startSpeed and maxParticles in turn.
        Assert.Equal(new[] { 1000f, 7f, 500f }, new[] { ps.emissionRate, ps.startSpeed, ps.maxParticles });

        ps.Play();
        Thread.Sleep(100);
        // After 100 ms at 1000 particles a second, more than 50 must exist.
        Assert.True(ps.particleCount > 50);
        Engine.particles_setEnabled(sparks, true);
        // Enabling a system that is already playing must clear its particles while leaving it
        // playing.
        Assert.True(ps.isPlaying && ps.particleCount < 50);
        Thread.Sleep(100);
        Engine.particles_setEnabled(sparks, false);
        Assert.False(ps.isPlaying);
        // Disabling must both stop the system and clear every particle.
        Assert.Equal(0, ps.particleCount);

        var emitter = Make("Smoke").AddComponent<ParticleEmitter>();
        AGameObject smoke = Engine.getGOWrapper(emitter.gameObject), none = Engine.getGOWrapper(Make("Nothing"));
        Engine.particles_setEnabled(smoke, false);
        // A legacy ParticleEmitter is switched through its emit flag.
        Assert.False(emitter.emit);
        Engine.particles_setEnabled(smoke, true);
        Assert.True(emitter.emit);
        // xUnit's Assert.Throws matches the exact type, so the wrapper must throw Exception itself
        // and not a subclass.
        Assert.Throws<Exception>(() => Engine.particles_setEnabled(none, true));
        foreach (var go in new[] { smoke, none })
        {
            // The rate, speed and cap setters accept only a ParticleSystem. They throw for a
            // legacy emitter as well as for an object with no particles.
            Assert.Throws<Exception>(() => Engine.particles_setEmissionRate(go, 1));
            Assert.Throws<Exception>(() => Engine.particles_setStartSpeed(go, 1));
            Assert.Throws<Exception>(() => Engine.particles_setDisplayCap(go, 1));
        }
    }

    [Fact]
    public void AudioAndAnimationControllers_PlayWhatTheyFind()
    {
        Resources.Add("page/Sounds/own", AudioClip.Create("own", 4410, 1, 44100, false));
        Resources.Add("common/Sounds/shared", AudioClip.Create("shared", 4410, 1, 44100, false));
        GameObject go = Make("Player");
        go.AddComponent<AudioSource>();
        go.AddComponent<Animation>().AddClip(new AnimationClip { length = 0.1f }, "wave");
        AAudioController audio = Engine.getGOWrapper(go).getAudioController();
        AAnimationController anim = Engine.getGOWrapper(go).getAnimationController();

        // The clip is looked for in the first bundle given and then in the second. A name found in
        // neither throws.
        audio.Play("own", "page", "common");
        Assert.Equal("own", audio.getCurrentClipName());
        Assert.True(audio.isPlaying());
        audio.Play("shared", "page", "common");
        Assert.Equal("shared", audio.getCurrentClipName());
        Assert.Throws<Exception>(() => audio.Play("missing", "page", "common"));

        anim.Play("unknown");
        anim.setClipSpeed("unknown", 2);
        Assert.False(anim.isPlaying());
        // An unknown clip is not an error. Play and setClipSpeed do nothing, and the getters
        // answer -1.
        Assert.Equal(-1f, anim.getClipSpeed("unknown"));
        Assert.Equal(-1f, anim.getClipProgress("unknown"));
        anim.Play("wave");
        Assert.True(anim.isPlaying("wave"));
    }
}
