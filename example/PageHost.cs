// The host's part, as Unity and Vuforia play it on a phone: the scene, placeholder assets for the
// missing art, the camera's frame, the tracker's status and the frame loop. Nothing of the app's.
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Vuforia;
using zenvanor.ARC.Impl;

namespace Example
{
    /// <summary>
    /// A picture: Width × Height RGB pixels, top row first.
    /// </summary>
    public class Page
    {
        public int Width, Height;
        public byte[] Rgb;

        /// <summary>A binary PPM (P6, maxval 255); throws InvalidDataException for anything else.</summary>
        public static Page ReadPpm(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            int pos = 0;
            Func<string> token = () =>
            {
                while (pos < data.Length && (char.IsWhiteSpace((char)data[pos]) || data[pos] == '#'))
                    if (data[pos] == '#') while (pos < data.Length && data[pos] != '\n') pos++;
                    else pos++;
                int start = pos;
                while (pos < data.Length && !char.IsWhiteSpace((char)data[pos])) pos++;
                return Encoding.ASCII.GetString(data, start, pos - start);
            };
            Func<int> number = () =>
            {
                int n;
                if (!int.TryParse(token(), out n) || n <= 0) throw new InvalidDataException("not a binary PPM");
                return n;
            };
            if (token() != "P6") throw new InvalidDataException("not a binary PPM (P6)");
            var page = new Page { Width = number(), Height = number() };
            if (number() != 255) throw new InvalidDataException("only maxval 255 is read");
            pos++;
            if (data.Length - pos < page.Width * page.Height * 3) throw new InvalidDataException("the pixels are cut short");
            page.Rgb = new byte[page.Width * page.Height * 3];
            Array.Copy(data, pos, page.Rgb, 0, page.Rgb.Length);
            return page;
        }

        public void WritePpm(string path)
        {
            using (var f = File.Create(path))
            {
                byte[] header = Encoding.ASCII.GetBytes("P6\n" + Width + " " + Height + "\n255\n");
                f.Write(header, 0, header.Length);
                f.Write(Rgb, 0, Rgb.Length);
            }
        }

        /// <summary>A texture's pixels, its top row first.</summary>
        public static Page FromTexture(Texture2D tex)
        {
            var page = new Page { Width = tex.width, Height = tex.height, Rgb = new byte[tex.width * tex.height * 3] };
            Color32[] px = tex.GetPixels32();
            for (int y = 0; y < tex.height; y++)
                for (int x = 0; x < tex.width; x++)
                {
                    Color32 c = px[(tex.height - 1 - y) * tex.width + x];
                    int i = (y * tex.width + x) * 3;
                    page.Rgb[i] = c.r; page.Rgb[i + 1] = c.g; page.Rgb[i + 2] = c.b;
                }
            return page;
        }
    }

    /// <summary>
    /// The scene of one printed page: the AR camera looking at the page's centre from height
    /// (in page heights), leaning back by tilt degrees, and the page's image target, whose name
    /// picks the page's script.
    /// </summary>
    public class PageHost
    {
        public const int FrameW = 640, FrameH = 480;
        /// <summary>The parts of prefab_terem_1 that Trackable_Teremok_1.ApplyTextures names.</summary>
        public static readonly string[] Parts = { "Box018", "Box021", "Box021 1", "Box023", "Box024", "Box025", "Cylinder036",
            "Object059", "Object061", "Object062", "Plane002", "Plane048", "Sphere001", "Cylinder001", "Line001", "Object068", "Object064" };

        public GameObject ARCamera, Target;
        public ImageTargetBehaviour Tracker;
        public ITrackableScript Script;
        int _frames;

        public PageHost(Page page, float height = 0.6f, float tilt = 0f, string target = "Teremok_1")
        {
            AddAssets();
            ARCamera = new GameObject("ARCamera");
            ARCamera.AddComponent<Camera>();
            double t = tilt * Math.PI / 180;
            ARCamera.transform.position = new Vector3(0f, (float)(height * Math.Cos(t)), (float)(-height * Math.Sin(t)));
            ARCamera.transform.eulerAngles = new Vector3(90f - tilt, 0f, 0f);
            ARCamera.AddComponent<VuforiaBehaviour>();

            Target = new GameObject(target);
            Tracker = Target.AddComponent<ImageTargetBehaviour>();
            Tracker.TrackableName = target;
            Tracker.SetSize(new Vector2(210f, 297f));
            Target.AddComponent<MeshRenderer>();
            Target.AddComponent<MeshFilter>();
            Target.AddComponent<TurnOffBehaviour>();
            Script = Target.AddComponent<ITrackableScript>();

            CameraDevice.Instance.SetFrame(FrameW, FrameH, Render(page));
        }

        /// <summary>Blank placeholders for the missing art, put where the app asks for them.</summary>
        public static void AddAssets()
        {
            var terem = new GameObject("prefab_terem_1");
            foreach (string part in Parts) Blank(part).transform.parent = terem.transform;
            var audio = new GameObject("AudioObj");
            audio.AddComponent<AudioSource>();
            audio.transform.parent = terem.transform;
            Resources.Add("Teremok/Prefabs/prefab_terem_1", terem);
            Resources.Add("local/Prefabs/OverlayPlane", Blank("OverlayPlane"));
            foreach (string n in new[] { "overlay_toofar", "overlay_incomplete", "overlay_wrongangle" })
                Resources.Add("local/Textures/" + n, new Texture2D(256, 256) { name = n });
            for (int i = 1; i <= 7; i++)
                Resources.Add("Teremok/Sounds/terem" + i, AudioClip.Create("terem" + i, 8820, 1, 44100, false));
        }

        static GameObject Blank(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
            return go;
        }

        /// <summary>
        /// What the camera sees: frame pixel (x, y) is screen point (x, FrameH - y); its ray meets
        /// the page's plane, and the page's pixel there is read, white off the page.
        /// </summary>
        byte[] Render(Page page)
        {
            var cam = ARCamera.GetComponent<Camera>();
            Vector2 size = Tracker.GetSize();
            float longer = Math.Max(size.x, size.y), sx = size.x / longer, sy = size.y / longer;
            var rgb = new byte[FrameW * FrameH * 3];
            for (int y = 0; y < FrameH; y++)
                for (int x = 0; x < FrameW; x++)
                {
                    Ray ray = cam.ScreenPointToRay(new Vector3(x, FrameH - y, 0f));
                    Vector3 o = Target.transform.InverseTransformPoint(ray.origin);
                    Vector3 d = Target.transform.InverseTransformPoint(ray.origin + ray.direction) - o;
                    int i = (y * FrameW + x) * 3;
                    rgb[i] = rgb[i + 1] = rgb[i + 2] = 255;
                    if (d.y * o.y >= 0) continue;
                    Vector3 p = o + d * (-o.y / d.y);
                    // Target coordinates run 0..1 from the page's top left, y downward.
                    float u = p.x / sx + 0.5f, v = 0.5f - p.z / sy;
                    if (u < 0 || u >= 1 || v < 0 || v >= 1) continue;
                    Array.Copy(page.Rgb, (((int)(v * page.Height)) * page.Width + (int)(u * page.Width)) * 3, rgb, i, 3);
                }
            return rgb;
        }

        /// <summary>
        /// One frame: Start on the first, the tracker's status, then Update, LateUpdate and OnGUI.
        /// </summary>
        public void Frame(TrackableBehaviour.Status status)
        {
            if (_frames++ == 0)
            {
                ARCamera.SendMessage("Start");
                Target.SendMessage("Start");
            }
            Tracker.OnTrackerUpdate(status);
            Send("Update");
            Send("LateUpdate");
            Send("OnGUI");
        }

        static void Send(string method)
        {
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t) t.gameObject.SendMessage(method);
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(ARCamera);
            UnityEngine.Object.Destroy(Target);
        }
    }
}
