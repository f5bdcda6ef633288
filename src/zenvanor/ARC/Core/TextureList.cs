/*
 * Holds Unity textures by name with reference counts, plus raw images waiting to become textures;
 * names must be unique across both sets. ConvertImages2Tex turns every waiting image into a
 * texture in the main store and empties the waiting set. Remove releases a texture and destroys it
 * once nothing references it.
 */
using System;
using System.Collections.Generic;

namespace zenvanor.ARC.Core
{

    public class TextureList : ADictionary<ATexture2D>
    {
        private Dictionary<string, ARawImage> images;
        protected AEngine _engine;

        public TextureList(AEngine engine)
        {
            images = new Dictionary<string, ARawImage>();
            _engine = engine;
        }

        /// <summary>
        /// Stays as a raw image until ConvertImages2Tex runs.
        /// </summary>
        public void Add(string name, ARawImage arg)
        {
            if (Stores(name) || images.ContainsKey(name))
            {
                throw new System.Exception("Duplicate name in TextureList!");
            }
            images.Add(name, arg);
        }

        public override void Add(string name, ATexture2D tex)
        {
            if (Stores(name) || images.ContainsKey(name))
            {
                throw new System.Exception("Duplicate name in TextureList!");
            }
            base.Add(name, tex);
            tex.addRef();
        }

        public void ConvertImages2Tex()
        {
            foreach (string key in images.Keys)
            {
                ATexture2D new_tex = images[key].toTexture2D(_engine);
                // base.Add skips the duplicate check, which would throw here because the name is
                // still in images.
                base.Add(key, new_tex);
                new_tex.addRef();
            }

            images.Clear();
        }
        public int ARawImageCount()
        {
            return images.Count;
        }

        /// <summary>
        /// Drops the reference taken on adding; the texture is destroyed only when no other holder
        /// still references it.
        /// </summary>
        public override void Remove(string name)
        {
            ATexture2D tex = Find(name);
            base.Remove(name);
            tex.remRef();
            if (!tex.isReferenced())
                tex.Destroy();
        }
    }

}
