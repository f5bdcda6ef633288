using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the SurfaceAbstractBehaviour.
    /// It allows you to configure the type of surface to build via the inspector
    /// </summary>
    public class SurfaceBehaviour : SurfaceAbstractBehaviour
    {
    }
}
