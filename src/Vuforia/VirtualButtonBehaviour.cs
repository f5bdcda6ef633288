using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom Behaviour that implements IVirtualButtonEventHandler
    /// 
    /// <para />
    /// 
    /// The user can register for callbacks via IVirtualButtonEventHandler.OnButtonPressed()
    /// </summary>
    public class VirtualButtonBehaviour : VirtualButtonAbstractBehaviour
    {
    }
}
