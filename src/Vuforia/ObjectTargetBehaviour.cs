using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the ObjectTargetAbstractBehaviour
    /// It allows you to configure the ObjectTargetBehaviour via the Inspector
    /// </summary>
    public class ObjectTargetBehaviour : ObjectTargetAbstractBehaviour
    {
    }
}
