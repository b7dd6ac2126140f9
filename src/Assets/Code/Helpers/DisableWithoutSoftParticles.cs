/*
 * Each frame, shows this object's renderer only while soft particles are on in the current quality
 * settings, so a quality change takes effect at once.
 */
using UnityEngine;

namespace Assets.Code.Helpers {
internal class DisableWithoutSoftParticles : MonoBehaviour {
    private Renderer mRenderer;

    private void Awake() {
        mRenderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    private void Update() {
        mRenderer.enabled = QualitySettings.softParticles;
    }
}
}
