/*
 * Maps each Switchable to a set of objects. Picking hides the objects of every option, then
 * activates only the objects belonging to the chosen option. TurnOnOrOff enables or disables every
 * option's Switchable at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    public class SwitchBetweenObjects : MonoBehaviour
    {
        //it turns on one of many gameobjects based on chosen switchable

        [System.Serializable]
        public class GameobjectToUIContent
        {
            public Switchable mSwitchable;
            public List<GameObject> Objects;
        }

        public List<GameobjectToUIContent> Options;

        /// <summary>
        /// Uses the entry it is given directly, so the entry does not have to be one of Options.
        /// </summary>
        public void OnUserPick(GameobjectToUIContent pick)
        {
            HideAll();
            foreach(GameObject obj in pick.Objects)
            {
                obj.SetActive(true);
            }
        }

        /// <summary>
        /// Matches by reference against every entry and shows the objects of all matching entries.
        /// An unknown switchable leaves everything hidden. An object listed in several entries ends
        /// active if any matching entry lists it.
        /// </summary>
        public void Pick(Switchable s)
        {
            HideAll();

            foreach (GameobjectToUIContent obj in Options)
            {
                if (obj.mSwitchable == s)
                {
                    foreach (GameObject obj2 in obj.Objects)
                    {
                        obj2.SetActive(true);
                    }
                }
            }
        }

        public void TurnOnOrOff(bool isOn)
        {
            foreach (GameobjectToUIContent obj in Options)
            {
                obj.mSwitchable.enabled = isOn;
            }
        }

        private void HideAll()
        {
            foreach (GameobjectToUIContent content in Options)
            {
                foreach (GameObject obj in content.Objects)
                {
                    obj.SetActive(false);
                }
            }
        }
    }
}
