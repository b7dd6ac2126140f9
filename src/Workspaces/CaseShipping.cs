/*
 * A scene singleton that keeps the gun cases in five slots, each with a locator transform. Both
 * spawn methods instantiate a case prefab parented to a slot's locator and record it in GunCases.
 * The other members look up, clear or re-register slots, or scan the recorded cases for ones whose
 * quest is ready to start or send. Automatic slot picking only looks at slots 0–3, so slot 4 is
 * filled only when a caller names it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    public class CaseShipping : MonoBehaviour
    {
        [Tooltip("Slots 0-3 = open quests, Slot 4 = bought guns")]
        public Transform[] LocatorsForGunCases = new Transform[5];

        [Tooltip("Slots 0-3 = open quests, Slot 4 = bought guns")]
        public ItemGunCase[] GunCases = new ItemGunCase[5];

        /// <summary>
        /// Limits GetFreeCasePlace and IsPlaceFreeForAnotherQuest to slots 0–3, leaving slot 4 to
        /// IsPlaceFreeForAuction.
        /// </summary>
        private int maxGunCases = 4;

        public static CaseShipping INSTANCE;

        private void Awake()
        {
            // The first instance is kept. Any later one logs an error and disables itself.
            if (INSTANCE == null)
                INSTANCE = this;
            else
            {
                Debug.LogError($"{this} instantiated with another CaseShipping in the scene!");
                enabled = false;
                return;
            }

            foreach (Transform t in LocatorsForGunCases)
            {
                if (t == null)
                {
                    Debug.LogError($"{this} null in locators!");
                }
            }
        }

        //Spawns the case of a given gun type in a free place
        public ItemGunCase SpawnGunCase(TemplGun t)
        {
            // When slots 0–3 are all taken, this is -1 and the array access below throws
            // IndexOutOfRangeException.
            int place = GetFreeCasePlace();
            var locator = LocatorsForGunCases[place];

            ItemGunCase c = Instantiate(t.Prefab, locator.position, locator.rotation, locator).GetComponent<ItemGunCase>();


            GunCases[place] = c;
            Debug.Log($"Case {c} spawned at {place}.");
            return GunCases[place];
        }

        //Spawns the case of a given quest
        public ItemGunCase SpawnGunCase(Quest q, int place = -1)
        {
            // The default -1 picks the first free slot among 0–3, and a caller can pass 4
            // explicitly.
            if (place == -1)
            {
                place = GetFreeCasePlace();
            }

            var locator = LocatorsForGunCases[place];

            ItemGunCase c = Instantiate(DeliveryService.GET_GUN_PREFAB(
                TemplGun.GET_BY_ID(q.GunID), q.GunSpecialDamage),
                locator.position, locator.rotation, locator)
                .GetComponent<ItemGunCase>();

            // Sets the spawned gun to the quest's sub-configuration and attachments before the
            // case is recorded.
            c.mGun.SetToConfiguration(q.SubConfigIndex, false);
            c.mGun.LoadAttachments(q.AtConfig);

            GunCases[place] = c;
            Debug.Log($"Case {c} spawned at {place}.");

            return GunCases[place];
        }
        public int GetFreeCasePlace()
        {
            for (int i = 0; i < maxGunCases; ++i)
            {
                if (GunCases[i] == null)
                {
                    return i;
                }
            }
            return -1;
        }

        public Transform GunCaseLocator(ItemGunCase gunCase)
        {
            for (int i = 0; i < GunCases.Length; ++i)
            {
                if (GunCases[i] != null && GunCases[i] == gunCase)
                {
                    return LocatorsForGunCases[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Clears every slot holding this case, leaving its locator free for the next spawn.
        /// </summary>
        public void RemoveCase(ItemGunCase gunCase)
        {
            for (int i = 0; i < GunCases.Length; ++i)
            {
                if (GunCases[i] == gunCase)
                {
                    GunCases[i] = null;
                }
            }
        }

        /// <summary>
        /// Re-registers a case only if no slot already lists it, placing it in the first free slot
        /// among 0–3; with those full it throws like a spawn.
        /// </summary>
        public void RestoreGunCase(ItemGunCase gunCase)
        {
            bool isCaseInShip = false;

            for (int i = 0; i < GunCases.Length; ++i)
            {
                if (GunCases[i] != null && GunCases[i] == gunCase)
                {
                    isCaseInShip = true;
                }
            }

            if (!isCaseInShip)
            {
                GunCases[GetFreeCasePlace()] = gunCase;
            }
        }
        /// <summary>
        /// True when any of slots 0–3 is empty; slot 4 is not considered.
        /// </summary>
        public bool IsPlaceFreeForAnotherQuest
        {
            get
            {
                bool isPlaceFree = false;
                
                for (int i = 0; i < maxGunCases; i++)
                {
                    if (GunCases[i] == null)
                    {
                        isPlaceFree = true;
                    }
                }
                return isPlaceFree;
            }
        }

        public bool IsPlaceFreeForAuction
        {
            get
            {
                return GunCases[4] == null;
            }
        }

        /// <summary>
        /// The list is reused: it is cleared, then filled with active, unpaused cases whose quest
        /// is in NONE.
        /// </summary>
        public bool IsCaseReadyWithQuest(ref List<IClickable> pins)
        {
            pins.Clear();
            int active = 0;
            for (int i = 0; i < GunCases.Length; i++)
            {
                // A case qualifies only if it is active, its quest is not paused and the quest is
                // still in phase NONE.
                if (GunCases[i] != null && GunCases[i].gameObject.activeSelf && !GunCases[i].mQuest.IsPaused && GunCases[i].mQuest.CurrentPhase == Phase.NONE)
                {
                    pins.Add(GunCases[i]);
                    active++;
                }
            }
            return active > 0;
        }

        /// <summary>
        /// Same scan as above, but counts cases whose quest is in Ending, and it fills no list.
        /// </summary>
        public bool IsCaseReadyToSend()
        {
            int active = 0;
            for (int i = 0; i < GunCases.Length; i++)
            {
                if (GunCases[i] != null && GunCases[i].gameObject.activeSelf && !GunCases[i].mQuest.IsPaused && GunCases[i].mQuest.CurrentPhase == Phase.Ending)
                {
                    active++;
                }
            }
            return active > 0;
        }
    }
}
