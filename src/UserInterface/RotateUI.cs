/*
 * Rotate cursor indicator that follows the mouse and grows while a rotate request is active. It
 * shrinks when keys are released, or when object manipulation, camera-block or suppress events
 * discard it.
 */
using UnityEngine;

using UnityEngine;

namespace UserInterface
{
    internal class RotateUI : MonoBehaviour
    {
        [SerializeField] private float showSpeed = 5f;
        [SerializeField] private float hideSpeed = 10f;

        private bool show = false;
        private bool discard = false;
        
        private void Start()
        {
            ManageEvents.ShowCursorRotate.AddListener(Show);
            ManageEvents.ManipulatingAnObjectEvent.AddListener(Discard);
            ManageEvents.BlockCameraMove.AddListener(Discard);
            ManageEvents.SuppressCameraIndicators.AddListener(Discard);

            // Starts flat, so nothing shows before the first request.
            transform.localScale = new Vector3(1f, 0f, 1f);
        }

        private void OnDestroy()
        {
            ManageEvents.ShowCursorRotate.RemoveListener(Show);
            ManageEvents.ManipulatingAnObjectEvent.RemoveListener(Discard);
            ManageEvents.BlockCameraMove.RemoveListener(Discard);
            ManageEvents.SuppressCameraIndicators.RemoveListener(Discard);
        }

        private void Show()
        {
            show = true;
        }

        private void Discard()
        {
            discard = true;
        }

        private void Update()
        {
            // Discard is checked before scaling, so a discard frame already starts shrinking
            // toward zero at hideSpeed.
            if (discard)
            {
                show = false;
            }

            Vector3 scale = show ? Vector3.one : Vector3.zero;
            float speed = show ? showSpeed : hideSpeed;

            transform.localScale = Vector3.MoveTowards(transform.localScale, scale, Time.deltaTime * speed);

            // This check runs after scaling, so show persists only while a key is held; releasing
            // all keys starts the shrink in the next frame.
            if (!Input.anyKey)
            {
                show = false;
            }

            transform.position = Input.mousePosition;
            discard = false;
        }
    }
}
