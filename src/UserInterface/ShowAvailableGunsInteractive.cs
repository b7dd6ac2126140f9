/*
 * Builds one pooled button per gun, each given its list index and a shared selection callback. The
 * buttons are kept in a public list that is cleared and refilled on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace UserInterface
{
    public class ShowAvailableGunsInteractive : MonoBehaviour
    {
        [SerializeField] GameObject display;
        public List<AvailableGunButton> displays = new List<AvailableGunButton>();

        ComponentPool<AvailableGunButton> displaysPool;

        public void ShowAvailableGunsButtons(List<Gun> guns, Action<int> onGunSelect)
        {
            if (displaysPool == null)
            {
                // The pool is created lazily on the first call. The lines after it deactivate
                // earlier buttons and reset the list, so displays always match the latest gun
                // list.
                displaysPool = new ComponentPool<AvailableGunButton>(display);
            }
            displaysPool.SetPooledActive(false);
            displays.Clear();
            for (int i = 0; i < guns.Count; i++)
            {
                AvailableGunButton iDisplay = displaysPool.GetObj(transform);
                // The index i is what the callback later receives, so it matches the position in
                // `guns`.
                iDisplay.SetDisplay(guns[i], i, onGunSelect);
                displays.Add(iDisplay);
            }
        }
    }
}
