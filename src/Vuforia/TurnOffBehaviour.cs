using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class is the behaviour version of the TurnOffAbstractBehaviour.
    /// </summary>
    public class TurnOffBehaviour : TurnOffAbstractBehaviour
    {
        #region PRIVATE_METHODS

        void Awake()
        {
            // The mesh is removed only while Vuforia is running; otherwise it stays visible.
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                // Get the Mesh Renderer and delete it:
                MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
                // Destroy is deferred to the end of the frame, so the components still exist
                // during this Awake.
                Destroy(meshRenderer);

                // Get the Mesh Filter and delete it:
                MeshFilter meshFilter = GetComponent<MeshFilter>();
                Destroy(meshFilter);
            }
        }

        #endregion // PRIVATE_METHODS
    }
}
