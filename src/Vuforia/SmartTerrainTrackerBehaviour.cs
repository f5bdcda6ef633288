using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the SmartTerrainTrackerAbstractBehaviour.
    /// </summary>
    public class SmartTerrainTrackerBehaviour : SmartTerrainTrackerAbstractBehaviour
    {
    }
}
