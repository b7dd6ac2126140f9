/*
 * Pushes the attached Rigidbody into the hit surface, against the hit normal, with a force equal
 * to the firing gun's Power stat.
 */
using UnityEngine;

namespace Shooting
{
    [RequireComponent(typeof(Rigidbody), typeof(Collider))]
    class HitToRigidbody : HitAbsorb
    {
        public Rigidbody mRigidbody { get; private set; }
        void Awake()
        {
            mRigidbody = GetComponent<Rigidbody>();
        }
        /// <summary>
        /// Depends on Awake having cached mRigidbody.
        /// </summary>
        public override void AbsorbAHit(RaycastHit hit, Gun shotFrom)
        {
            mRigidbody.AddForce(-hit.normal * shotFrom.GetStatValue(GunStatisticsType.Power));
        }
    }
}
