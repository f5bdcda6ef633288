using UnityEngine;

namespace Vuforia
{
    public class TurnOffWordBehaviour : MonoBehaviour
    {

        #region PRIVATE_METHODS

        void Awake()
        {
            // Both removals happen only while Vuforia is running.
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                // This script is attached to WordBehaviour,
                // which contains a Mesh Renderer component.
                // Delete this so that the text is not visible
                MeshRenderer meshRenderer =
                    GetComponent<MeshRenderer>();

                Destroy(meshRenderer);

                // WordBehaviour also has a child GameObject called "Text",
                // which contains another Mesh Renderer.
                // Delete this so that the text is not visible
                Transform textTransform = transform.FindChild("Text");

                if (textTransform != null)
                {
                    Destroy(textTransform.gameObject);
                }
            }
        }

        #endregion // PRIVATE_METHODS
    }
}
