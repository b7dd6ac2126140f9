/*
 * Shows one pooled display per gun and highlights one of them on request. A Dictionary maps each
 * gun to its display so that selection can find it. Every ShowAvailableGunsDisplays call rebuilds
 * the set from scratch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class ShowAvailableGuns : MonoBehaviour
    {
        [SerializeField] GameObject display;
        Dictionary<Gun, AvailableGunDisplay> displays = new Dictionary<Gun, AvailableGunDisplay>();

        ComponentPool<AvailableGunDisplay> displaysPool;


        public void ShowAvailableGunsDisplays(List<Gun> guns)
        {
            // The pool is created lazily on the first call from the `display` template.
            if (displaysPool == null)
            {
                displaysPool = new ComponentPool<AvailableGunDisplay>(display);
            }
            // Deactivates all previously pooled displays and forgets the old mapping before new
            // displays are taken from the pool.
            displaysPool.SetPooledActive(false);
            displays.Clear();
            for (int i = 0; i < guns.Count; i++)
            {
                AvailableGunDisplay iDisplay = displaysPool.GetObj(transform);
                iDisplay.SetDisplay(guns[i], i);
                // Dictionary.Add throws on a duplicate key, so the list must not contain the same
                // gun twice.
                displays.Add(guns[i], iDisplay);
            }
        }

        /// <summary>
        /// Calls SetActive(true) only on the display keyed by this gun and false on all others. A
        /// gun not in the last list leaves every display off.
        /// </summary>
        public void SelectGunDisplay(Gun gun)
        {
            foreach (var item in displays)
            {
                item.Value.SetActive(item.Key == gun);
            }
        }
    }
}
