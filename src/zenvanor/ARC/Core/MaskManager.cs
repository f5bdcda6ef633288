/*
 * Loads images by name from the tracking script's textures into a name-keyed store and hands them
 * back, with a typed lookup that insists on Alpha8 masks.
 */
using UnityEngine;
using zenvanor.ARC.Core;

namespace zenvanor.ARC.Core
{
    public class MaskManager : ADictionary<ARawImage>, IMaskLoader, IMaskProvider
    {

        #region static_maskmanager

        private ATrackableScript ats;
        public MaskManager(ATrackableScript arg)
        {
            ats = arg;
        }
        public void Acquire(string name)
        {
            // The texture is fetched by name and wrapped by ARawImage.Create, which throws for
            // formats other than Alpha8, RGB888 and RGBA8888.
            ATexture2D tex2D = ats.AcquireTexture2d(name, false);
            ARawImage img = ARawImage.Create(tex2D);
            Add(name, img);
        }

        public override ARawImage Find(string name)
        {
            // Unknown names give null.
            if (!Stores(name))
                return null;
            return base.Find(name);
        }

        public RawImage_Aplha8 Find_A8(string name)
        {
            // Throws for a name that was never acquired and for an image of another format.
            ARawImage ret = Find(name);
            if (ret == null)
                throw new System.Exception("Texture " + name + " was never acquired.");
            if (ret.GetFormat() != pixelFormat.Alpha8)
                throw new System.Exception("Texture " + name + " ain't no alpha8, pal.");
            return (RawImage_Aplha8)ret;
        }
        #endregion

    }

}
