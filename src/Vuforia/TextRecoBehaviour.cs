using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the TextRecoAbstractBehaviour.
    /// It allows you to configure the TextReconstruction via the Inspector.
    /// The TextReconstructionBehaviour will set up and configure
    /// the TextTracker internally. It will do nothing if it detects
    /// that the TextTracker has already been configured from code.
    /// </summary>
    public class TextRecoBehaviour : TextRecoAbstractBehaviour
    {
    }
}
