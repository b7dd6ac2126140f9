/*
 * Rotates this object every frame by interpolating from MinRot to MaxRot by the Boss factor,
 * clamped to 0..1. With the defaults, a factor of 0.25 gives 90° about z.
 */
using UnityEngine;

namespace Workspaces
{
    class Valve : MonoBehaviour
    {
        public Controllable Boss;
        public Vector3 MinRot = Vector3.zero;
        public Vector3 MaxRot = new(0, 0, 360);

        private void Update()
        {
            transform.localRotation = Quaternion.Euler(Vector3.Lerp(MinRot, MaxRot, Boss.Factor));
        }

        public void SetMinRot(Vector3 newRot){ MinRot = newRot; }

        public void SetMaxRot(Vector3 newRot){ MaxRot = newRot; }

    }
}
