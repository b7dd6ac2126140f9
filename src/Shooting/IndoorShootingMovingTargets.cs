/*
 * Data holder for a group of indoor moving targets. It has an inspector-set target list, exposed
 * through Targets, and a public distance value, but no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Shooting
{
    public class IndoorShootingMovingTargets : MonoBehaviour
    {
        [SerializeField] private List<IndoorShootingTarget> targets;

        public List<IndoorShootingTarget> Targets
        {
            get
            {
                // Returns the same list instance, so callers can change its contents.
                return targets;
            }
        }

        public int distance;
    }
}
