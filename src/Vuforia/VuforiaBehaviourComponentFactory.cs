namespace Vuforia
{
    /// <summary>
    /// The factory that ComponentFactoryStarterBehaviour hands to Vuforia.
    /// </summary>
    public class VuforiaBehaviourComponentFactory : IBehaviourComponentFactory
    {
    }
}
