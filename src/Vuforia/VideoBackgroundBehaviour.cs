using UnityEngine;

namespace Vuforia
{
    /// <summary>
    ///  This class is the behaviour version of VideoBackgroundAbstractBehaviour
    ///  It allows you to configure the background rendering from the Inspector
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class VideoBackgroundBehaviour : VideoBackgroundAbstractBehaviour
    {
    }
}
