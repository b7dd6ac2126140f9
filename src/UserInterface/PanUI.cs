/*
 * Pan cursor indicator that follows the mouse and scales up while a pan request is active. It
 * shrinks back when keys are released, or when picker, camera-block or suppress events discard it.
 */
using UnityEngine;

using UnityEngine;

namespace UserInterface
{
    internal class PanUI : MonoBehaviour
    {
        [SerializeField] private float showSpeed = 5f;
        [SerializeField] private float hideSpeed = 10f;

        private bool show = false;
        private bool discard = false;
        
        private void Start()
        {
            ManageEvents.ShowCursorPan.AddListener(Show);
            ManageEvents.ShowCursorPicker.AddListener(ShowPicker);
            ManageEvents.BlockCameraMove.AddListener(Discard);
            ManageEvents.SuppressCameraIndicators.AddListener(Discard);

            // Starts flat (y scale 0), so it stays invisible until shown.
            transform.localScale = new Vector3(1f, 0f, 1f);
        }

        private void OnDestroy()
        {
            ManageEvents.ShowCursorPan.RemoveListener(Show);
            ManageEvents.ShowCursorPicker.RemoveListener(ShowPicker);
            ManageEvents.BlockCameraMove.RemoveListener(Discard);
            ManageEvents.SuppressCameraIndicators.RemoveListener(Discard);
        }

        private void Show()
        {
            show = true;
        }

        private void ShowPicker(Vector3 ignore)
        {
            discard = true;
        }

        private void Discard()
        {
            discard = true;
        }

        private void Update()
        {
            if (discard)
            {
                show = false;
            }

            // Scales toward one or zero at a per-second rate: showSpeed 5 grows it from 0 to 1 in
            // 0.2 s, and hideSpeed 10 shrinks it in 0.1 s.
            Vector3 scale = show ? Vector3.one : Vector3.zero;
            float speed = show ? showSpeed : hideSpeed;

            transform.localScale = Vector3.MoveTowards(transform.localScale, scale, Time.deltaTime * speed);

            // show outlives the event only while some key stays held.
            if (!Input.anyKey)
            {
                show = false;
            }

            transform.position = Input.mousePosition;
            // discard lasts just this frame, so it overrides show only in frames that had a
            // discard event.
            discard = false;
        }
    }
}
