using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Behaviour Class for MultiTargets (takes care of image targets defined 
    /// after launch)
    /// </summary>
    public class MultiTargetBehaviour : MultiTargetAbstractBehaviour
    {
    }
}
