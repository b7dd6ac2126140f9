/*
 * Orbits a workspace camera by easing a pitch pivot and a yaw pivot toward targets. Each target is
 * the current angle moved by the inherited pan input and clamped to the limits. The pan input is
 * cleared after each frame.
 */
using UnityEngine;

namespace Controllers {

    public class OrbitCamera : WorkCamera {

        public float GrabPanSpeedHor = 10;
        public float GrabPanSpeedVert = 10;
        public float SmoothFactor = 0.1f;

        //set when workspace is loaded from its vars
        public Transform RotXPivot;
        public Transform RotYPivot;
        public float StartX;
        public float StartY;
        public float MinX;
        public float MaxX;
        public float MinY;
        public float MaxY;

        public float X;
        public float Y;
        protected float xTarg;
        protected float yTarg;

        /// <summary>
        /// Starts current angles and targets equal, so no easing happens until pan input arrives.
        /// </summary>
        public override void Init() {
            X = StartX;
            xTarg = StartX;
            Y = StartY;
            yTarg = StartY;
        }

        private void LateUpdate() {
            // Target is the current angle plus pan times speed. X 10, pan.x 0.5 and speed 10 give
            // 15 before clamping.
            xTarg = Mathf.Clamp(X + (GrabPanSpeedHor * pan.x), MinX, MaxX);
            yTarg = Mathf.Clamp(Y + (GrabPanSpeedVert * pan.y), MinY, MaxY);

            // Each frame closes SmoothFactor of the remaining gap: 10 toward 15 at 0.1 gives 10.5.
            X = Mathf.Lerp(X, xTarg, SmoothFactor);
            Y = Mathf.Lerp(Y, yTarg, SmoothFactor);

            RotXPivot.transform.localRotation = Quaternion.Euler(X, 0f, 0);
            RotYPivot.transform.localRotation = Quaternion.Euler(0f, Y, 0);

            // The camera's own world rotation is reset every frame, so only the pivots set its
            // orientation.
            transform.rotation = Quaternion.Euler(0, 0, 0);

            pan = Vector2.zero; //reset so the workspace doesn't pan when it is not active
        }
    }
}
