/*
 * Checks texture ownership in lists and named pools: a texture both hold stays alive until each
 * releases it, a raw image added to a list becomes a texture only after conversion, and pools
 * beyond the stored limit get cleared.
 */
using UnityEngine;
using Xunit;
using zenvanor.ARC.Core;
using zenvanor.ARC.Impl;

public class TextureTests
{
    static UnityTexture2D Tex() { return new UnityTexture2D(new Texture2D(4, 4)); }

    [Fact]
    public void ATextureIsDestroyedOnlyWhenNoListOrPoolHoldsIt()
    {
        var list = new TextureList(UnityEngineWrapper.Main);
        TexturePool pool = TexturePool.Obtain("test_pool");
        try
        {
            UnityTexture2D tex = Tex();
            list.Add("main", tex);
            pool.Add("main", tex);
            list.Remove("main");
            Assert.True(tex.isAlive());
            pool.Remove("main");
            Assert.False(tex.isAlive());

            var img = new RawImage_RGB888(4, 3);
            img.SetPixel(1, 2, new Color32(10, 20, 30, 255));
            list.Add("scan", img);
            Assert.False(list.Stores("scan"));
            list.ConvertImages2Tex();
            var scan = (UnityTexture2D)list.Find("scan");
            // The test expects pixel (1,2) of the 4-wide texture at flat index 2*4+1 = 9 of
            // GetPixels32, with blue 30 as set on the raw image.
            Assert.Equal(30, scan.getNativeTexture().GetPixels32()[2 * 4 + 1].b);
            list.Clear();
            Assert.False(scan.isAlive());
        }
        finally { TexturePool.Destroy("test_pool"); }
    }

    [Fact]
    public void AnOldPoolIsClearedWhenAnotherIsUsedPastMaxPoolsStored()
    {
        uint kept = TexturePool.maxPoolsStored;
        // With a limit of one, obtaining a second pool clears the first and destroys its textures;
        // finally restores the old limit for other tests.
        TexturePool.maxPoolsStored = 1;
        try
        {
            UnityTexture2D old = Tex();
            TexturePool.Obtain("test_old").Add("t", old);
            Assert.True(TexturePool.Obtain("test_new").Stores("t") == false);
            Assert.False(old.isAlive());
            Assert.False(TexturePool.Obtain("test_old").Stores("t"));
        }
        finally
        {
            TexturePool.maxPoolsStored = kept;
            TexturePool.Destroy("test_old");
            TexturePool.Destroy("test_new");
        }
    }
}
