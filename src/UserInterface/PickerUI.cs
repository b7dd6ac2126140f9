/*
 * Picker cursor indicator that follows the mouse. It stretches vertically toward full height in
 * frames where a picker event arrived and collapses otherwise.
 */
using UnityEngine;

namespace UserInterface
{
    internal class PickerUI : MonoBehaviour
    {
        [SerializeField] private float showSpeed = 1f;
        [SerializeField] private float hideSpeed = 10f;

        private bool show = false;

        private void Start()
        {
            ManageEvents.ShowCursorPicker.AddListener(ShowPicker);

            transform.localScale = new Vector3(1f, 0f, 1f);
        }

        private void OnDestroy()
        {
            ManageEvents.ShowCursorPicker.RemoveListener(ShowPicker);
        }

        private void ShowPicker(Vector3 pos)
        {
            show = true;
            transform.position = pos;
        }

        private void Update()
        {
            float scale = show ? 1 : 0;
            float speed = show ? showSpeed : hideSpeed;

            // Only y animates: at showSpeed 1 the picker takes 1 s to open, and at hideSpeed 10 it
            // closes in 0.1 s.
            scale = Mathf.MoveTowards(transform.localScale.y, scale, Time.deltaTime * speed);

            transform.localScale = new Vector3(1f, scale, 1f);

            // show is reset every frame, so the event must keep arriving for the picker to stay
            // open.
            show = false;

            transform.position = Input.mousePosition;
        }
    }
}
