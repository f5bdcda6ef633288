using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the CylinderTargetBehaviour version of the CylinderTargetAbstractBehaviour.
    /// </summary>
    public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
    {
    }
}
