/*
 * Moves chuck jaws with the controllable value. Position eases toward target at Speed per second,
 * and each jaw is placed by linear interpolation from its Open locator to its Closed locator, so 0
 * is fully open and 1 fully closed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    public class Chuck : Controllable
    {
        [System.Serializable]
        public class ChuckJaw
        {
            public Transform Jaw;
            public Transform Open;
            public Transform Closed;

            /// <summary>
            /// Vector3.Lerp clamps f to [0, 1], so values outside that range leave the jaw at an
            /// end locator.
            /// </summary>
            public void Update(float f)
            {
                Jaw.position = Vector3.Lerp(Open.position, Closed.position, f);
            }
        }

        public List<ChuckJaw> Jaws;

        protected override void Update()
        {
            // This replaces the base Update, so target is not clamped here and min/max are not
            // refreshed from MinFactor/MaxFactor after Awake.
            position = Mathf.MoveTowards(position, target, Speed * Time.deltaTime);

            foreach (var jaw in Jaws)
            {
                jaw.Update(position);
            }
        }
    }
}
