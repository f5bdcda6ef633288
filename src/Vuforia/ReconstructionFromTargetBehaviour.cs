using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Behaviour class for ReconstructionFromTargets
    /// </summary>
    public class ReconstructionFromTargetBehaviour : ReconstructionFromTargetAbstractBehaviour
    {
    }
}
