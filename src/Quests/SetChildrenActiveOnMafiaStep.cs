/*
 * Activates all direct children of this object when Mafia reports that the current step is the
 * configured Step. The check runs in Awake and again whenever TryUnlock is called. Enabled
 * instances are kept in a static list so other code can reach them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
    public class SetChildrenActiveOnMafiaStep : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private Step UnlockChildrenOnStep;

        /// <summary>
        /// Holds only enabled instances: OnEnable adds one without duplicates and OnDisable removes
        /// it.
        /// </summary>
        public static List<SetChildrenActiveOnMafiaStep> ACTIVE_ITEMS = new List<SetChildrenActiveOnMafiaStep>();

        private void Awake()
        {
            TryUnlock();
        }

        public void TryUnlock()
        {
            if (Mafia.GET_CURRENT_STEP(out var s) && s == UnlockChildrenOnStep)
            {
                // Iterating a Transform gives its direct children only. Children are only ever
                // switched on here, never off.
                foreach (Transform t in transform)
                {
                    t.gameObject.SetActive(true);
                }
            }
        }

        void OnEnable()
        {
            if (!ACTIVE_ITEMS.Contains(this))
                ACTIVE_ITEMS.Add(this);
        }

        void OnDisable()
        {
            if (ACTIVE_ITEMS.Contains(this))
                ACTIVE_ITEMS.Remove(this);
        }
    }
}
