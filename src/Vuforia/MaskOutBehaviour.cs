using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// This class implements all the masking functionality define in MaskOutAbstractBehaviour class
    /// </summary>
    public class MaskOutBehaviour : MaskOutAbstractBehaviour
    {
        #region UNITY_MONOBEHAVIOUR_METHODS

        void Start()
        {
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                // Get the renderer and count the number of materials.
                // The MaskOut shader must be applied to all materials.
                Renderer renderer = GetComponent<Renderer>();
                // Reading materials creates per-renderer material copies; only its length is used
                // here.
                int count = renderer.materials.Length;

                // Set the material(s) accordingly:
                // (materials instead of sharedMaterials is used so that the correct shader is
                // applied at runtime).
                if (count == 1)
                {
                    // If only one material is set on the Renderer, set it to maskMaterial:
                    renderer.sharedMaterial = maskMaterial;
                }
                else
                {
                    // More than one material is set on the Renderer:
                    // Set all of them to maskMaterial.
                    // This is needed if there are e.g. two submeshes in the mask.
                    Material[] maskMaterials = new Material[count];

                    // Every slot gets the same maskMaterial, so each submesh is masked. The array
                    // length must match the material count.
                    for (int i = 0; i < count; ++i)
                    {
                        maskMaterials[i] = maskMaterial;
                    }

                    // sharedMaterials returns a copy, so the whole array is assigned back instead
                    // of editing its elements.
                    renderer.sharedMaterials = maskMaterials;
                }
            }
        }

        #endregion // UNITY_MONOBEHAVIOUR_METHODS
    }
}
