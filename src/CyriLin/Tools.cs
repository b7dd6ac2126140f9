/*
 * Lets the player pick up a tool by clicking it, hold it in front of the camera, use it on what
 * they click, and put it back. Picking up waits until player transitions are unblocked, puts down
 * any other held tool, checks TryUse, then tweens the object to the camera. Putting down tweens it
 * back to its original parent and starting pose. The static IN_HAND_TOOL is the shared state:
 * cursor reservations and navigation requests stay valid only while it equals this tool.
 * Subclasses decide when a tool may be used, based on workspace, quest phase and whether the part
 * is dirty or broken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;
using Workspaces;

namespace CyriLin
{
    public class Tool : MonoBehaviour, IClickable
    {
        #region BaseTool

        /// <summary>
        /// The tool currently held. It is set only when the pick-up tween completes and cleared by
        /// PutDown and DestroyTool, so it is still null while a pick-up is in flight.
        /// </summary>
        public static Tool IN_HAND_TOOL { get; private set; }
        
        public Sprite mCursorTex;
        public Sprite mCursorIcon;
        public Vector2 CursorHotspot = new Vector2(16, 16);
        /// <summary>
        /// Localization key for the tool's display name; while it is empty, CursorPrompt returns
        /// null and no pick-up hint is shown.
        /// </summary>
        [SerializeField] private string toolNameLocKey = "";
        /// <summary>
        /// Colliders switched by EnableTool; when none are assigned in the inspector, Awake adds
        /// the object's own collider.
        /// </summary>
        [SerializeField] private List<Collider> toolColliders = new List<Collider>();
        public UserInterface.HelpSet mHelpSet;

        public WorkshopSounds pickUpSound = WorkshopSounds.NONE;

        public UnityEvent OnPickUpEvent = new UnityEvent();
        public UnityEvent OnPutDownEvent = new UnityEvent();
        public UnityEvent<Tool> OnClickPickEvent = new UnityEvent<Tool>();

        public bool DEBUG = false;
        /// <summary>
        /// When true, SetToolCursor skips the "tool" icon cursor reservation and keeps only the
        /// icon cursor.
        /// </summary>
        public bool disableProgress = false;

        /// <summary>
        /// Set by Use to whether any use delegate reported success on the last click.
        /// </summary>
        protected bool isInUse = false;

        #region TweenSettings

        private float tweenTime = 0.5f;

        //Pick and put tween time
        // + values of vector - lets camera be placed near pivot (useful for short camera distance), - values - lets camera be far from tool
        private Vector3 tweenDeltaPos = new Vector3(0, -0.5f);

        private LeanTweenType tweenEase = LeanTweenType.easeInOutSine;

        #endregion

        /// <summary>
        /// World pose snapped back at the end of the put-down tween.
        /// </summary>
        protected Vector3 startPos;
        protected Quaternion startRot;

        protected Transform originalParent;
        /// <summary>
        /// Local position that the put-down tween moves back to under originalParent.
        /// </summary>
        protected Vector3 originPos;
        /// <summary>
        /// Delegates that Use calls in order; each receives the clicked target and hit and returns
        /// whether it did any work.
        /// </summary>
        protected List<System.Func<IClickable, RaycastHit, bool>> FuncsOnUse = new List<Func<IClickable, RaycastHit, bool>>();
        /// <summary>
        /// Looping work sound; StartToolSound creates a new instance only when none is playing, and
        /// StopToolSound stops and releases it.
        /// </summary>
        protected EventInstance toolSound;
        

        /// <summary>
        /// Records the parent and pose before any pick-up reparents the object, so PutDown can
        /// restore them.
        /// </summary>
        protected virtual void Awake()
        {
            if (toolColliders.Count == 0)
                toolColliders.Add(GetComponent<Collider>());
            originalParent = transform.parent;
            startPos = transform.position;
            startRot = transform.rotation;
            originPos = transform.localPosition;
        }

        /// <summary>
        /// Always reports the click as handled, even though the pick-up can still fail later in
        /// TryUse.
        /// </summary>
        public bool OnClick()
        {
            PickUp();
            return true;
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
        /// Cursor hints are shown only when the cursor points at the tool; the return value mirrors
        /// CanBeUsed.
        /// </summary>
        public bool OnScan(bool cursorPointing = true)
        {
            if (cursorPointing)
            {
                ManageEvents.SetCursorActive.Invoke();
                ManageEvents.ShowCursorHints.Invoke(CursorPrompt);
            }

            if (CanBeUsed())
                return true;

            return false;
        }

        protected void PlaySound(WorkshopSounds sound)
        {
            // NONE means no sound, so the dictionary is not looked up for it.
            if(sound != WorkshopSounds.NONE)
                RuntimeManager.PlayOneShot(Controllers.AudioController.workshopSoundsDictionary[sound]);
        }

        protected void StartToolSound(WorkshopSounds sound)
        {
            if (!toolSound.IsPlaying())
            {
                toolSound =
                    RuntimeManager.CreateInstance(Controllers.AudioController.workshopSoundsDictionary[sound]);
                toolSound.AttachInstanceToGameObject(transform);
                toolSound.start();
            }
        }

        protected void StopToolSound(FMOD.Studio.STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
        {
            if (toolSound.IsPlaying())
            {
                toolSound.stop(stopMode);
                toolSound.release();
            }
        }
        
        /// <summary>
        /// Non-click calls are ignored. Every delegate runs even after one succeeds, so with two
        /// delegates returning false then true, isInUse ends true. An empty list logs an error and
        /// leaves isInUse false.
        /// </summary>
        public virtual void Use(IClickable target, RaycastHit hit, bool click)
        {
            if (click == false)
                return;
            bool used = false;
            if (FuncsOnUse.Count == 0)
            {
                Debug.LogError(name + " has no functions on use!");
            }
                
            foreach (var func in FuncsOnUse)
            {
                if (func(target, hit))
                    used = true;
            }

            isInUse = used;
        }

       
        public string OnInspectMessage()
        {
            return "Tool: " + name;
        }

        public void PickUp()
        {
            Debug.Log($"Picking up {name}. Player transition blocked: {Player.TRANSITIONS_BLOCKED}");
            OnClickPickEvent.Invoke(this);
            StartCoroutine(WaitTryPickUp());
        }

        private bool isPicking = false;
        /// <summary>
        /// isPicking stays true through the wait and the tween, so PutDownTool can tell that a
        /// pick-up is in flight and cancel it.
        /// </summary>
        private IEnumerator WaitTryPickUp()
        {
            isPicking = true;
            while (Player.TRANSITIONS_BLOCKED) yield return null;
            if (IN_HAND_TOOL)
            {
                // Clicking the tool that is already held does nothing.
                if (IN_HAND_TOOL == this)
                {
                    isPicking = false;
                    yield break;
                }
            
                // Any other held tool is put down first, so at most one tool is in hand.
                IN_HAND_TOOL.PutDown();
            }

            // When TryUse fails, nothing moves and the pick-up simply ends.
            if (TryUse())
            {
                // Colliders are off while the tool is held so physics raycasts no longer hit it.
                EnableTool(false);
                // Transitions stay blocked during the tween; the completion callback or
                // PutDownTool unblocks them.
                Player.BLOCK_TRANSITIONS(this);
                transform.SetParent(Player.PLAYER_CAMERA.transform, true);
                PlaySound(pickUpSound);
                // The target is fixed when the tween starts, so camera motion during the half
                // second is not tracked; the callback then snaps localPosition to zero under the
                // camera.
                LeanTween.move(gameObject, Player.PLAYER_CAMERA.transform.position + tweenDeltaPos, tweenTime).setEase(tweenEase).setOnComplete(() =>
                {
                    Player.UNBLOCK_TRANSITIONS(this);
                    transform.localPosition = Vector3.zero;
                    transform.rotation = Player.INSTANCE.mCarryHand.rotation;
                    // The tool counts as held only from here, after the tween.
                    IN_HAND_TOOL = this;
                    OnPickUpEvent.Invoke();
                    ManageEvents.RequestNavigation.Invoke(NavigationOnPlayerPicked());
                    
                    SetToolCursor();
                    isPicking = false;
                });
            }
            else
            {
                isPicking = false;
            }
        }

        /// <summary>
        /// Both reservations hold only while this tool is in hand, so they lapse as soon as PutDown
        /// clears IN_HAND_TOOL; they are raised with priorities 20 and 10.
        /// </summary>
        private void SetToolCursor()
        {
            ManageEvents.ReseveCursor2.Invoke(
                new CursorReservation(null, mCursorIcon, CursorHotspot, () => IN_HAND_TOOL == this, 20));
            if (!disableProgress)
            {
                ManageEvents.ReserveToolIconCursor.Invoke(
                    new 
                        CursorReservation(mCursorTex, mCursorIcon, CursorHotspot, () => IN_HAND_TOOL == this, 10), "tool");
            }

        }

        /// <summary>
        /// Only the held tool can be put down. IN_HAND_TOOL is cleared before the tween, so cursor
        /// reservations and navigation end at once, while colliders come back only when the tween
        /// completes.
        /// </summary>
        public virtual void PutDown()
        {
            if (IN_HAND_TOOL != this)
            {
                Debug.Log($"Can't put down {this} as it is not in hand!");
                return;
            }

            Debug.Log("Putting down: " + name + ".");
            transform.SetParent(originalParent, true);
            // Reparenting keeps the world pose, then the object jumps to the same camera offset
            // the pick-up tween aimed at, giving the return tween a fixed start.
            transform.position = Player.PLAYER_CAMERA.transform.position + tweenDeltaPos;
            StopToolSound();
            IN_HAND_TOOL = null;
            
            LeanTween.moveLocal(gameObject, originPos, tweenTime).setEase(tweenEase).setOnComplete(() =>
            {
                EnableTool(true);
                transform.position = startPos;
                transform.rotation = startRot;
                OnPutDownEvent.Invoke();
            });

        }

        /// <summary>
        /// When a pick-up is still in flight, its tween is cancelled, the transition block is
        /// released and the tool is marked as held, so the guard in PutDown passes and the tool
        /// goes back.
        /// </summary>
        public void PutDownTool(UnityAction onToolPutDown)
        {
            if (isPicking)
            {
                LeanTween.cancel(gameObject);
                Player.UNBLOCK_TRANSITIONS(this);
                IN_HAND_TOOL = this;
                isPicking = false;
            }
            // The caller removes the listener in its own put-down handler, so it runs once.
            if (onToolPutDown != null) 
                OnPutDownEvent.AddListener(onToolPutDown);
            PutDown();
        }

        /// <summary>
        /// Removes the tool without a put-down tween: OnPutDownEvent is not raised and the
        /// colliders are not switched back on.
        /// </summary>
        public void DestroyTool()
        {
            IN_HAND_TOOL = null;
            transform.SetParent(null);
            gameObject.SetActive(false);
            LeanTween.cancel(gameObject);
        }

        public virtual bool OnUserCancel()
        {
            PutDown();
            return true;
        }

        public void BlockTool(bool block)
        {
            EnableTool(!block);
        }

        private void EnableTool(bool enable)
        {
            for (int i = 0; i < toolColliders.Count; i++)
            {
                toolColliders[i].enabled = enable;
            }
        }

        public virtual bool RequestPutDown()
        {
            PutDown();
            return true;
        }

        /// <summary>
        /// By default the same as CanBeUsed; CleaningRag overrides it to choose a part as well.
        /// </summary>
        public virtual bool TryUse()
        {
            return CanBeUsed();
        }

        /// <summary>
        /// The base tool is never usable; subclasses supply the rule.
        /// </summary>
        public virtual bool CanBeUsed()
        {
            return false;
        }

        public virtual bool CanBeUsed(InfoOnPart i)
        {
            return false;
        }

        /// <summary>
        /// Logs and returns false when no help set is assigned or it is not ready; otherwise opens
        /// the help at index 0.
        /// </summary>
        public bool HelpRequest()
        {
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

        /// <summary>
        /// Used in UI to inform player about why he can't use this tool
        /// </summary>
        /// <returns></returns>
        public virtual string InfoOnWhyCantUseThis()
        {
            return "Can't use " + name + " tool now!";
        }

        public virtual string InfoOnToolUses =>
            "<sprite index=1> LMB to use <sprite index=2> to stop working.\nHolding: " + name + ".";

        /// <summary>
        /// Fills the info template's TOOL_NAME parameter with the GameObject's name.
        /// </summary>
        public virtual LocalizeConfig InfoOnTool
        {
            get
            {
                LocalizeConfig c = new LocalizeConfig("Workspace/L_WORKSPACE_TOOL_INFO");
                c.localizationParams.Add(new LocalizationParamsManager.ParamValue(){Name = "TOOL_NAME", Value = name});
                return c;
            }
        }
        
        /// <summary>
        /// A single Use-key hint whose TOOL parameter is the translated display name.
        /// </summary>
        protected virtual List<KeyDisplayData> CursorPrompt
        {
            get
            {
                if (toolNameLocKey != "")
                {
                    var interactWithPartData = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_PICK_UP_TOOL");
                    interactWithPartData.localizationParams.Add(new LocalizationParamsManager.ParamValue(){Name = "TOOL", Value = LocalizationManager.GetTranslation(toolNameLocKey)});
                    
                    List<KeyDisplayData> c = new List<KeyDisplayData>();
                    c.Add(new KeyDisplayData(RedefinableID.Use, interactWithPartData));
                    return c;
                }

                return null;
            }
        }

        /// <summary>
        /// The request stays valid only while this tool is held and adds a Cancel-key hint for
        /// putting it down.
        /// </summary>
        protected virtual NavigationRequest NavigationOnPlayerPicked()
        {
            Func<bool> requirement = ()=> IN_HAND_TOOL == this;
            List<KeyDisplayData> additionalData = new List<KeyDisplayData>();
            additionalData.Add(new KeyDisplayData(RedefinableID.Cancel, new LocalizeConfig("put down")));
            return new NavigationRequest(requirement, additionalData, 3000);
        }

        #endregion

        #region StaticFunctions
        
        /// <summary>
        /// Goes through RequestPutDown so subclass overrides apply; does nothing when no tool is
        /// held.
        /// </summary>
        public static void PUT_DOWN_ANYTOOL()
        {
            if(IN_HAND_TOOL) 
                IN_HAND_TOOL.RequestPutDown();
        }

        #endregion
    }

    /// <summary>
    /// Usable only when its assigned workspace is not blocking interactions and is the player's
    /// current workspace, and that workspace's current part is dirty and not broken.
    /// </summary>
    class BrushOnGrinder : PushTowards
    {
        public Workspaces.WorkOnPart mWorkspace;

        public override bool CanBeUsed()
        {
            if (mWorkspace)
            {
                if (mWorkspace.BlockInteractions)
                    return false;
                if (mWorkspace == Player.INSTANCE.CurrentWorkspace)
                    return CanBeUsed(mWorkspace.CurrentIOP);
                Debug.Log($"Can't use {this} now!");
                return false;
            }
            Debug.LogError("No workspace assigned!");
            return false;
        }
        
        /// <summary>
        /// A null part counts as not usable.
        /// </summary>
        public override bool CanBeUsed(InfoOnPart i)
        {
            if (i != null && i.IsDirty && !i.IsBroken)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the part clean and puts the brush down before the base handling runs.
        /// </summary>
        protected override void OnFinished(InfoOnPart i, Mesh m)
        {
            i.mCoating = Coating.CleanStock;
            PutDown();
            base.OnFinished(i, m);
        }
        
        public override string InfoOnWhyCantUseThis()
        {
            return "This brush is used for gently cleaning dirty parts.";
        }
        
        public override string InfoOnToolUses =>
            "<sprite index=1> LMB to press, move mouse to manipulate <sprite index=2> to stop working.\nUsing " + name + " a tool for gently cleaning parts.";

        public override LocalizeConfig InfoOnTool
        {
            get
            {
                LocalizeConfig c = new LocalizeConfig("Workspace/L_WORKSPACE_TOOL_BRUSH_ON_GRINDER_NAME");
                c.localizationParams.Add(new LocalizationParamsManager.ParamValue(){Name = "TOOL_NAME", Value = name});
                return c;
            }
        }
    }

    /// <summary>
    /// Rag for cleaning parts at the assembly table; the part it works on is kept in ActivePart.
    /// </summary>
    class CleaningRag : VColTool
    {
        public Part ActivePart;

        /// <summary>
        /// Tries the part currently on the table first. Otherwise, while the player works at the
        /// assembly table during Procurement, it picks up the first dirty, unbroken part of the
        /// gun's configuration. For a configuration of clean, dirty-and-broken, dirty, the third
        /// part is chosen. Returns false when no gun is on the table.
        /// </summary>
        public override bool TryUse()
        {
            if (AssemblyTable.INSTANCE.CurrentlyWorkedOnGun == null)
                return false;
            var part = AssemblyTable.INSTANCE.CurrentlyWorkedOnPart;
            if (part && CanBeUsed(part.mInfo))
            {
                ActivePart = null;
                ActivePart = part;
                return true;
            }

            if (Player.INSTANCE.CurrentWorkspace == AssemblyTable.INSTANCE)
            {
                var g = AssemblyTable.INSTANCE.CurrentlyWorkedOnGun;
                if (g && g.mQuest.CurrentPhase == Phase.Procurement)
                {
                    foreach (var p in g.Configuration)
                    {
                        if (p.IsDirty && !p.IsBroken)
                        {
                            AssemblyTable.INSTANCE.PickUp(p, PickUp, true);
                            ActivePart = null;
                            ActivePart = p;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike TryUse, this checks only the part currently worked on and does not search the
        /// gun's configuration.
        /// </summary>
        public override bool CanBeUsed()
        {
            if (Quest.CURRENT_PHASE != Phase.Procurement)
                return false;
            var part = AssemblyTable.INSTANCE.CurrentlyWorkedOnPart;
            return part && CanBeUsed(part.mInfo);
        }

        public override bool CanBeUsed(InfoOnPart i)
        {
            if (i == null)
                return false;
            return (i.IsDirty && !i.IsBroken);
        }

        /// <summary>
        /// Hits on anything other than the active part's mesh are discarded, so the rag changes
        /// only the part it was picked up for.
        /// </summary>
        protected override bool ChangeVC(IClickable target, RaycastHit hit)
        {
            if (ActivePart.mMesh != target || target == null)
            {
                Debug.Log($"Discarding use for Cleaning Rag ActivePart: {ActivePart}, target: {target}, hit: {hit}");
                return false;
            }

            return base.ChangeVC(target, hit);
        }

        /// <summary>
        /// Marks the part clean and puts the rag down before the base handling runs.
        /// </summary>
        protected override void OnFinished(InfoOnPart i, Mesh m)
        {
            i.mCoating = Coating.CleanStock;
            PutDown();
            base.OnFinished(i, m);
        }

        public override string InfoOnWhyCantUseThis()
        {
            // Outside Procurement the message explains the phase rule; otherwise it gives a
            // generic refusal.
            if (Quest.CURRENT_PHASE != Phase.Procurement)
                return "You can only clean disassembled gun parts";
            return "Can't use " + name + " now.";
        }

        public override string InfoOnToolUses =>
            "<sprite index=1> LMB to use <sprite index=2> to stop working.\nHolding: " + name + " a tool for cleaning dirty parts";

        public override LocalizeConfig InfoOnTool
        {
            get
            {
                LocalizeConfig c = new LocalizeConfig("Workspace/L_WORKSPACE_TOOL_CLEANING_RAG_INFO");
                c.localizationParams.Add(new LocalizationParamsManager.ParamValue(){Name = "TOOL_NAME", Value = name});
                return c;
            }
        }
    }
}
