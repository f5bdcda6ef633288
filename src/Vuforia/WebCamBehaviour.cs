using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the WebCamAbstractBehaviour.
    /// It allows you to configure the WebCamBehaviour via the Inspector.
    /// </summary>
    public class WebCamBehaviour : WebCamAbstractBehaviour
    {
    }
}
