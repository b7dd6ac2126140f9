/*
 * Switches the camera's depth-of-field blur on only for frames in which something raised
 * DoFRequestEvent, and turns the outline effect off while the blur is on. Requests only set a
 * flag. LateUpdate applies the flag and then clears it, so a requester must raise the event every
 * frame to keep the blur.
 */
using EPOOutline;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;

namespace UserInterface {
    [RequireComponent(typeof(Camera))]
    internal class CameraDoF : MonoBehaviour
    {
        [SerializeField]
        private PostProcessVolume mPPVolume;
        [SerializeField]
        private Outliner mOutliner;

        private bool isBlurRequest;

        private void Awake() {
            // The listener is added in Awake and removed in OnDestroy, so requests are heard even
            // while this component is disabled.
            ManageEvents.DoFRequestEvent.AddListener(OnBlurRequest);
            isBlurRequest = false;
        }

        private void Start() {
            SetDof(false);
        }

        private void OnBlurRequest() {
            isBlurRequest = true;
        }

        void LateUpdate () {
            // Requests raised during Update are seen here because LateUpdate runs after every
            // Update in the frame.
            SetDof(isBlurRequest);
            isBlurRequest = false;
        }

        void SetDof(bool enableDoF) {
            mPPVolume.profile.TryGetSettings(out DepthOfField depthOfField);
        
            if (depthOfField) {
                // The blur and the outliner are always set to opposite states.
                depthOfField.enabled.value = enableDoF;
            }

            if (mOutliner) {
                mOutliner.enabled = !enableDoF;
            }
            else {
                Debug.LogError($"{this} no DoF in PP Profile!");
            }
        }

        private void OnDestroy() {
            ManageEvents.DoFRequestEvent.RemoveListener(OnBlurRequest);
        }
    }
}
