/*
 * Turns a two-transform camera rig with the mouse while the rebindable orbit input is held.
 * Horizontal movement yaws RotY in world space, and vertical movement pitches RotX locally.
 */
using UnityEngine;

namespace Helpers
{
    class OrbitCamera : MonoBehaviour
    {
        public float Speed = 100;
        float y;
        float x;

        public Transform RotY;
        public Transform RotX;

        void Update() {
            if (InputAxis.GET(RedefinableID.OrbitCamera)) {
                y += Input.GetAxis("Mouse X") * Speed * Time.deltaTime;
                x -= Input.GetAxis("Mouse Y") * Speed * Time.deltaTime;
            }
            // The % operator keeps yaw between -360 and 360, and pitch is clamped to ±180 degrees.
            y %= 360;
            x = Mathf.Clamp(x, -180, 180);

            RotY.rotation = Quaternion.Euler(0, y, 0);
            RotX.localRotation = Quaternion.Euler(x, 0, 0);
        }
    }
}
