using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the UserDefinedTargetBuildingAbstractBehaviour.
    /// </summary>
    public class UserDefinedTargetBuildingBehaviour : UserDefinedTargetBuildingAbstractBehaviour
    {
    }
}
