using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the BackgroundPlaneAbstractBehaviour.
    /// It allows you to configure the clipping mode via the Inspector.
    ///
    /// A background plane is a frustum-size quad used to display the camera feed.
    /// The following settings can be configured in the inspector to optimize for
    /// different platforms/scenarios:
    ///
    ///   CLIPPING MODE defines the size of the plane
    ///   depth is used to order the plane amongst other renderings
    ///   normal generation forces normals to be always aligned with the camera frame
    ///   </summary>
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
