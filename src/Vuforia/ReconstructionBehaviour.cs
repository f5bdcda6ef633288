using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Behaviour Class for the Reconstruction (provides a set of properties
    /// available from the Inspector and used to configure the Reconstruction
    /// from Vuforia SDK.)
    /// </summary>
    public class ReconstructionBehaviour : ReconstructionAbstractBehaviour
    {
    }
}
