using UnityEngine;

namespace Vuforia
{
    /// <summary>
    ///  This class is the behaviour version of CloudRecoAbstractBehaviour
    /// It allows you to configure the CloudRecoBehaviour via the Inspector
    /// </summary>
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {
    }
}
