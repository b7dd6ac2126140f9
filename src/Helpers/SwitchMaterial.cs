/*
 * Swaps this object's renderer material for one picked from a list by index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
    [RequireComponent(typeof(Renderer))]
    public class SwitchMaterial : MonoBehaviour {
        public List<Material> Materials;

        Renderer mRenderer;

        public void SetMaterial(int index) {

            // The renderer is fetched on first use, so SetMaterial doesn't depend on any earlier
            // setup.
            if (!mRenderer) {
                mRenderer = GetComponent<Renderer>();
            }

            // An index at or past the list length logs an error and leaves the material unchanged.
            if (Materials.Count <= index) {
                Debug.LogError($"Trying to set material to {index} but there's {Materials.Count} materials assigned!");
                return;
            }

            mRenderer.material = Materials[index];
        }
    }
}
