/*
 * Developer helper that drives the workshop quest flow from the keyboard or the inspector. It
 * forwards the boxes setting to two UnityEvents and checks for developer hotkeys each frame. It
 * also runs coroutines that move the parts of the gun on the assembly table through disassembly or
 * assembly. Hotkeys act only after Settings.IS_DEVELOPER is set, which IAmDevRoutine does once the
 * right text is typed after LeftCtrl+F11, and only while
 * PersistingSceneSwitcher.IS_WORKSHOP_LOADED is true. Each Auto method acts only in its own
 * Quest.CURRENT_PHASE and then reports that step done to the quest.
 */
using EPOOutline;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
    public class DEV_Shortcuts : MonoBehaviour
    {
        [Header("While app is playing hold LeftCtrl then type iamdev for developer mode.")]
        public List<Template> DEV_CutConfig;
        /// <summary>
        /// Inspector toggle that Update clears and acts on once, so ticking it in play mode works
        /// like a button.
        /// </summary>
        public bool SwitchAKConfigurationNow;

        public KeyCode AutoDissambleKey = KeyCode.Alpha1,
            AutoProcureKey = KeyCode.Alpha2,
            AutoOilKey = KeyCode.Alpha3,
            AutoAssemblyKey = KeyCode.Alpha4;
        /// <summary>
        /// Passed as moveSpeed to both coroutines: the time for part.Move when disassembling, and
        /// the LeanMoveLocal duration when assembling.
        /// </summary>
        public float AutoSpeed = 0.3f;
        /// <summary>
        /// Extra frames yielded after each part starts moving, on top of the one frame yielded for
        /// every part visited.
        /// </summary>
        public int AutoWaitFrameBetweenParts = 1;

        /// <summary>
        /// Fired by OnBoxesEnableChanged and SetEnableBoxes, one or the other depending on the
        /// boxes setting.
        /// </summary>
        public UnityEngine.Events.UnityEvent OnBoxesEnabled, OnBoxesDisabled;
        /// <summary>
        /// Activated by F11 in developer mode; nothing here deactivates them again.
        /// </summary>
        public List<GameObject> EnableGameObjectsOnDev;

        private void Start()
        {
            // The handler is also called by hand right after subscribing, so the events match the
            // current setting at start; OnDestroy removes this listener.
            Settings.ENABLE_BOXES_.Subscribe(OnBoxesEnableChanged, false);
            OnBoxesEnableChanged(Settings.ENABLE_BOXES);
        }

        private void OnDestroy()
        {
            // Removes the listener so the setting no longer calls into this destroyed component.
            Settings.ENABLE_BOXES_.OnValueChanged.RemoveListener(OnBoxesEnableChanged);
        }

        void OnBoxesEnableChanged(bool b)
        {
            if (b)
                OnBoxesEnabled.Invoke();
            else
                OnBoxesDisabled.Invoke();
        }

        void Update()
        {
            if (SwitchAKConfigurationNow)
            {
                SwitchAKConfigurationNow = false;
                CutConfigOfAGunFromCurrentQuest();
            }

            // F11 is checked separately from the auto keys, so it can fire in the same frame as
            // one of them.
            if (Settings.IS_DEVELOPER && PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
            {
                if (Input.GetKeyDown(KeyCode.F11))
                {
                    foreach (var gameObject in EnableGameObjectsOnDev)
                    {
                        gameObject.SetActive(true);
                    }
                }

                // An else-if chain, so if several auto keys go down in one frame only the first
                // one in this order runs.
                if (Input.GetKeyDown(AutoDissambleKey))
                {
                    AutoDisassembleTheGun();
                }
                else if (Input.GetKeyDown(AutoProcureKey))
                {
                    AutoProcure();
                }
                else if (Input.GetKeyDown(AutoOilKey))
                {
                    AutoOil();
                }
                else if (Input.GetKeyDown(AutoAssemblyKey))
                {
                    AutoAssembleTheGun();
                }
            }

            // Runs outside the developer check, so this is how developer mode is switched on; each
            // LeftCtrl+F11 press starts another listening routine.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F11))
            {
                StartCoroutine(IAmDevRoutine());
            }
        }

        public void ResetAllPreferences()
        {
            Debug.Log("Reset all player preferences");
            // Clears every PlayerPrefs key, not only developer ones.
            PlayerPrefs.DeleteAll();
        }

        public void GivePlayerAllAttachments()
        {
            Debug.Log("Giving player all attachments");
            // Stores the port template of each prefab that has an Attachment component; prefabs
            // without one are skipped.
            foreach (var golist in DeliveryService.INSTANCE.AllAttachmentPrefabs)
            {
                var attachmentComponent = golist.GetComponent<Attachment>();
                if (attachmentComponent)
                {
                    Inventory.STORE(attachmentComponent.PortTemplate);
                }
            }
        }

        public void SetStraightToShootingRange(bool b)
        {
            Settings.DEV_STRAIGHT_TO_SHOOTING_RANGE = b;
        }

        public void CutConfigOfAGunFromCurrentQuest()
        {
            var gun = Quest.CURRENT_GUN;
            if (gun == null)
            {
                Debug.LogError("No gun to cut config!");
                return;
            }
            // Limits disassembly to the gun's parts whose templates are in DEV_CutConfig.
            gun.SetLimitDisassembly(gun.GetPartsByTemplate(DEV_CutConfig));
        }

        [System.Obsolete]
        public void SetEnableBoxes(bool b)
        {
            // Writes the setting and fires the matching event directly.
            Settings.ENABLE_BOXES = b;

            if (b)
                OnBoxesEnabled.Invoke();
            else
                OnBoxesDisabled.Invoke();
        }

        public void AutoDisassembleTheGun()
        {
            Debug.Log("Auto Disassemble");
            // Needs the disassembly phase and a gun on the assembly table; otherwise it only logs
            // a warning.
            if (Quest.CURRENT_PHASE == Phase.Disassembly && Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnGun)
            {
                StartCoroutine(MegaDisassembler(Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnGun, AutoWaitFrameBetweenParts, AutoSpeed));
                return;
            }
            Debug.LogWarning("First put a gun on assembly table!");
        }

        public void AutoOil()
        {
            Debug.Log("Auto Oil");
            if (Quest.CURRENT_PHASE == Phase.Maintenance && Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnGun)
            {
                // Oils every part not yet oiled, then reports maintenance done and shows the parts
                // list for the assembly phase. A wrong phase is ignored silently.
                foreach (var part in Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnGun.Configuration)
                {
                    if (!part.IsOiled)
                        part.SetOiled();
                }
                Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnGun.mQuest.GunMaintenanceDone();
                Workspaces.AssemblyTable.INSTANCE.ShowPartsList(Phase.Assembly, false);
            }
        }

        public void AutoAssembleTheGun()
        {
            Debug.Log("Auto Assemble");
            if (Quest.CURRENT_PHASE == Phase.Assembly && Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnGun)
            {
                StartCoroutine(MegaAssembler(Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnGun, AutoWaitFrameBetweenParts, AutoSpeed));
                return;
            }
            Debug.LogWarning("Wrong phase, can only assembly in assembly phase!");
        }

        public void AutoProcure()
        {
            var gun = Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnGun;
            if (!gun)
                return;
            // Quest.CURRENT_PHASE is read again before each of the three phase blocks, not once
            // for the whole method.
            if (Quest.CURRENT_PHASE == Phase.DumpToConfig)
            {
                for (int i = 0; i < gun.NeedToDumpParts.Count; i++)
                {
                    Workspaces.AssemblyTable.INSTANCE.RemovePartImmediate(gun.NeedToDumpParts[i]);
                }
                // The quest is told only when dumping progress is exactly 1.
                if (gun.ConfigurationDumpingProgress() == 1f)
                {
                    Quest.CURRENT_QUEST.GunDumpedToConfig();
                }
            }
            if (Quest.CURRENT_PHASE == Phase.RemoveModify)
            {
                // The keys are copied into a list first, and the loop indexes that list instead of
                // enumerating the dictionary while parts are replaced.
                var toReplace = new List<TemplGun.ReplacePartMesh>(gun.NeedToReplaceParts.Keys);
                for (int i = 0; i < toReplace.Count; i++)
                {
                    var part = gun.NeedToReplaceParts[toReplace[i]];
                    part.mInfo.SetFaultFixed(ExtraProperty.NeedsModification);
                    gun.ReplacePartTemplate(toReplace[i]);
                    part.PutOnTableImmediate();
                }
                gun.mQuest.GunReconfigured();
            }
            if (Quest.CURRENT_PHASE == Phase.Procurement)
            {
                foreach (var part in gun.Configuration)
                {
                    // A part whose template substance matches a required entry's AffectedSubstance
                    // gets that entry's RequiredSubstance; if several entries match, the last one
                    // wins.
                    foreach (var sub in Quest.CURRENT_QUEST.RequiredSubstances)
                    {
                        if (part.mTemplate.mSubstance == sub.AffectedSubstance)
                        {
                            part.mInfo.mSpecificSubstance = sub.RequiredSubstance;
                        }
                    }
                    // Removed parts are put back on the table, reset to their info and marked not
                    // oiled.
                    if (part.mStatus == StatusOfPart.Removed)
                    {
                        part.PutOnTableImmediate();
                        part.SetToInfo();
                        part.SetNotOiled();
                    }
                    // A part that is not good gets coating CleanMade, paint Treated and surface
                    // Polished, is re-applied from its info and marked not oiled.
                    if (!part.IsGood)
                    {
                        part.mInfo.mCoating = Coating.CleanMade;
                        part.mInfo.mMainPaint = MainPaint.Treated;
                        part.mInfo.mSurface = Surface.Polished;
                        part.SetToInfo(part.mInfo);
                        part.SetNotOiled();
                    }
                    // Finally every fault on the part is fixed, whatever its condition.
                    foreach (var fault in part.Faults)
                    {
                        fault.Value.FixFault();
                    }
                }
                gun.mQuest.GunPartsProcured();
                Workspaces.AssemblyTable.INSTANCE.ShowPartsList(Phase.Maintenance, false);
            }
        }

        public void AutoFinishQuests()
        {
            // Runs only when no quest is active; it then finishes the quest of every non-null gun
            // case that is closed.
            if (Quest.CURRENT_QUEST)
            {
                Debug.LogError("Can't auto finish a quest that is already in progress.");
                return;
            }
            foreach (var c in Workspaces.CaseShipping.INSTANCE.GunCases)
            {
                if (!(c == null) && !c.CaseOpen)
                {
                    Quest.FINISH_QUEST(c.mQuest);
                }
            }
        }

        IEnumerator MegaDisassembler(Gun gun, int waitFrames = 0, float moveSpeed = 0.3f)
        {
            // Makes full passes over the configuration until progress reaches 1. A part is moved
            // only if it is assembled, not the root, can be disassembled and has all its
            // remove-first parts removed, so dependent parts come off in later passes. Example:
            // with waitFrames 1 and 10 parts, a pass that moves 3 parts takes 10 + 3 + 1 = 14
            // frames.
            while (gun.DisassemblyProgress() < 1f)
            {
                foreach (var part in gun.Configuration)
                {
                    if (part.mStatus == StatusOfPart.Assembled && !part.IsRootPart && part.CanBeDisassembled && part.IsRemoveFirstAllRemoved)
                    {
                        part.Move(part.locatorDisassembled, moveSpeed, LeanTweenType.easeInOutSine, StatusOfPart.OnTable);
                        if (waitFrames > 0)
                        {
                            for (int i = 0; i < waitFrames; i++)
                            {
                                yield return null;
                            }
                        }
                        // The part's minor elements and minor removes are set up with false after
                        // its move has started.
                        foreach (var minorElement in part.mMinorElements)
                        {
                            minorElement.Setup(false);
                        }
                        foreach (var minorRemove in part.mMinorRemoves)
                        {
                            minorRemove.Setup(false);
                        }
                    }
                    yield return null;
                }
                yield return null;
            }
            // When done: tell the quest, show the parts summary with a callback that lists the
            // parts for the current phase, then open the quest tasks window.
            Quest.CURRENT_QUEST.GunDisassembled();
            ManageEvents.ShowPartsSummary.Invoke(() => Workspaces.AssemblyTable.INSTANCE.ShowPartsList(Quest.CURRENT_PHASE, false));
            ManageEvents.ShowCurrentQuestTasksWindow.Invoke(Quest.CURRENT_QUEST);
        }

        IEnumerator MegaAssembler(Gun g, int waitFrames = 0, float moveSpeed = 0.3f)
        {
            // Clears the part currently being worked on before parts start moving.
            Workspaces.AssemblyTable.INSTANCE.RemoveCurrentWorkedOnPart();
            while (g.AssemblyProgress() < 1f)
            {
                foreach (var part in g.Configuration)
                {
                    // Parts already Assembled or InTransit are skipped, so a part still tweening
                    // is not started twice. All of its insert-first parts must already be
                    // inserted.
                    if (part.mStatus != StatusOfPart.Assembled && part.mStatus != StatusOfPart.InTransit && !part.IsRootPart && part.CanBeDisassembled && part.IsInsertFirstAllInserted)
                    {
                        // The mesh is parented to the parent Part's mesh and tweened to this
                        // part's local position, then attached on completion; rotation snaps at
                        // once. The parent transform must carry a Part component.
                        part.mMesh.transform.SetParent(part.transform.parent.GetComponent<Part>().mMesh.transform);
                        part.mMesh.transform.LeanMoveLocal(part.transform.localPosition, moveSpeed).setOnComplete(() => {
                            part.AttachImmediate();
                        });
                        part.mMesh.transform.localRotation = part.transform.localRotation;

                        if (waitFrames > 0)
                        {
                            for (int i = 0; i < waitFrames; i++)
                            {
                                yield return null;
                            }
                        }
                    }
                    yield return null;
                }
                yield return null;
            }
            // After assembly completes: show the assembly parts list, post the completed-phase
            // notification and enable the finish-work button.
            Workspaces.AssemblyTable.INSTANCE.ShowPartsList(Phase.Assembly, false);
            ManageEvents.ShowQuestNotification.Invoke(null, "PhaseData/PHASE_COMPLETED_ASSEMBLY", true);
            ManageEvents.EnableFinishWorkButton.Invoke(true);
        }

        private IEnumerator IAmDevRoutine()
        {
            // Adds Input.inputString each frame and enables developer mode when the text equals
            // "iamdev" exactly. It stops once more than 5 characters have been gathered. Example:
            // typing one letter per frame matches on the sixth letter, and length 6 then ends the
            // routine. A wrong letter also ends it by the sixth character.
            string inputs = "";
            while (true)
            {
                inputs += Input.inputString;
                if (inputs == "iamdev")
                {
                    Debug.Log("Developer mode enabled.");
                    Settings.IS_DEVELOPER = true;
                }
                if (inputs.Length > 5)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }
}
