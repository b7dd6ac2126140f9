/*
 * A quest whose progress opens tutorial objects step by step. It enables its listed objects on
 * matching assembly phases, on entering matching workspaces and once a spawned case is dealt with.
 * It requests workspace info windows while it is the current quest. It keeps a sub level on the
 * Player that only rises. Restore rebuilds the quest from that sub level and from any saved gun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Shooting;
using UnityEngine;
using UnityEngine.Events;
using Workspaces;

namespace Quests
{
    [Obsolete("Introduces more problems than solves")]
    public class ProgressionQuest : Quest
    {
        public int Level;
        public Skill mSkill;
        public UnityEvent QuestAvailableEvent;
        public List<EnabledObj> EnableOnCaseSpawned;
        public List<PhaseToGameObject> EnableForPhases;
        public List<WorkspaceToGameObject> EnableForWorkspaces;
        public List<WorkspaceToGameObject> RequestInfoWindow;

        public UnityEvent RestoredFromSaveEvent;

        /// <summary>
        /// Set true by UIFeatureUpdatesEvent and by WaitUntilNoUI, and cleared in every LateUpdate.
        /// </summary>
        bool uiFeatureUpdating = true;



        [Serializable]
        public class PhaseToGameObject : EnabledObj
        {
            public Phase mPhase;
        }

        [Serializable]
        public class WorkspaceToGameObject : EnabledObj
        {
            public Workspace mWorkspace;
        }

        [Serializable]
        public class EnabledObj
        {
            public GameObject mObj;
            public bool OneUse;

            bool usedUp;

            /// <summary>
            /// Returns false only for a OneUse entry that was already enabled. usedUp is private
            /// and not serialized, so it holds only for the loaded instance.
            /// </summary>
            public bool Enable()
            {
                if (OneUse)
                {
                    if (usedUp) return false;
                    else usedUp = true;
                }

                mObj.SetActive(true);
                return true;
            }
        }



        void Awake()
        {
            ManageEvents.AssemblyPhaseEvent.AddListener(OnAssemblyPhase);
            ManageEvents.UIFeatureUpdatesEvent.AddListener(()=> { uiFeatureUpdating = true; });
            ManageEvents.QuestChangedEvent.AddListener(OnQuestChanged);
            // This listener only logs a message.
            RestoredFromSaveEvent.AddListener(() =>
            {
                Debug.Log($"Progression Quest: {this.name} was restored from save with partial completion: {Player.INSTANCE.ProgressionSubLevel}. Specific tutorial should explicitly implement it and subscribe to this event!");
            });
        }

        void OnDestroy()
        {
            ManageEvents.AssemblyPhaseEvent.RemoveListener(OnAssemblyPhase);
        }

        Workspace lastFrameWorkspace;
        void Start()
        {
        }

        void Update()
        {
            // Acts only when the workspace changes, so a repeatable entry is enabled again on each
            // entry into its workspace, not on every frame.
            if (lastFrameWorkspace != Player.CURRENT_WORKSPACE)
            {
                lastFrameWorkspace = Player.CURRENT_WORKSPACE;
                if (lastFrameWorkspace)
                {
                    foreach (WorkspaceToGameObject o in EnableForWorkspaces)
                    {
                        if (o.mWorkspace == lastFrameWorkspace)
                        {
                            o.Enable();
                        }
                    }
                }
            }
        }

        void LateUpdate()
        {
            uiFeatureUpdating = false;
        }

        IEnumerator GunSpawnedCaseAction()
        {
            while (Player.CURRENT_WORKSPACE) yield return null;

            foreach (EnabledObj o in EnableOnCaseSpawned)
            {
                o.Enable();
            }
        }

        /// <summary>
        /// Finishes on the first resume where no UIFeatureUpdatesEvent has fired since the last
        /// LateUpdate cleared the flag.
        /// </summary>
        IEnumerator WaitUntilNoUI(Action onFinishedAction)
        {
            uiFeatureUpdating = true;
            while (uiFeatureUpdating) yield return null;

            onFinishedAction();
        }

        public void SubLevelReached(int i)
        {
            Debug.Log($"{this.Title}: player reached progression sub level: {i}");
            // The level only rises: at 2, SubLevelReached(1) only logs and leaves it at 2.
            if (Player.INSTANCE.ProgressionSubLevel < i)
            {
                Player.INSTANCE.ProgressionSubLevel = i;
            }
        }

        public void Restore()
        {
            ItemGunCase c;
            // Any sub level above 0 resets part quality, sets the sub configuration to the desired
            // one and drops workshop testing before the case is spawned.
            if (Player.INSTANCE.ProgressionSubLevel > 0)
            {
                PartsInitialQuality = new PartsQuality();
                SubConfigIndex = DesiredSubConfigIndex;
                c = CaseShipping.INSTANCE.SpawnGunCase(this,-1);
                RequireWorkshopTesting = false;
            }
            else
            {
                c = CaseShipping.INSTANCE.SpawnGunCase(this,-1);
            }


            RESTORE_QUEST(this, c);

            // A sub level above 1 also replays the state after the shooting range.
            if (Player.INSTANCE.ProgressionSubLevel > 1)
            {
                RestoreAfterShootingRange();
            }

            if (Player.INSTANCE.TempProgressionGunSave != null)
            {
                if (Player.INSTANCE.TempProgressionGunSave.gunParts.Count > 0) //load anything that's not default/null configuration
                {
                    Debug.Log($"{this} loading gun state from save!");
                    mGun.RestoreDataFromSave(this, Player.INSTANCE.TempProgressionGunSave);
                }
                // Cleared after use, so the saved gun is applied only once.
                Player.INSTANCE.TempProgressionGunSave = null;
            }

            ManageEvents.QuestRestored.Invoke(CURRENT_QUEST);
        }

        public void RestoreAfterShootingRange()
        {
            Debug.Log($"Restoring {this} to after shooting");
            PointsFromShooting = RequirePoints; //do it so the gun will pass the test

            // The quest is taken as active before its case is placed at the shipping table's
            // locator, hidden, and its gun stored in the car.
            TAKE_QUEST(this, mCase, isActive: true);

            mCase.Restore(Workspaces.ShippingTable.INSTANCE.LocatorCase, true);

            mCase.gameObject.SetActive(false);

            PickupStorage.INSTANCE.StoreGunInCar(mCase.mGun,false);
        }

        public void SaveGun()
        {
            Player.INSTANCE.TempProgressionGunSave = new Save.SaveGun(this.mGun);
        }

        void OnAssemblyPhase(Phase p)
        {
            // Only the current quest reacts to phase changes.
            if (CURRENT_QUEST == this)
            {
                foreach (PhaseToGameObject o in EnableForPhases)
                {
                    if (o.mPhase == p)
                    {
                        o.Enable();
                    }
                }
            }
        }

        void OnQuestChanged(Quest q)
        {
            if (q == this)
            {
                foreach(WorkspaceToGameObject o in RequestInfoWindow) {
                    if (o.mWorkspace)
                    {
                        o.mWorkspace.RequestWorkspaceInfoWindow(o.mObj, q, o.OneUse);
                    }
                }
            }
            else
            {
                // When another quest becomes current, each listed workspace gets a request with
                // null object and quest.
                foreach (WorkspaceToGameObject o in RequestInfoWindow)
                {
                    if (o.mWorkspace)
                    {
                        o.mWorkspace.RequestWorkspaceInfoWindow(null, null, true);
                    }
                }
            }
        }
    }
}
