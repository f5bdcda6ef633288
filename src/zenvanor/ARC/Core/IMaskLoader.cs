/*
 * Two lookups of images by name: one loads, checks, finds and removes them, and the other returns
 * Alpha8 masks.
 */
using UnityEngine;
namespace zenvanor.ARC.Core
{
    public interface IMaskLoader
    {
        void Acquire(string name);
        bool Stores(string name);
        ARawImage Find(string name);
        void Remove(string name);
    }
    public interface IMaskProvider
    {
        RawImage_Aplha8 Find_A8(string name);
    }
}
