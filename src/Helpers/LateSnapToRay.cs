/*
 * Each LateUpdate casts a sphere along this object's forward and, on a hit, moves the object to
 * the hit point plus deltaPosition.
 */
using UnityEngine;

namespace Helpers
{
    class LateSnapToRay : MonoBehaviour
    {
        [SerializeField]
        private int LayerToDetectCollision = -1;
        [SerializeField]
        private float RayRadius = 0.01f;
        [SerializeField]
        private float MaxRayDistance = 0.5f;
        [SerializeField]
        private Vector3 deltaPosition = new Vector3(0f, 1f, 0f);

        private void LateUpdate()
        {
            RaycastHit raycastHit;
            // Starting one unit behind and adding 1 to the distance keeps the reach MaxRayDistance
            // ahead of the current position. LayerToDetectCollision is used as the mask itself, so
            // the default -1 hits all layers.
            if (Physics.SphereCast(transform.position - transform.forward, RayRadius, transform.forward, out raycastHit, MaxRayDistance + 1f, LayerToDetectCollision))
            {
                transform.position = raycastHit.point + deltaPosition;
            }
        }
    }
}
