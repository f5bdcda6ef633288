// Runs the Teremok page the way a user runs it: the phone held over the coloured page.
// Usage: example PAGE.ppm [HEIGHT] [TILT]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Vuforia;
using zenvanor.ARC.Core;
using zenvanor.ARC.Impl;
using Status = Vuforia.TrackableBehaviour.Status;

namespace Example
{
    /// <summary>
    /// Shared by Main, Run and Watch; Main sets it before the first Run, and every frame goes
    /// through it.
    /// </summary>
    public static class Program
    {
        static PageHost host;
        /// <summary>
        /// The script behind host.Script; Watch reads its scan stage every frame, so it must be set
        /// before Run is called.
        /// </summary>
        static Trackable_Teremok_1 page;
        /// <summary>
        /// overlay starts as "none", so showing no overlay at the start prints nothing; clip holds
        /// the last clip heard and keeps it through silences.
        /// </summary>
        static string overlay = "none", clip;
        /// <summary>
        /// Nullable so the first Watch always prints the scan stage, since null matches no
        /// detectionState.
        /// </summary>
        static detectionState? state;
        /// <summary>
        /// Starts of terem1 seen so far: its first start makes 1, so 2 means the playlist has come
        /// round to it again.
        /// </summary>
        static int terem1Starts;

        public static int Main(string[] args)
        {
            Page picture;
            float height = 0.6f, tilt = 0f;
            try
            {
                // Bad arguments or an unreadable page end with exit code 2; a failed run gives 1
                // and success gives 0.
                if (args.Length < 1) throw new ArgumentException("usage: example PAGE.ppm [HEIGHT] [TILT]");
                picture = Page.ReadPpm(args[0]);
                if (args.Length > 1) height = float.Parse(args[1], CultureInfo.InvariantCulture);
                if (args.Length > 2) tilt = float.Parse(args[2], CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is ArgumentException || e is FormatException)
            {
                Console.WriteLine((args.Length > 0 ? args[0] + ": " : "") + e.Message);
                return 2;
            }

            UnityEngineWrapper engine = UnityEngineWrapper.Main;
            engine.OnMarkerDetected += t => Console.WriteLine("Event: OnMarkerDetected " + t.scriptName);
            engine.OnModelShown += t => Console.WriteLine("Event: OnModelShown " + t.scriptName);
            engine.OnModelHidden += t => Console.WriteLine("Event: OnModelHidden " + t.scriptName);
            engine.OnMarkerLost += t => Console.WriteLine("Event: OnMarkerLost " + t.scriptName);
            engine.OnMarkerLostTooLong += t => Console.WriteLine("Event: OnMarkerLostTooLong " + t.scriptName);

            host = new PageHost(picture, height, tilt);
            // The cast holds for PageHost's default target "Teremok_1", whose script class is
            // Trackable_Teremok_1.
            page = (Trackable_Teremok_1)host.Script.getScript();

            if (!Run(Status.TRACKED, 5, () => page.IsModelDisplayed()))
            {
                Console.WriteLine("Not scanned within 5 s; the last overlay: " + overlay);
                return 1;
            }
            // The model is sought under the target by the name Unity gives an instantiated copy of
            // prefab_terem_1.
            Transform instance = host.Target.transform.FindChild("prefab_terem_1(Clone)");
            // The first part's texture stands for the scan; the count below compares each part's
            // texture object with it.
            Texture2D scanned = Part(instance, PageHost.Parts[0]);
            Console.WriteLine("Model: " + instance.name);
            Console.WriteLine("Parts with the scanned " + scanned.width + " x " + scanned.height + " texture: "
                + PageHost.Parts.Count(p => Part(instance, p) == scanned) + " of " + PageHost.Parts.Length);
            // The && keeps Find from running when the pool stores nothing under the script's name.
            bool pooled = page.TexPool.Stores(page.scriptName)
                && ((UnityTexture2D)page.TexPool.Find(page.scriptName)).getNativeTexture() == scanned;
            Console.WriteLine("Texture pool " + page.getParams().texturePool_name + " stores it under " + page.scriptName + ": " + pooled);
            Page.FromTexture(scanned).WritePpm("scanned.ppm");
            Console.WriteLine("Wrote scanned.ppm");

            // Stays tracked for up to 5 s more, until Watch has seen terem1 start a second time.
            if (!Run(Status.TRACKED, 5, () => terem1Starts >= 2)) return Fail("the playlist did not come round to terem1");

            // With no condition Run only spends the time, so its result is not checked.
            Run(Status.NOT_FOUND, 1);
            if (!Run(Status.TRACKED, 1, () => page.IsModelDisplayed())) return Fail("the model did not come back");
            // True when the stage is still AllApplied and the first part still has the same
            // texture, so the model's return reused the earlier scan.
            Console.WriteLine("Model back without a new scan: "
                + (page.DetState == detectionState.AllApplied && Part(instance, PageHost.Parts[0]) == scanned));

            // After 4 s lost, success needs the model destroyed and the scan back at
            // ReadyForRestart.
            Run(Status.NOT_FOUND, 4);
            Console.WriteLine("Instance gone: " + (instance == null) + "; scan at " + page.DetState);
            return instance == null && page.DetState == detectionState.ReadyForRestart ? 0 : 1;
        }

        static Texture2D Part(Transform instance, string name)
        {
            return (Texture2D)instance.FindChild(name).GetComponent<Renderer>().sharedMaterial.mainTexture;
        }

        static int Fail(string why)
        {
            Console.WriteLine("Failed: " + why);
            return 1;
        }

        /// <summary>
        /// About 30 frames a second under one tracker status, for that many seconds or until the
        /// condition holds, printing each change the user would see or hear.
        /// </summary>
        static bool Run(Status status, double seconds, Func<bool> until = null)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                host.Frame(status);
                Watch();
                // Checked after Watch, so the change that met the condition is printed before Run
                // returns.
                if (until != null && until()) return true;
                Thread.Sleep(33);
            }
            // Without a condition, running the full time counts as success; with one, a timeout
            // counts as failure.
            return until == null;
        }

        static void Watch()
        {
            Texture2D o = UnityEngineWrapper.Main.overlay;
            string name = o == null ? "none" : o.name;
            // The assignment inside the message records the new name, so each change prints once.
            if (name != overlay) Console.WriteLine("Overlay: " + (overlay = name));
            if (page.DetState != state)
            {
                state = page.DetState;
                Console.WriteLine("Scan: " + state + ", progress " + page.GetProgress().ToString("0.00", CultureInfo.InvariantCulture));
            }
            // The clips are followed until the playlist comes round to terem1 again.
            if (terem1Starts >= 2) return;
            AudioSource src = UnityEngine.Object.FindObjectOfType<AudioSource>();
            string playing = src != null && src.isPlaying ? src.clip.name : null;
            // A clip prints only when it differs from the last one heard, so the same clip playing
            // again after a silence is neither printed nor counted.
            if (playing != null && playing != clip)
            {
                Console.WriteLine("Clip: " + playing);
                if (playing == "terem1") terem1Starts++;
            }
            clip = playing ?? clip;
        }
    }
}
