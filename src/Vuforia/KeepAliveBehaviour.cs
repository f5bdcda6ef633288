using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class uses the currently registered IUnityPlayer to disable the
    /// Vuforia SDK if Unity steals the OpenGLContext from underneath Vuforia.
    ///
    /// This sometimes occurs on Android if the native window for the
    /// application loses focus.
    /// </summary>
    [RequireComponent(typeof(VuforiaBehaviour))]
    public class KeepAliveBehaviour : KeepAliveAbstractBehaviour
    {
    }
}
