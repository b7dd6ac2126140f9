/*
 * While activated, this attachment dims a lens flare by distance and angle from the shooting
 * direction. It also places the laser pointer where a ray along the shooting direction hits the
 * Default or temp_lock layer. When not activated, the flare is dark and the pointer hidden.
 */
using UnityEngine;

namespace Helpers
{
    class LensForLaser : ActivatableAttachment
    {
        public LensFlare mFlare;
        public GameObject LaserPointer;

        public float MaxBrighness = 0.5f;
        public float MaxDistance = 10f;
        public float MaxAngle = 60f;

        private int layerMaskDef;
        protected override void Awake()
        {
            if (mFlare == null || LaserPointer == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
            }
            base.Awake();
            layerMaskDef = LayerMask.GetMask(new string[] { "Default", "temp_lock" });
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();

            if (Activated)
            {
                Vector3 position = Controllers.ShootingDirection.INSTANCE.transform.position;
                Vector3 forward = Controllers.ShootingDirection.INSTANCE.transform.forward;

                float dist = Vector3.Distance(transform.position, position);
                // The angle is measured against the lens's back direction, so the flare is
                // brightest when the shooting direction points into the lens.
                float ang = Vector3.Angle(-transform.forward, forward);

                // Brightness falls linearly to 0 at MaxDistance and at MaxAngle, and Mathf.Lerp
                // clamps it to 0 beyond them. Example with defaults: dist 5 and angle 30 give 0.5
                // × 0.5 × 0.5 = 0.125.
                float brightness = MaxBrighness * Mathf.Lerp(1f, 0f, dist / MaxDistance);
                brightness *= Mathf.Lerp(1f, 0f, ang / MaxAngle);

                mFlare.brightness = brightness;

                LaserPointer.SetActive(true);
                RaycastHit raycastHit;
                // If the ray hits nothing within 500 units, the pointer stays active where it last
                // was.
                if (Physics.Raycast(position, forward, out raycastHit, 500f, layerMaskDef))
                {
                    LaserPointer.transform.position = raycastHit.point;
                    LaserPointer.transform.rotation = Quaternion.LookRotation(forward);
                }
            }
            else
            {
                mFlare.brightness = 0f;
                LaserPointer.SetActive(false);
            }
        }
    }
}
