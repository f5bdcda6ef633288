/*
 * Checks the Vuforia behaviours the test scene relies on: the camera picks a player for the
 * current platform and starts the component factory, the default trackable handler shows or hides
 * child renderers and colliders as tracking status changes, and the mask and turn-off behaviours
 * rewrite or strip the renderers of their objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using Xunit;

public class VuforiaTests : MadeObjects
{
    [Fact]
    public void VuforiaBehaviour_PicksThePlayerByPlatform_AndStartsTheFactory()
    {
        RuntimePlatform platform = Application.platform;
        try
        {
            // Each platform is mapped to the player type the camera should create; the Windows
            // editor is expected to get the null player.
            var players = new Dictionary<RuntimePlatform, Type> { { RuntimePlatform.Android, typeof(AndroidUnityPlayer) },
                { RuntimePlatform.IPhonePlayer, typeof(IOSUnityPlayer) }, { RuntimePlatform.WindowsEditor, typeof(NullUnityPlayer) } };
            foreach (var p in players)
            {
                Application.platform = p.Key;
                // Clearing the factory singleton first lets the test see that adding
                // VuforiaBehaviour starts a fresh VuforiaBehaviourComponentFactory on each pass.
                BehaviourComponentFactory.Instance = null;
                GameObject cam = Make("ARCamera " + p.Key);
                VuforiaBehaviour vb = cam.AddComponent<VuforiaBehaviour>();

                Assert.IsType(p.Value, vb.UnityPlayer);
                Assert.NotNull(cam.GetComponent<ComponentFactoryStarterBehaviour>());
                Assert.IsType<VuforiaBehaviourComponentFactory>(BehaviourComponentFactory.Instance);
                Assert.Same(vb, VuforiaBehaviour.Instance);
                UnityEngine.Object.Destroy(cam);
            }
        }
        finally { Application.platform = platform; }
    }

    [Fact]
    public void DefaultTrackableEventHandler_ShowsTheChildrenWhileTracked()
    {
        GameObject target = Make("Target");
        var tracker = target.AddComponent<ImageTargetBehaviour>();
        tracker.TrackableName = "Target";
        target.AddComponent<DefaultTrackableEventHandler>();
        GameObject child = Make("Model", target.transform);
        var rend = child.AddComponent<MeshRenderer>();
        var box = child.AddComponent<BoxCollider>();
        // Start is sent by hand so the handler's setup runs before the status updates below.
        target.SendMessage("Start");

        foreach (var s in new[] { TrackableBehaviour.Status.DETECTED, TrackableBehaviour.Status.TRACKED, TrackableBehaviour.Status.EXTENDED_TRACKED })
        {
            // Every found status is preceded by NOT_FOUND, so each pass checks the change from
            // hidden to shown.
            tracker.OnTrackerUpdate(TrackableBehaviour.Status.NOT_FOUND);
            Assert.False(rend.enabled || box.enabled);
            tracker.OnTrackerUpdate(s);
            Assert.True(rend.enabled && box.enabled);
        }
        // UNKNOWN after a tracked state must hide the child again, just as NOT_FOUND does.
        tracker.OnTrackerUpdate(TrackableBehaviour.Status.UNKNOWN);
        Assert.False(rend.enabled || box.enabled);
    }

    [Fact]
    public void MaskOutAndTurnOffBehaviours_ChangeTheirObjects()
    {
        var mask = new Material(Shader.Find("DepthMask"));
        // One and three materials check that every slot, not only the first, is replaced by the
        // depth mask.
        foreach (int count in new[] { 1, 3 })
        {
            GameObject occluder = Make("Occluder");
            var rend = occluder.AddComponent<MeshRenderer>();
            var mats = new Material[count];
            for (int i = 0; i < count; i++) mats[i] = new Material(Shader.Find("Diffuse"));
            rend.sharedMaterials = mats;
            occluder.AddComponent<MaskOutBehaviour>().maskMaterial = mask;
            occluder.SendMessage("Start");
            Assert.All(rend.sharedMaterials, m => Assert.Same(mask, m));
        }

        GameObject target = Make("Target");
        target.AddComponent<MeshRenderer>();
        target.AddComponent<MeshFilter>();
        target.AddComponent<TurnOffBehaviour>();
        // The renderer and filter are expected gone right after the behaviour is added, with no
        // Start message sent.
        Assert.Null(target.GetComponent<MeshRenderer>());
        Assert.Null(target.GetComponent<MeshFilter>());

        GameObject word = Make("Word");
        word.AddComponent<MeshRenderer>();
        Make("Text", word.transform).AddComponent<MeshRenderer>();
        Make("Frame", word.transform);
        word.AddComponent<TurnOffWordBehaviour>();
        Assert.Null(word.GetComponent<MeshRenderer>());
        // The word's own renderer and its Text child are expected removed, while the Frame child
        // stays.
        Assert.Null(word.transform.FindChild("Text"));
        Assert.NotNull(word.transform.FindChild("Frame"));
    }
}
