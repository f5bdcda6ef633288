using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the VideoTextureRendererAbstractBehaviour.
    /// </summary>
    public class VideoTextureRenderer : VideoTextureRendererAbstractBehaviour
    {
    }
}
