/*
 * Makes a place in the scene that the player can enter and leave. Enter asks the Player to work
 * here and, when accepted, disables the workspace's colliders, makes it the Inventory client,
 * fires the previous workspace's PlayerLeftEvent and its own PlayerEnteredEvent, and sends
 * navigation and settings to the UI. Leave asks the Player to leave and undoes those steps. When a
 * MachineOperations component is assigned, cancel, scan and interaction with an empty hand go
 * through it. A quest can attach an info window that Enter shows first, entering only after it
 * closes. LockInteraction limits interaction to this workspace until the player enters it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces
{
    [RequireComponent(typeof(Collider))]
    public class Workspace : Interactive, UserInterface.IGoalSprite
    {
        [Tooltip("Set Transform for a fixed camera, leave as null to not override FPP camera.")] 
        public Transform mCameraPosRot;

        public Transform InitialFocus;
        /// <summary>
        /// Zoom that Focus uses when it is called with the -1000 default.
        /// </summary>
        public float InitialZoom = -1f;
        public Transform FPSControllerLocator;
        public Transform InteractionLocator;
        public Transform goalSpritePosition;

        public Vector3 PlayerPickGunMove = Vector3.zero;
        public Rect PlayerMoveArea = new Rect(-1, -1, 2, 2);

        public UnityEvent PlayerLeftEvent = new UnityEvent();
        public UnityEvent PlayerEnteredEvent = new UnityEvent();
        /// <summary>
        /// Not serialized, so it always starts as a fresh event with no inspector-set listeners.
        /// </summary>
        [NonSerialized] public ManageEvents.ClickableEvent PickPartEvent = new ManageEvents.ClickableEvent();
        public ManageEvents.ClickableEvent PutDownPartEvent = new ManageEvents.ClickableEvent();

        public Controllers.WorkCamera SpecialCamera;
        [LocalizedString] public string workspaceNameLocalizationKey;
        [LocalizedString] public string workspaceDescriptionLocalizationKey;
        public UserInterface.HelpSet mHelpSet;
        public bool AllowPan;
        public Sprite workspaceIcon;
        public Sprite workspaceImage;
        public bool PlayerMoveEnabled;
        public MachineOperations mOperations;
        public Cinemachine.CinemachineVirtualCamera CVCCam;
        public bool IsSetYRotOnLeave;
        public float SetYRotOnLeave;
        //VCam group
        public CinemachineTargetGroup CTargetGroup;

        /// <summary>
        /// Every collider on the object; Enter turns them off and a successful Leave turns them
        /// back on.
        /// </summary>
        protected Collider[] mColliders;

        /// <summary>
        /// Pending info window for a quest; Enter honours it only while requestedByQuest is the
        /// current quest.
        /// </summary>
        private GameObject requestedInfoWindow;
        /// <summary>
        /// When false, the window is re-armed each time the player leaves, so it shows on every
        /// visit.
        /// </summary>
        private bool requestedWindowOneUse;
        private Quest requestedByQuest;

        public string WorkspaceName => LocalizationManager.GetTranslation(NameKey);
        public string WorkspaceDescription => LocalizationManager.GetTranslation(workspaceDescriptionLocalizationKey);
        /// <summary>
        /// The component disables itself when it has no collider; the Cinemachine camera starts
        /// disabled.
        /// </summary>
        protected override void Awake()
        {
            // WorkspaceName translates NameKey, so the workspace's name key is stored in NameKey
            // before base.Awake runs.
            NameKey = workspaceNameLocalizationKey;
            base.Awake();
            mColliders = GetComponents<Collider>();
            if (mColliders == null || mColliders.Length == 0)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
                enabled = false;
                return;
            }

            if (CVCCam)
            {
                CVCCam.enabled = false;
            }
           
        }

        /// <summary>
        /// Machine operations take over cancel when present; otherwise cancel means leaving.
        /// </summary>
        public virtual bool OnUserCancel()
        {
            
            if (mOperations)
                return mOperations.Cancel();
            return Leave();
        }

      
       
        /// <summary>
        /// A pending window for the current quest is shown instead of entering, and the call still
        /// returns true; entering resumes through OnClick once the window closes. Otherwise the
        /// return value is the Player's verdict.
        /// </summary>
        public bool Enter()
        {
            if (requestedInfoWindow && Quest.CURRENT_QUEST == requestedByQuest)
            {
                Debug.Log($"Halting Enter in: {name}, request for info window: {requestedInfoWindow}");
                StartCoroutine(WaitToWorkUntilWindowIsClosed());
                return true;
            }
            
            Debug.Log(this + " Enter");
            var prevWorkspace = Player.CURRENT_WORKSPACE;
            var isWorkEnabled = Player.INSTANCE.WorkInWorkspace(this);
            
            if (isWorkEnabled)
            {
                EnableWorkspaceColliders(false);
                Inventory.CURRENT_CLIENT = null;
                Inventory.CURRENT_CLIENT = this;
                
                // The previous workspace's leave event fires here too, so its listeners run when
                // the player switches directly between workspaces.
                if(prevWorkspace != null)
                    prevWorkspace.PlayerLeftEvent.Invoke();
                
                // The quest header is overridden only while tutorial listeners are registered.
                if(ManageEvents.InvokeTutorial.ListenerCount > 0)
                    ManageEvents.OverrideQuestWindowHeader.Invoke(true, WorkspaceName, workspaceIcon);
                
                PlayerEnteredEvent.Invoke();
                ManageEvents.ChangePartInfoWindowNameEvent.Invoke(workspaceNameLocalizationKey);
                ManageEvents.RequestNavigation.Invoke(NavigationOnPlayerEntered());
                ManageEvents.SetWorkspaceSettings.Invoke(GetWorkspaceSettings());
                return isWorkEnabled;
            }
                
            Debug.Log(this + " tried to enter, but player controller refused. ");
            return isWorkEnabled;
        }

        /// <summary>
        /// Polls each frame until the window is destroyed or inactive in the hierarchy.
        /// </summary>
        private IEnumerator WaitToWorkUntilWindowIsClosed()
        {
            requestedInfoWindow.SetActive(true);
            while (requestedInfoWindow != null)
            {
                if(!requestedInfoWindow.activeInHierarchy)
                    break;
                yield return null;
            }
            
            // A reusable window is re-armed when the player leaves, so the next visit shows it
            // again; the lambda captures a copy of the window taken before the field is nulled.
            if(!requestedWindowOneUse)
            {
                var window = requestedInfoWindow;
                PlayerLeftEvent.AddListener(()=>RenewRequest(window));
            }
            // The pending window is cleared before OnClick, so the next Enter goes through instead
            // of showing it again.
            requestedInfoWindow = null;
            OnClick();
        }

        public void EnableWorkspaceColliders(bool enable)
        {
            for (int i = 0; i < mColliders.Length; i++)
            {
                mColliders[i].enabled = enable;
            }
        }

        private void RenewRequest(GameObject window)
        {
            requestedInfoWindow = null;
            requestedInfoWindow = window;
        }

        /// <summary>
        /// With the default oneUse of true, the window is shown on the next qualifying entry only.
        /// </summary>
        public void RequestWorkspaceInfoWindow(GameObject window, Quest q, bool oneUse = true)
        {
            Debug.Log($"Requesting info window: {window}, for quest: {q}, for workspace: {name}");
            requestedInfoWindow = null;
            requestedInfoWindow = window;
            requestedByQuest = null;
            requestedByQuest = q;
            requestedWindowOneUse = oneUse;
            PlayerLeftEvent.RemoveListener(()=>RenewRequest(window));
        }

        public void TryLeave()
        {
            Leave();
        }

        /// <summary>
        /// Returns the Player's verdict. On success it restores colliders, clears the Inventory
        /// client, fires PlayerLeftEvent, then takes either the tutorial path or OnUserLeftTable.
        /// In the Ending phase it starts the gun pick-up, and it always ends by clearing workspace
        /// buttons and settings.
        /// </summary>
        public virtual bool Leave(System.Action onComplete = null)
        {
            Debug.Log(this + " Leave");
            bool canLeave = Player.INSTANCE.LeaveWorkspace(this, onComplete);
            if (canLeave)
            {
                EnableWorkspaceColliders(true);
                Inventory.CURRENT_CLIENT = null;
                if(Quest.CURRENT_QUEST)
                    ManageEvents.ShowQuestNotification.Invoke(null, "", true);
                PlayerLeftEvent.Invoke();
                
                if (ManageEvents.InvokeTutorial.ListenerCount > 0)
                {
                    ManageEvents.DisableUI.Invoke();
                    ManageEvents.InvokeTutorial.Invoke();
                    if(Quest.CURRENT_QUEST != null)
                        ManageEvents.OverrideQuestWindowHeader.Invoke(true, Quest.CURRENT_QUEST.GunName, null);
                    else
                        ManageEvents.OverrideQuestWindowHeader.Invoke(true, LocalizationManager.GetTranslation("GAME_UI/L_LOCATION_NAME_WORKSHOP"), null);
                }
                else
                {
                    ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
                }

                if (Quest.CURRENT_QUEST && Quest.CURRENT_QUEST.PhaseToDisplay == Phase.Ending)
                {
                    StartCoroutine(GunManager.INSTANCE.PickGun(Quest.CURRENT_GUN));
                }
                ManageEvents.SetWorkspaceButtons.Invoke(false, null, null);
                ManageEvents.SetWorkspaceSettings.Invoke(null);
                

                return canLeave;
            }

            Debug.Log(this + " tried to leave, but player controller refused. ");
            return canLeave;
        }

       
        /// <summary>
        /// Machine operations decide entry when present; otherwise the workspace is entered
        /// directly.
        /// </summary>
        public override bool OnNothingPresented()
        {
            if (mOperations)
                return mOperations.TryEnter();
            return Enter();
        }

        /// <summary>
        /// Locks interaction to this workspace alone; the listener removes both the lock and itself
        /// on the first entry.
        /// </summary>
        public void LockInteraction(bool focus = true)
        {
            if(focus)
                ManageEvents.CameraFocusEvent.Invoke(transform, 45f, 1f);
            ManageEvents.InteractionLockEvent.Invoke(new IClickable[] {this});
            PlayerEnteredEvent.AddListener(ClearLockInteraction);
        }
        
        private void ClearLockInteraction()
        {
            ManageEvents.InteractionLockEvent.Invoke(null);
            PlayerEnteredEvent.RemoveListener(ClearLockInteraction);
        }

        /// <summary>
        /// Adds only the clearing listener without locking, so entering here clears whatever
        /// interaction lock is active.
        /// </summary>
        public void LockWorkspace()
        {
            PlayerEnteredEvent.AddListener(ClearLockInteraction);
        }
        
        /// <summary>
        /// Locks interaction to this workspace without moving the camera.
        /// </summary>
        public void PlayerHasToCarryGunHere()
        {
            Debug.Log($"Player has to carry gun to: {this}");
            LockInteraction(false);
            
        }
        
        /// <summary>
        /// Same checks as a tool's help request, but a missing help set logs only a warning.
        /// </summary>
        public bool HelpRequest()
        {
            if (mHelpSet == null)
            {
                Debug.LogWarning(string.Format("{0} doesn't have help window assigned!", this));
                return false;
            }
            if (!mHelpSet.IsHelpReady)
            {
                Debug.LogError(string.Format("{0} help is empty", this));
                return false;
            }
            ManageEvents.HelpRequest.Invoke(mHelpSet, 0, true);
            return true;
        }

        public virtual bool WorkFinished()
        {
            return true;
        }

        /// <summary>
        /// The focus target is InitialFocus, else InteractionLocator, else this transform. -1000
        /// means use InitialZoom, so Focus() with defaults uses InitialZoom, which is -1 unless
        /// set.
        /// </summary>
        public virtual void Focus(float minZoom = -1000f, float time = 0.1f)
        {
            Transform t;
            if (InitialFocus)
                t = InitialFocus;
            else if (InteractionLocator)
                t = InteractionLocator;
            else
                t = transform;

            if (minZoom == -1000f)
                minZoom = InitialZoom;

            ManageEvents.CameraFocusEvent.Invoke(t, minZoom, time);
        }

        /// <summary>
        /// Null means no settings, the same value Leave sends.
        /// </summary>
        protected virtual List<WorkspaceSettings> GetWorkspaceSettings()
        {
            return null;
        }

        /// <summary>
        /// The description is shown only when the cursor points here and the player is not in any
        /// workspace.
        /// </summary>
        public override bool OnScan(bool cursorPointing = true)
        {
            if (mOperations)
            {
                mOperations.OnScan(cursorPointing);
            }

            if(cursorPointing && Player.INSTANCE.CurrentWorkspace == null)
                ManageEvents.ShowTableDescription.Invoke(this);
            return base.OnScan(cursorPointing);
        }

        /// <summary>
        /// Callback for ray detections
        /// </summary>
        public override void Highlight()
        {
            var activeOutline = false;
            if (Player.TRANSITIONS_BLOCKED)
                return;

            if (Player.INSTANCE.CarriedGun)
            {
                if (InteractiveWithGun())
                    activeOutline = true;
            }
            else if (Player.INSTANCE.CarriedItem)
            {
                if (InteractiveWithItem())
                    activeOutline = true;
            }
            else
            {
                if (InteractiveWithNothing())
                    activeOutline = true;
            }

            if (activeOutline)
                mOutline.SetOutlineType(EPOOutline.Outlinable.OutlineType.outlineActive);
            else
                mOutline.SetOutlineType(EPOOutline.Outlinable.OutlineType.outlineNeutral);

            base.Highlight();
        }

        /// <summary>
        /// With no machine operations, a workspace never counts as interactive for an empty hand.
        /// </summary>
        public override bool InteractiveWithNothing()
        {
            return mOperations && mOperations.CanWorkIn();
        }

        public override void ClickWhenNotInteractive()
        {
            HelpRequest();
        }

        /// <summary>
        /// For 3 of 5 parts done, the notification shows "3/5".
        /// </summary>
        public void NotifyPlayerPartsProgress(int done, int total)
        {
            ManageEvents.AddNewItemNotification.Invoke(
                new UserInterface.ItemNotificationData(new LocalizeConfig("GAME_UI/PROGRESS"), $"{done}/{total}"));
            ManageEvents.ShowItemsNotifications.Invoke();
        }

        /// <summary>
        /// The request stays valid while the player's current workspace is this one and adds no key
        /// hints.
        /// </summary>
        protected virtual UserInterface.NavigationRequest NavigationOnPlayerEntered()
        {
            List<UserInterface.KeyDisplayData> additionalData = new List<UserInterface.KeyDisplayData>();
            return new UserInterface.NavigationRequest(() => Player.CURRENT_WORKSPACE == this, additionalData, 2000);
        }

        public Sprite GetGoalSprite()
        {
            return workspaceIcon;
        }

        public Transform GetGoalTransformOverride()
        {
            return goalSpritePosition;
        }
    }
}
