namespace Vuforia
{
    /// <summary>
    /// This is the Monobehaviour version of the MarkerAbstractBehaviour
    /// </summary>
    public class MarkerBehaviour : MarkerAbstractBehaviour
    {
    }
}
