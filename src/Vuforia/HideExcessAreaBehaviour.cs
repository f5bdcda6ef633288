using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the HideExcessAreaAbstractBehaviour.
    /// </summary>
    public class HideExcessAreaBehaviour : HideExcessAreaAbstractBehaviour
    {
    }
}
