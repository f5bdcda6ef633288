using zenvanor.ARC.Core;
using System.Collections.Generic;

/// <summary>
/// This class is used to output set logic from the AR core code. It is executed on Unity thread
/// </summary>
public class Trackable_Teremok_1 : ATrackableScript
{
    public Trackable_Teremok_1() : base() { }
    
	/// <summary>
	/// Function overrides base implementation. This code is executed in some thread (different from main Unity thread!).
	/// Get texturePool_name to set group of textures storage. If such group exists, already loaded textures will be added the pool.
	/// RegionOfScan - define zone where overlay shall be searched must be (0.0f to 1.0f scale)
	/// Set Unity prefab name
	/// </summary>
    public override void OnInit(TrackableParams tp)
    {
        // Trackables using the same pool name share one texture group, and textures already loaded
        // go into it.
        tp.texturePool_name = "teremok_tex_pool";
                
        tp.bundle_name = "Teremok";
        // Corners as page fractions: the region spans about 90% of the width (0.053 to 0.956) and
        // about 51% of the height (0.183 to 0.688).
        tp.RegionOfScan = RectF.New_RectBy2Points(0.053268764f, 0.18251929f, 0.9564165f, 0.68808913f);        
        tp.prefab_name = "prefab_terem_1";        
    }

	/// <summary>
	/// Function overrides base implementation. This code is executed on Unity thread.
	/// Implementation shall set material's textures. Function has an abstract param type, which will convert to
	/// global platform-depended texture type
	/// </summary>
    public override void ApplyTextures(ATexture2D mainTex, TextureList textures)
    {
        // NOTE: TextureList is not used here, textures are ignored
        
        SetTexture("Box018", mainTex, 0); 
        // All these objects of prefab_terem_1 receive the same page image as their texture.
        SetTexture("Box021", mainTex, 0);
        SetTexture("Box021 1", mainTex, 0);
        SetTexture("Box023", mainTex, 0);
        SetTexture("Box024", mainTex, 0);
        SetTexture("Box025", mainTex, 0);
        SetTexture("Cylinder036", mainTex, 0);
        SetTexture("Object059", mainTex, 0);
        SetTexture("Object061", mainTex, 0);
        SetTexture("Object062", mainTex, 0);
        SetTexture("Plane002", mainTex, 0);
        SetTexture("Plane048", mainTex, 0);
        SetTexture("Sphere001", mainTex, 0);
        SetTexture("Cylinder001", mainTex, 0);        
        SetTexture("Line001", mainTex, 0);
        SetTexture("Object068", mainTex, 0);
        SetTexture("Object064", mainTex, 0);
    }

    /// <summary>
    /// Function overrides base implementation. This callback is executed in case if audio is not working more so maybe do new playlist.
    /// This code is executed on Unity thread.
    /// </summary>
    public override void OnlbAudioEmpty(string PrevTrack)
    {
        // Tracks play in order terem1 to terem7. The queue is refilled each time it runs empty, so
        // the seven tracks loop and PrevTrack is not used.
        lbAudio.Queue("terem1");
        lbAudio.Queue("terem2");
        lbAudio.Queue("terem3");
        lbAudio.Queue("terem4");
        lbAudio.Queue("terem5");
        lbAudio.Queue("terem6");
        lbAudio.Queue("terem7");
    }

    /// <summary>
    /// Unity function to set image
    /// </summary>
    public override void OnShown()
    {
    }
}
