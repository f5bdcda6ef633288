/*
 * Named texture stores registered in a static list, with at most maxPoolsStored kept alive. Each
 * lookup or add marks its pool as most recently used, and the least recent pools beyond the limit
 * are cleared and unregistered. Obtain returns the registered pool of a name or creates one.
 * Textures are reference counted on add and remove and destroyed once unreferenced.
 */
using System.Collections.Generic;

namespace zenvanor.ARC.Core
{
    public class TexturePool : ADictionary<ATexture2D>
    {
        #region static_shit
        /// <summary>
        /// With the default of 1, touching a second pool destroys the first.
        /// </summary>
        public static uint maxPoolsStored = 1;
        private static List<TexturePool> pools;
        private static TexturePool _lastPoolUsed;
        private static List<TexturePool> _usageHistory;
        static TexturePool()
        {
            _usageHistory = new List<TexturePool>();
            pools = new List<TexturePool>();
            maxPoolsStored = 1;
        }

        public static void ReportPoolUsage(TexturePool t)
        {
            // Repeated use of the same pool returns here, so the history is reordered only when
            // the pool in use changes.
            if (_lastPoolUsed == t)
                return;
            _lastPoolUsed = t;
            if (_usageHistory.Contains(t))
                _usageHistory.Remove(t);
            _usageHistory.Add(t);
            int amount = _usageHistory.Count - (int)maxPoolsStored;
            if (amount <= 0)
                return;

            // Destroy removes the pool from the history, so index 0 is the oldest remaining pool
            // each time; a history of A then B with limit 1 destroys A.
            for (int i = 0; i < amount; i++)
                Destroy(_usageHistory[0]);
        }

        public static TexturePool Obtain(string name)
        {
            foreach (TexturePool p in pools)
                if (p.Name == name)
                    return p;
            return new TexturePool(name);
        }
        public static void Destroy(string name)
        {
            // Iterates a copy because Destroy removes from pools.
            foreach (TexturePool p in pools.ToArray())
                if (p.Name == name)
                {
                    Destroy(p);
                }
        }
        /// <summary>
        /// Unregisters and clears the pool and forgets it as last used, so a later Obtain of its
        /// name builds a new pool.
        /// </summary>
        private static void Destroy(TexturePool tp)
        {
            pools.Remove(tp);
            tp.Clear();
            if (_lastPoolUsed == tp)
                _lastPoolUsed = null;
            if (_usageHistory.Contains(tp))
                _usageHistory.Remove(tp);
        }
        #endregion
        protected readonly string _name;
        public string Name
        {
            get { return _name; }
        }
        /// <summary>
        /// Protected so pools come from Obtain; each pool registers itself.
        /// </summary>
        protected TexturePool(string name)
        {
            _name = name;
            pools.Add(this);
        }
        // more bloody overrides, lol
        public override ATexture2D Find(string name)
        {
            ReportPoolUsage(this);
            return base.Find(name);
        }
        public override bool Stores(string name)
        {
            ReportPoolUsage(this);
            return base.Stores(name);
        }
        public override bool Stores(List<string> arg)
        {
            ReportPoolUsage(this);
            return base.Stores(arg);
        }
        public override void Add(string name, ATexture2D tex)
        {
            ReportPoolUsage(this);
            // The pool takes its own reference before storing the texture.
            tex.addRef(); 
            base.Add(name, tex);
        }
        public override void Remove(string name)
        {
            // The texture is read before removal so the pool can drop its reference and destroy it
            // once unreferenced.
            ATexture2D tex = _contents[name];
            tex.remRef();
            base.Remove(name);
            if (!tex.isReferenced())
                tex.Destroy();
        }
    }
}
