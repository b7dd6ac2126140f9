/*
 * Forwards every absorbed hit to the assigned UnityEvent, ignoring the hit data and the gun.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Shooting
{
    public class HitToEvent : HitAbsorb
    {
        public UnityEvent mEvent;
        public override void AbsorbAHit(RaycastHit hit, Gun shotFrom)
        {
            mEvent.Invoke();
        }
    }
}
