/*
 * Spins the object about its local axes at MaxRotSpeed degrees per second, scaled by Factor.
 * Example: a Factor of 0.5 with the default gives 7.5 degrees per second around Z.
 */
using UnityEngine;

namespace Workspaces
{
    public class ContinuousRotation : Controllable
    {
        public Vector3 MaxRotSpeed = new Vector3(0, 0, 15);

        protected override void Update()
        {
            // Clamps with MinFactor/MaxFactor directly, not with the min/max copies.
            target = Mathf.Clamp(target, MinFactor, MaxFactor);
            position = Mathf.MoveTowards(position, target, Speed * Time.deltaTime);

            transform.Rotate(MaxRotSpeed * Time.deltaTime * Factor, Space.Self);
        }
    }
}
