/*
 * Raises UIFeatureUpdatesEvent on every frame while this object is active, and invokes
 * OnDisableEvent once when it is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UserInterface {
    internal class ManualUI : MonoBehaviour {
        [Header("Blocks FPS and interactivity - user can only use UI while this is active")]
        public UnityEvent OnDisableEvent;

        void Update() {
            ManageEvents.UIFeatureUpdatesEvent.Invoke();
        }

        private void OnDisable() {
            // The null check covers an event that was never assigned.
            if (OnDisableEvent != null) {
                OnDisableEvent.Invoke();
            }
        }
    }
}
