/*
 * Workspace where the gun on the table is tested. Init and OnNothingPresented set the workspace
 * buttons and start testing, though Init invokes the tutorial instead when it has listeners.
 * StartTesting lifts an untested gun through PickUp, which starts the combat test once the move
 * ends. It also passes a chained completion callback to the testing window, and that callback ends
 * with FinishTest. Part callbacks route clicks and scans to the gun's PartsWithTestActions.
 * LeaveTable leaves as unfinished, FinishWork requires full progress, and OnLeaveAction hands the
 * gun on only after FinishWork.
 */
using System.Collections;
using System.Collections.Generic;
using BlendTools;
using Controllers;
using Helpers;
using I2.Loc;
using UnityEngine;

namespace Workspaces
{
    /// <summary>
    /// <para>
    /// Testing Table is a station on which player goes through
    /// the full or partial gun testing.
    /// </para>
    /// </summary>
    public class TestingTable : GunworkWorkspace, IPartBoss
    {
        /// <summary>
        /// Set by the first TestingTable whose Awake finds both locators assigned.
        /// </summary>
        public static TestingTable INSTANCE;

        /// <summary>
        /// True from StartTesting until FinishTest. PickUp moves the gun only while this is true,
        /// and PutDown waits on the animator only while it is true.
        /// </summary>
        public bool IsTesting { get; private set; }
        /// <summary>
        /// Set by FinishWork and cleared by LeaveTable. OnLeaveAction reads it to decide whether
        /// the gun moves on.
        /// </summary>
        private bool isFinished;

        protected override void Awake()
        {
            base.Awake();
            if (InteractionLocator == null || GunPlacementLocator == null)
            {
                Debug.LogError(this + " doesn't have dependencies!");
                enabled = false;
                return;
            }

            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
        }

        public override void Deinit()
        {
            Debug.Log($"TT: Deinit, Current Gun = {CurrentlyWorkedOnGun}");
            base.Deinit();
        }

        public override bool OnGunPresented(Gun gun)
        {
            // A gun with progress exactly 1 has its testing reset, so it is tested again from the
            // start. Partial progress is kept.
            if (gun.TestingProgress() == 1f)
            {
                gun.ResetTesting();
            }
            return base.OnGunPresented(gun);
        }

        public override void Init()
        {
            // The flag is true only when a gun is on the table and its progress is at least 1.
            // With no gun it is false.
            ManageEvents.SetWorkspaceButtons.Invoke(CurrentlyWorkedOnGun != null
                                                        ? CurrentlyWorkedOnGun.TestingProgress() >= 1f
                                                        : false,
                                                    LeaveTable,
                                                    FinishWork);

            // When any tutorial listener is registered, the tutorial is invoked and testing is not
            // started here. The workspace update still runs in both cases.
            if (ManageEvents.InvokeTutorial.ListenerCount > 0)
            {
                ManageEvents.InvokeTutorial.Invoke();
            }
            else
            {
                StartTesting(Quest.CURRENT_GUN);
            }

            GunManager.INSTANCE.UpdateWorkspace(this);
        }

        /// <summary>
        /// Enter is called only when a gun is on the table. The method returns false in every case.
        /// </summary>
        public override bool OnNothingPresented()
        {
            if (CurrentlyWorkedOnGun && Enter())
            {
                ManageEvents.SetWorkspaceButtons.Invoke(CurrentlyWorkedOnGun != null
                                                            ? CurrentlyWorkedOnGun.TestingProgress() >= 1f
                                                            : false,
                                                        LeaveTable,
                                                        FinishWork);
                StartTesting(Quest.CURRENT_GUN);
            }

            return false;
        }

        /// <summary>
        /// Clears isFinished so OnLeaveAction does not pass the gun on. A gun that is lifted
        /// (InInteraction) is put down first, and Leave runs as the move's completion callback.
        /// Otherwise Leave runs at once.
        /// </summary>
        private void LeaveTable()
        {
            isFinished = false;
            if (CurrentlyWorkedOnGun
                && CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.InInteraction)
            {
                StartCoroutine(
                    PutDown(
                        () =>
                        {
                            Leave();
                        }));
            }
            else
                Leave();
        }

        /// <summary>
        /// Expects a gun on the table. Progress below 1 shows an information window and returns
        /// without leaving.
        /// </summary>
        private void FinishWork()
        {
            if (CurrentlyWorkedOnGun.TestingProgress() < 1f)
            {
                ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/GUN_NOT_FULLY_TESTED"), null);
                return;
            }

            isFinished = true;
            Leave();
        }

        /// <summary>
        /// Acts only after FinishWork. Each configured part's mesh gets its outline layer
        /// overridden. An owned-gun quest with progress exactly 1 goes back to GunManager. In any
        /// other quest, the next workspace is set only in the TestOperationCompleted phase, and
        /// other phases do nothing.
        /// </summary>
        protected override void OnLeaveAction()
        {
            if (isFinished)
            {
                for (var i = 0; i < CurrentlyWorkedOnGun.Configuration.Count; i++)
                {
                    CurrentlyWorkedOnGun.Configuration[i].mMesh.OverrideOutlineLayer();
                }
                if (Quest.CURRENT_QUEST.IsOwnedGun)
                {
                    if (CurrentlyWorkedOnGun.TestingProgress() == 1f)
                    {
                        GunManager.INSTANCE.TakeOwnedGunFromTable(this.CurrentlyWorkedOnGun);
                    }
                }
                else if (Quest.CURRENT_PHASE == Phase.TestOperationCompleted)
                {
                    GunManager.INSTANCE.SetNextWorkspace(Quest.CURRENT_GUN);
                }
            }
        }

        /// <summary>
        /// With no gun on the table, it logs an error and places g through Init. An untested gun
        /// gets its test parts set up when its list is empty, and its first untested test becomes
        /// the task shown. A fully tested gun is put down instead, and the window gets a null task
        /// and callback.
        /// </summary>
        public void StartTesting(Gun g, System.Action onComplete = null)
        {
            Debug.Log($"TT: Start Testing, Current: {CurrentlyWorkedOnGun}, G: {g}");
            if (CurrentlyWorkedOnGun == null)
            {
                Debug.LogError($"{this} Start Testing without a gun!");
                Init(g);
            }
            UserInterface.QuestTaskDisplayData taskData = null;
            System.Action onCompleteAll = null;

            if (g.TestingProgress() != 1f)
            {
                if (g.PartsWithTestActions.Count == 0)
                {
                    g.SettingTestParts();
                }
                var status = CurrentlyWorkedOnGun.FirstNotTestedTest();
                if (status != null)
                {
                    taskData = new UserInterface.QuestTaskDisplayData(status.ToChecklistString(), status.Description);
                }

                // The delegates run in the order added: the quest's tested operation, the caller's
                // onComplete, FinishTest, the notification, then the finish button. Adding a null
                // onComplete leaves the chain unchanged.
                onCompleteAll = Quest.CURRENT_QUEST.GunTestedOperation;
                onCompleteAll += onComplete;
                onCompleteAll += FinishTest;
                // Runs when the completion notification finishes, and replaces the quest task with
                // the take-gun text.
                void OnNotificationCompletedLambda() => ManageEvents.OverrideQuestTask.Invoke(new UserInterface.QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_TASK_FINISH_JOB_TAKE_GUN"), null));
                onCompleteAll += () => ManageEvents.ShowQuestNotification.Invoke(OnNotificationCompletedLambda, "PhaseData/PHASE_COMPLETED_TESTING", true);
                onCompleteAll += () => ManageEvents.EnableFinishWorkButton.Invoke(true);
                // Must be set before PickUp, which does nothing while IsTesting is false.
                IsTesting = true;
                CurrentlyWorkedOnGun.mQuest.GunTestStarted();
                PickUp();
                ManageEvents.InteractionLockEvent.Invoke(null);
                Focus(g.mTemplate.GunAnimationData.PutDownZoom, 0.5f);
            }
            else
            {
                StartCoroutine(PutDown());
            }

            ManageEvents.ShowTestingWindow.Invoke(this, CurrentlyWorkedOnGun, taskData, onCompleteAll);
        }

        /// <summary>
        /// Places the gun if the table is empty. PickUp acts only while IsTesting is true, so
        /// before StartTesting this only changes focus.
        /// </summary>
        public void PrepareGunForTesting(Gun gun)
        {
            if (CurrentlyWorkedOnGun == null)
            {
                Init(gun);
            }
            PickUp();
            Focus(gun.mTemplate.GunAnimationData.PutDownZoom, 0.5f);
        }

        public override bool OnUserCancel()
        {
            return false;
        }

        /// <summary>
        /// Runs inside the completion chain. Clearing IsTesting stops later PickUp calls from
        /// lifting the gun and lets PutDown skip the animator wait.
        /// </summary>
        private void FinishTest()
        {
            Debug.Log("TT: Finish Testing");
            CombatPlayer.INSTANCE.FinishedTest();
            IsTesting = false;
            Focus(-1000f, 0.1f);
        }

        /// <summary>
        /// Moves the gun's origin child to the template's table origin when an OriginToBounds
        /// component is present. The root part then moves to InteractionLocator, and
        /// CombatPlayer.TestGun starts only when the move completes.
        /// </summary>
        protected override void PickUp()
        {
            if (IsTesting)
            {
                Focus(-1000f, 0.1f);
                var originToBounds = InteractionLocator.GetComponent<OriginToBounds>();
                if (originToBounds)
                {
                    originToBounds.Child.localPosition = this.CurrentlyWorkedOnGun.mTemplate.GunAnimationData.OnTableOrigin;
                }

                CurrentlyWorkedOnGun.mRootPart.Move(InteractionLocator, transitionTime, transitionEase, StatusOfPart.InInteraction, () => CombatPlayer.INSTANCE.TestGun(CurrentlyWorkedOnGun));
            }
        }

        /// <summary>
        /// While testing, it waits for the animator-disable coroutine before moving the gun back to
        /// GunPlacementLocator. onComplete is passed to Move, so it runs after the move ends.
        /// </summary>
        IEnumerator PutDown(System.Action onComplete = null)
        {
            if (IsTesting)
            {
                yield return StartCoroutine(CurrentlyWorkedOnGun.mAnimCtrl.DisableAnimatorOnLeave());
            }
            CurrentlyWorkedOnGun.mRootPart.Move(GunPlacementLocator, transitionTime, transitionEase, StatusOfPart.OnTable, onComplete);
        }

        /// <summary>
        /// Only the first entry whose part matches has its event invoked. Returns false when no gun
        /// is on the table or no part matches.
        /// </summary>
        public bool PartClicked(Part p, bool isActive)
        {
            if (!CurrentlyWorkedOnGun)
            {
                return false;
            }

            for (var i = 0; i < CurrentlyWorkedOnGun.PartsWithTestActions.Count; i++)
            {
                var element = CurrentlyWorkedOnGun.PartsWithTestActions[i];
                if (element.mPart == p)
                {
                    element.mEvent.Invoke();
                    ManageEvents.SetCursorActive.Invoke();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For a matching part, a blocked test shows the blocking part names joined by ", " (for
        /// example three parts give "A, B, C"), flashes the part and returns false. An unblocked
        /// test shows a Use prompt and returns true. When no part matches, grabbing is made
        /// available and the method returns false.
        /// </summary>
        public bool PartScanned(Part p)
        {
            if (!CurrentlyWorkedOnGun)
            {
                return false;
            }

            for (var i = 0; i < CurrentlyWorkedOnGun.PartsWithTestActions.Count; i++)
            {
                var element = CurrentlyWorkedOnGun.PartsWithTestActions[i];
                if (element.mPart == p)
                {
                    ManageEvents.SetCursorActive.Invoke();
                    if (element.mTesting.IsBlocked(CurrentlyWorkedOnGun.mAnimCtrl, out var blockingPartData))
                    {
                        LocalizeConfig blockedDescription = new LocalizeConfig("Workspace/L_TESTING_PART_BLOCKED");

                        System.Text.StringBuilder parts = new System.Text.StringBuilder();
                        for (int j = 0; j < blockingPartData.Count; j++)
                        {
                            parts.Append(blockingPartData[j]);
                            if (j < blockingPartData.Count - 1)
                            {
                                parts.Append(", ");
                            }
                        }

                        blockedDescription.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue { Name = "PARTS", Value = parts.ToString() });

                        ManageEvents.ShowCursorHints.Invoke(new List<UserInterface.KeyDisplayData>
                        {
                            new UserInterface.KeyDisplayData(new LocalizeConfig(p.mTemplate.LocKeyPartName)),
                            new UserInterface.KeyDisplayData(blockedDescription, true, false)
                        });

                        p.FlashBlocked();
                        return false;
                    }
                    else
                    {
                        // A test-specific name key replaces the part's own name key when it is
                        // set.
                        var parName = element.mTesting.testPartNameLocKey != "" ? element.mTesting.testPartNameLocKey : p.mTemplate.LocKeyPartName;
                        
                        ManageEvents.ShowCursorHints.Invoke(new List<UserInterface.KeyDisplayData>
                        {
                            new UserInterface.KeyDisplayData(new LocalizeConfig(parName)),
                            new UserInterface.KeyDisplayData(RedefinableID.Use,new LocalizeConfig(element.OnScanInfo))
                        });
                    }
                    return true;
                }
            }

            ScanRaycast.GrabAvailableEvent.Invoke(true);
            return false;
        }

        /// <summary>
        /// Always false for every part.
        /// </summary>
        public bool AcceptPress(Part p)
        {
            return false;
        }

        /// <summary>
        /// Ignores the press until progress reaches 1. Even then it only invokes SetCursorActive
        /// for a matching part, and the test event fires only from PartClicked.
        /// </summary>
        public void PartPressed(Part p, float progress)
        {
            if (progress < 1f)
                return;

            for (var i = 0; i < CurrentlyWorkedOnGun.PartsWithTestActions.Count; i++)
            {
                var element = CurrentlyWorkedOnGun.PartsWithTestActions[i];
                if (element.mPart == p)
                {
                    ManageEvents.SetCursorActive.Invoke();
                    return;
                }
            }
        }

        public void PartGrabbed(Part p)
        {
        }

        /// <summary>
        /// Manipulation and interaction hints are added only while the displayed phase is
        /// TestOperation.
        /// </summary>
        protected override UserInterface.NavigationRequest NavigationOnPlayerEntered()
        {
            var nav = base.NavigationOnPlayerEntered();
            if (Quest.CURRENT_QUEST.PhaseToDisplay == Phase.TestOperation)
            {
                nav.KeyDescriptions.Add(
                    UserInterface.KeyDisplayData.HINT,
                    UserInterface.KeyDisplayData.MANIPULATE_HOR,
                    UserInterface.KeyDisplayData.MANIPULATE_VERT,
                    UserInterface.KeyDisplayData.INTERACT);
            }
            return nav;
        }
    }
}
