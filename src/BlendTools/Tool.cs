/*
 * Base behaviour for a pickable workshop tool. Clicking it tweens it to the player's carry hand
 * and makes it the single static IN_HAND_TOOL; PutDown tweens it back to where it started.
 * Subclasses supply CanBeUsed and the FuncsOnUse list. Use runs every function on a click and
 * records in isInUse whether any succeeded, and Update clears that flag each frame. The part the
 * player holds comes from the workspace's pick and put-down events and reaches CanBeUsed through
 * CurrentInHandInfo. Pick-up waits for Player's transition lock, holds it during the tween and
 * releases it on completion, while PutDown refuses to run as long as the lock is held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Controllers;
using UserInterface;
using I2.Loc;
using System;
using FMODUnity;
using EPOOutline;

namespace BlendTools
{
    /// <summary>
    /// Base class for tool.
    /// </summary>
    public class Tool : MonoBehaviour, IClickable
    {
        /// <summary>
        /// Defaults to true, so each tool logs its pick-up, put-down and cancel steps unless it is
        /// turned off in the inspector.
        /// </summary>
        public bool DEBUG = true;

        /// <summary>
        /// When left empty, CursorPrompt returns null and no pick-up hint is shown.
        /// </summary>
        [SerializeField] private string toolNameLocKey = "";
        /// <summary>
        /// Colliders switched by EnableTool; if the list is empty, Awake falls back to this
        /// object's own Collider.
        /// </summary>
        [SerializeField]
        private List<Collider> toolColliders = new List<Collider>();

        /// <summary>
        /// The tool the player holds, or null. It is set when a pick-up tween completes or by
        /// TAKE_TOOL, and cleared by PutDown and DestroyTool.
        /// </summary>
        public static Tool IN_HAND_TOOL { get; protected set; }

        public Vector2 CursorHotspot = new Vector2(16f, 16f);

        public WorkshopSounds pickUpSound = WorkshopSounds.NONE;

        #region Events

        public UnityEvent OnPickUpEvent = new UnityEvent();
        public UnityEvent OnPutDownEvent = new UnityEvent();
        public UnityEvent<Tool> OnClickPickEvent = new UnityEvent<Tool>();
        public Workspaces.Workspace mWorkspace;

        #endregion

        public Sprite mCursorSprite;
        public Sprite mCursorIcon;

        /// <summary>
        /// Filled by subclasses. Each function gets the clicked target and hit, and returns true
        /// when the click counts as a use.
        /// </summary>
        [NonSerialized]
        protected List<Func<IClickable, RaycastHit, bool>> FuncsOnUse = new List<Func<IClickable, RaycastHit, bool>>();
        /// <summary>
        /// Invoked by Cancel, which runs on every PutDown and whenever the workspace reports its
        /// part put down.
        /// </summary>
        protected Action OnCancel;

        /// <summary>
        /// Must be assigned by the subclass before Start; it is called with the held part's info,
        /// which is null when nothing suitable is held.
        /// </summary>
        protected Func<InfoOnPart, bool> CanBeUsed;

        /// <summary>
        /// True only from a Use in which some function succeeded until the next base Update.
        /// </summary>
        protected bool isInUse;

        /// <summary>
        /// Last hit point and normal, written by Use and read by subclasses when they weight their
        /// effect.
        /// </summary>
        protected Vector3 hitPoint;
        protected Vector3 hitNormal;

        public float PickUpTweenTime = 1.0f;

        public HelpSet mHelpSet;

        /// <summary>
        /// The part the player holds at this tool's workspace, set from PickPartEvent and cleared
        /// on PutDownPartEvent.
        /// </summary>
        public IClickable CurrentInHand;

        /// <summary>
        /// Captured in Awake. PutDownAction restores this local position and world rotation under
        /// originalParent.
        /// </summary>
        protected Vector3 startPos;
        protected Quaternion startRot;

        LeanTweenType tweenEase = LeanTweenType.easeInOutSine;
        protected Transform originalParent;

        /// <summary>
        /// Set only through BlockTool; subclasses check it in their CanBeUsed.
        /// </summary>
        protected bool isToolBlocked;

        protected InfoOnPart CurrentInHandInfo
        {
            // A MeshOfPart yields its part's info and an InteractivePartClone its own; anything
            // else, or nothing held, gives null.
            get
            {
                MeshOfPart m = CurrentInHand as MeshOfPart;
                if (m)
                {
                    return m.mPart.mInfo;
                }
                InteractivePartClone p = CurrentInHand as InteractivePartClone;
                if (p)
                {
                    return p.mInfo;
                }
                return null;
            }
        }

        public EPOOutline.Outlinable mOutline { get; private set; }
        /// <summary>
        /// One-frame request: Highlight sets it and Update turns it into the outline's enabled
        /// state, then clears it.
        /// </summary>
        private bool isHighlighted = false;

        /// <summary>
        /// True from the start of WaitTryPickUp until the tween completes or PutDownTool or
        /// DestroyTool aborts it; while true this tool holds the transition lock or is waiting for
        /// it.
        /// </summary>
        private bool isPicking;

        protected virtual void Awake()
        {
            // Without a workspace the tool deactivates itself before any listener is registered.
            if (mWorkspace == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
                gameObject.SetActive(false);
                return;
            }
            mWorkspace.PickPartEvent.AddListener(OnBossPickPartUp);
            mWorkspace.PutDownPartEvent.AddListener(OnBossPutPartDown);

            // Lets tools without an explicit collider list still be enabled and disabled through
            // EnableTool.
            if (toolColliders.Count == 0)
            {
                toolColliders.Add(GetComponent<Collider>());
            }

            // Recorded before any pick-up so PutDownAction can return the tool to this parent and
            // pose.
            originalParent = transform.parent;
            startPos = transform.localPosition;
            startRot = transform.rotation;

            mOutline = GetComponent<Outlinable>();
        }

        void Start()
        {
            // A subclass that set neither CanBeUsed nor any use function in Awake is disabled
            // here.
            if (CanBeUsed == null || FuncsOnUse.Count == 0)
            {
                gameObject.SetActive(false);
                Debug.LogError(string.Format("Tool {0} not implemented!", this));
            }
        }

        protected virtual void Update()
        {
            // isInUse lives for one frame; subclass Updates read it before calling base.Update.
            if (isInUse)
            {
                isInUse = false;
            }
            // The outline stays on only on frames where Highlight was called since the last
            // Update.
            if (isHighlighted)
            {
                isHighlighted = false;
                mOutline.enabled = true;
            }
            else
            {
                mOutline.enabled = false;
            }
        }

        public void Highlight()
        {
            isHighlighted = true;
        }

        public void Highlight(Color c)
        {
            Highlight();
            mOutline.OutlineColor = c;
        }

        void OnBossPickPartUp(IClickable p)
        {
            CurrentInHand = null;
            CurrentInHand = p;
        }

        void OnBossPutPartDown(IClickable p)
        {
            // Dropping the part also cancels any tool action in progress.
            CurrentInHand = null;
            Cancel();
        }

        public bool OnClick()
        {
            if (DEBUG)
            {
                Debug.Log(string.Format("Try pick up {0}. CurrentInHand: {1}.", name, CurrentInHand));
            }

            // No pick-up while a transition holds the lock; returning false reports the click as
            // not handled.
            if (Player.TRANSITIONS_BLOCKED)
            {
                Debug.Log(string.Format("Can't pick up {0}, transitions blocked!", this));
                return false;
            }
            if (IN_HAND_TOOL)
            {
                // Another tool is dropped first so only one tool is ever held; clicking the held
                // tool does nothing.
                if (IN_HAND_TOOL != this)
                {
                    IN_HAND_TOOL.PutDown();
                }
                else
                {
                    return false;
                }
            }
            if (CanPickUp())
            {
                PickUp();
            }
            // Returns false whether or not the pick-up started, because the pick-up itself
            // finishes later in a coroutine.
            return false;
        }

        public bool OnPress(int id)
        {
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }

        /// <summary>
        /// Never reports the scan as handled; it only turns the cursor on and shows the pick-up
        /// hint when the cursor points at the tool.
        /// </summary>
        public bool OnScan(bool cursorPointing = true)
        {
            if (cursorPointing)
            {
                ManageEvents.SetCursorActive.Invoke();
                ManageEvents.ShowCursorHints.Invoke(CursorPrompt);
            }
            return false;
        }

        protected virtual string CursorScanInfo
        {
            get
            {
                // Picks the localization key from whether CanBeUsed accepts the part currently
                // held.
                if (CanBeUsed(CurrentInHandInfo))
                {
                    return "GAME_UI/L_CURSOR_PROMPT_SPECIFIC_TOOL_START_USING";
                }
                else
                {
                    return "GAME_UI/L_CURSOR_PROMPT_CANT_USE_SPECIFIC_TOOL";
                }
            }
        }

        protected virtual List<KeyDisplayData> CursorPrompt
        {
            get
            {
                // Builds a single Use-key hint whose TOOL parameter is the translated tool name.
                if (toolNameLocKey != "")
                {
                    LocalizeConfig l = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_PICK_UP_TOOL");
                    l.localizationParams.Add(new LocalizationParamsManager.ParamValue()
                    {
                        Name = "TOOL",
                        Value = LocalizationManager.GetTranslation(toolNameLocKey)
                    });
                    return new List<KeyDisplayData> { new KeyDisplayData(RedefinableID.Use, l) };
                }
                return null;
            }
        }

        public bool CanPickUp(InfoOnPart i)
        {
            return CanBeUsed(i);
        }

        bool CanPickUp()
        {
            if (CanBeUsed(CurrentInHandInfo))
            {
                return true;
            }
            return false;
        }

        public void PickUp()
        {
            OnClickPickEvent.Invoke(this);
            StartCoroutine(WaitTryPickUp());
        }

        /// <summary>
        /// Coroutine that carries out the pick-up once no transition is in progress.
        /// </summary>
        IEnumerator WaitTryPickUp()
        {
            if (DEBUG)
            {
                Debug.Log("Picking up: " + name + ".");
            }
            isPicking = true;
            // Waits one frame at a time until the lock is released.
            while (Player.TRANSITIONS_BLOCKED)
            {
                yield return null;
            }
            // The in-hand tool is checked again because it may have changed while waiting.
            if (IN_HAND_TOOL)
            {
                if (IN_HAND_TOOL == this)
                {
                    isPicking = false;
                    yield break;
                }
                IN_HAND_TOOL.PutDown();
            }
            // Colliders are turned off so the tool cannot be clicked while it is moving or in
            // hand.
            EnableTool(false);
            // This tool holds the transition lock until the completion callback below releases it,
            // which also stops PutDown from running mid-tween.
            Player.BLOCK_TRANSITIONS(this);

            PlaySound(pickUpSound);
            // IN_HAND_TOOL is set only when the tween ends, so during the flight the tool is
            // picking but not yet held.
            PickupAction(() =>
            {
                Player.UNBLOCK_TRANSITIONS(this);
                IN_HAND_TOOL = this;
                OnPickUpEvent.Invoke();
                SetToolCursor();
                isPicking = false;
            });
        }
        protected virtual void PickupAction(Action onComplete)
        {
            // These are appended after the caller's callback, so that runs first and then the tool
            // snaps to the hand's final pose, correcting for any hand movement during the tween.
            onComplete += () => transform.position = Player.INSTANCE.mCarryHand.position;
            onComplete += () => transform.rotation = Player.INSTANCE.mCarryHand.rotation;
            // Only the position is tweened; the rotation changes only in the snap at the end.
            LeanTween.move(gameObject, Player.INSTANCE.mCarryHand.position, PickUpTweenTime)
                .setEase(tweenEase)
                .setOnComplete(onComplete); 
        }

        protected void PlaySound(WorkshopSounds sound)
        {
            // NONE plays nothing; any other value must have an entry in the workshop sounds
            // dictionary.
            if (sound != WorkshopSounds.NONE)
            {
                RuntimeManager.PlayOneShot(AudioController.workshopSoundsDictionary[sound]);
            }
        }

        public void SetToolCursor()
        {
            // Both cursor reservations carry a check that is true only while this tool is
            // IN_HAND_TOOL; the values 20 and 10 are passed along as given.
            ManageEvents.ReseveCursor2.Invoke(new CursorReservation(null, mCursorIcon, CursorHotspot, () => { return IN_HAND_TOOL == this; }, 20));
            ManageEvents.ReserveToolIconCursor.Invoke(new CursorReservation(mCursorSprite, mCursorIcon, CursorHotspot, () => { return IN_HAND_TOOL == this; }, 10), "tool");
        }

        /// <summary>
        /// Makes the tool held at once, with no tween, sound, cursor or lock; a different held tool
        /// is put down first.
        /// </summary>
        public static void TAKE_TOOL(Tool tool)
        {
            if (IN_HAND_TOOL != null && IN_HAND_TOOL != tool)
            {
                IN_HAND_TOOL.PutDown();
            }
            IN_HAND_TOOL = tool;
        }

        public virtual void PutDown()
        {
            if (DEBUG)
            {
                Debug.Log("Putting down: " + name + ".");
            }

            // Put-down is skipped entirely during a transition, including a pick-up still in
            // flight.
            if (Player.TRANSITIONS_BLOCKED)
            {
                Debug.LogWarning("Not putting down, transitions blocked!");
                return;
            }

            // Runs the subclass cancel hook before the held state is cleared.
            Cancel();

            if (IN_HAND_TOOL == this)
            {
                IN_HAND_TOOL = null;
            }

            // Passes -1 and a check that is always false to the progress bar, together with the
            // "cancel" key.
            ManageEvents.ShowProgressBar.Invoke(-1, "cancel", () => { return false; });

            // Colliders come back and OnPutDownEvent fires only after the return tween ends.
            PutDownAction(() =>
            {
                EnableTool(true);
                OnPutDownEvent.Invoke();
            });
        }

        public void PutDownTool(UnityAction onToolPutDown)
        {
            // Aborting a pick-up in flight: cancelling the tween drops its completion callback, so
            // the lock is released here and IN_HAND_TOOL set by hand, letting PutDown proceed and
            // clear it.
            if (isPicking)
            {
                LeanTween.cancel(gameObject);
                Player.UNBLOCK_TRANSITIONS(this);
                IN_HAND_TOOL = this;
                isPicking = false;
            }
            if (onToolPutDown != null)
            {
                // The caller removes the listener in its own put-down handler, so it runs once.
                OnPutDownEvent.AddListener(onToolPutDown);
            }
            PutDown();
        }

        public void BlockTool(bool block)
        {
            // A blocked tool has its colliders off and so cannot be clicked.
            isToolBlocked = block;
            EnableTool(!block);
        }

        private void EnableTool(bool enable)
        {
            for (int i = 0; i < toolColliders.Count; i++)
            {
                toolColliders[i].enabled = enable;
            }
        }

        public void DestroyTool()
        {
            // The tool is detached and deactivated, its tweens cancelled and any pick-up lock it
            // held released, so no half-finished pick-up stays behind.
            if (IN_HAND_TOOL == this)
            {
                IN_HAND_TOOL = null;
            }
            transform.SetParent(null);
            gameObject.SetActive(false);
            LeanTween.cancel(gameObject);
            if (isPicking)
            {
                Player.UNBLOCK_TRANSITIONS(this);
                isPicking = false;
            }
        }

        protected virtual void PutDownAction(Action onComplete)
        {
            // Reparenting keeps the world position, so the local tween below starts from where the
            // tool is now.
            transform.SetParent(originalParent, true);
            // Appended after the caller's callback; startRot is a world rotation, so it is applied
            // through rotation, not localRotation.
            onComplete += () => transform.localPosition = startPos;
            onComplete += () => transform.rotation = startRot;
            LeanTween.moveLocal(gameObject, startPos, PickUpTweenTime)
                .setEase(tweenEase)
                .setOnComplete(onComplete);
        }

        void Cancel()
        {
            if (DEBUG)
            {
                Debug.Log(string.Format("Trying cancel, Part: {0}, Tool: {1}.", CurrentInHand, IN_HAND_TOOL));
            }
            if (OnCancel != null)
            {
                OnCancel.Invoke();
            }
        }

        public void Use(IClickable target, RaycastHit hit, bool click)
        {
            // A use with no target clears the in-use flag for this frame.
            if (target == null)
            {
                isInUse = false;
                return;
            }

            hitPoint = hit.point;
            hitNormal = hit.normal;

            if (click)
            {
                bool usedFirstTime = false;
                if (FuncsOnUse.Count == 0)
                {
                    Debug.LogError(name + " has no functions on use!");
                }

                // Every function runs even after one succeeds; the click counts as a use if any of
                // them returned true.
                foreach (Func<IClickable, RaycastHit, bool> func in FuncsOnUse)
                {
                    if (func(target, hit))
                    {
                        usedFirstTime = true;
                    }
                }
                isInUse = usedFirstTime;
            }
            else
            {
                // Calls without a click never count as use, so a held button only keeps isInUse
                // true through clicking calls.
                isInUse = false;
            }
        }

        protected virtual NavigationRequest NavigationOnPlayerPicked()
        {
            // The put-down hint is shown only while this tool is held.
            Func<bool> showHints = () => { return IN_HAND_TOOL == this; };
            List<KeyDisplayData> keyDisplayDatas = new List<KeyDisplayData> ();
            keyDisplayDatas.Add(KeyDisplayData.PUT_DOWN);
            return new NavigationRequest(showHints, keyDisplayDatas);
        }

        public bool HelpRequest()
        {
            // Returns false when no help set is assigned or it is not ready; otherwise it opens
            // the help set at index 0.
            if (mHelpSet == null)
            {
                Debug.LogError(string.Format("{0} doesn't have help window assigned!", this));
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
    }
}
