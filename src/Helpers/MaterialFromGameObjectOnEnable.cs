/*
 * Each time it is enabled, copies the material of gameObjectWithSwapMaterial's Renderer onto this
 * object's Renderer.
 */
using UnityEngine;

namespace Helpers
{
    public class MaterialFromGameObjectOnEnable : MonoBehaviour
    {
        public GameObject gameObjectWithSwapMaterial;

        private Renderer mRenderer;

        private void Awake()
        {
            mRenderer = GetComponent<Renderer>();
        }

        public void SetMaterial()
        {
            // Reading Renderer.material gives an instance, so this object gets its own copy rather
            // than sharing the source material.
            mRenderer.material = gameObjectWithSwapMaterial.GetComponent<Renderer>().material;
        }

        private void OnEnable()
        {
            SetMaterial();
        }
    }
}
