/*
 * Moves a UI image like a software cursor. Mouse axis deltas are capped per frame, scaled by
 * MouseSensitivity and clamped to the screen. When the player locks the cursor to the center, the
 * image snaps to the middle of the screen instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface {
    [Obsolete("Using basic Cursor now")]
    [RequireComponent(typeof(Image))]
    public class InteractionCursor : MonoBehaviour {
        public float MouseSensitivity;
        public float MaxSpeed = 100;

        Vector3 lastMousePos;

        private void Awake() {
        }

        private void Update() {
            float mouseX = Input.GetAxis("Mouse X");
            float mouseY = Input.GetAxis("Mouse Y");

            if (Player.INSTANCE.LockCursorToCenter) {
                // Integer division rounds down, so a 1921-pixel-wide screen gives x = 960.
                transform.position = new Vector2(Screen.width / 2, Screen.height / 2);
                return;
            }

            // The delta length is capped at Time.deltaTime * MaxSpeed before sensitivity is
            // applied. At 60 frames per second and MaxSpeed 100, that is about 1.67.
            Vector3 delta = Vector3.ClampMagnitude(new Vector3(mouseX, mouseY, 0), Time.deltaTime * MaxSpeed);
            lastMousePos = Input.mousePosition;

            transform.position += delta * MouseSensitivity;
            transform.position = new Vector2(Mathf.Clamp(transform.position.x, 0, Screen.width),
                Mathf.Clamp(transform.position.y, 0, Screen.height));
        }
    }
}
