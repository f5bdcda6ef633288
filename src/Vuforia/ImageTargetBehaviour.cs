using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Behaviour Class for ImageTargets (takes care of image targets defined after launch)
    /// </summary>
    public class ImageTargetBehaviour : ImageTargetAbstractBehaviour
    {
    }
}
