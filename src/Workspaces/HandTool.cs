/*
 * A tool the player picks up and uses on a part. InitTool arms it with a target part, callbacks
 * and a readiness flag; clicking a ready tool moves it into the carry hand and points the target
 * part's click at StartWork. StartWork places the working segment at LocatorWorking. Update then
 * drives the segment toward LocatorTouch while Use is held and counts down work time on contact.
 * When the time runs out, Finish calls the finish callback once, and PutDown returns the segment
 * to its pose from Awake. The static IN_HAND_TOOL holds the tool currently in hand.
 */
using System.Collections.Generic;
using UnityEngine;
using Controllers;
using System;

namespace Workspaces
{
    public class HandTool : Interactive
    {
        /// <summary>
        /// Set when the pick-up tween completes and cleared in PutDown; picking a different tool
        /// puts this one down first.
        /// </summary>
        public static HandTool IN_HAND_TOOL { get; private set; }

        [Header ("Overall parent of the whole operation, should not move")]
        public TrackedReference Parent;
        [Header ("Child of this tool, will move and do the actual work")]
        public Transform WorkingSegment;
        [Header ("Where to go just before work and while actively working")]
        public Transform LocatorWorking;
        [Header ("Where to go just before work and while actively working")]
        public Transform LocatorTouch;
        [SerializeField]
        string toolNameLocKey = "";

        public WorkshopSounds pickUpSound = WorkshopSounds.NONE;

        LeanTweenType tweenEase = LeanTweenType.easeInOutSine;
        float tweenTime = 0.5f;

        /// <summary>
        /// Seconds of contact needed; InitTool copies it into workTime.
        /// </summary>
        float workTimeToFinish = 3.0f;
        float moveSpeed = 3.0f;
        float rotateSpeed = 200.0f;

        InteractivePartClone targetPart;
        Collider partCollider;
        bool finished;

        /// <summary>
        /// World pose of the working segment captured in Awake and restored by PutDown.
        /// </summary>
        Quaternion originalRot;
        Vector3 originalPos;

        float workTime;

        bool isHighlighted;
        bool isReadyToUse;
        bool isPicked;
        bool isPicking;

        Action onClicked;

        Action onFinished;
        
        protected override void Awake() {
            base.Awake();

            if (mOutline == null) {
                Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
            }

            mOutline.enabled = false;
            partCollider = GetComponent<Collider>();

            originalPos = WorkingSegment.position;
            originalRot = WorkingSegment.rotation;
        }



        protected override void Update() {

            // The outline shows when the tool was scanned this frame, or when it is ready and not
            // yet picked; the scan flag is consumed each frame.
            if (isHighlighted || (isReadyToUse && !isPicked)) {
                isHighlighted = false;
                mOutline.enabled = true;
            } else {
                mOutline.enabled = false;
            }

            // Work input is read only after StartWork has parented the segment to LocatorWorking
            // and before the tool finishes.
            if (!finished && WorkingSegment.parent == LocatorWorking) {
                if (InputAxis.GET(RedefinableID.Use)) {
                    WorkingSegment.MoveAndRotate(LocatorTouch, Time.deltaTime * moveSpeed, Time.deltaTime * rotateSpeed);
                    // Time counts only within 0.05 units of LocatorTouch; at 60 fps about 180
                    // frames of contact use up 3 s. Releasing Use does not reset workTime, so
                    // progress carries over.
                    if( Vector3.Distance(WorkingSegment.position, LocatorTouch.position) < 0.05f) {
                        workTime -= Time.deltaTime;
                        Debug.Log("working...");
                        if (workTime <= 0) Finish();
                    }
                } else {
                    WorkingSegment.MoveAndRotate(LocatorWorking, Time.deltaTime * moveSpeed, Time.deltaTime * rotateSpeed);
                }
            }
        }

        public override bool OnClick() {
            if (isReadyToUse) {
                PickUp();
                // Fires after PickUp begins; the callback built in InitTool also routes the target
                // part's click to StartWork.
                onClicked?.Invoke();
                return true;
            }
            return false;
        }

        public override bool OnScan(bool cursorPointing = true) {
            // Green outline when under the cursor, white otherwise.
            if (cursorPointing) mOutline.OutlineColor = Color.green;
            else mOutline.OutlineColor = Color.white;
            isHighlighted = true;
            return base.OnScan(cursorPointing);
        }

        void PickUp() {
            if (IN_HAND_TOOL) {
                // Clicking the tool already in hand does nothing.
                if (IN_HAND_TOOL == this) { return; }
                IN_HAND_TOOL.PutDown();
            }
            isPicked = true;
            isPicking = true;

            partCollider.enabled = false;
            // Player transitions stay blocked until the tween completes.
            Player.BLOCK_TRANSITIONS(this);

            WorkingSegment.SetParent(Player.INSTANCE.mCarryHand, true);
            
            PlaySound(pickUpSound);

            // The segment is now parented to the carry hand, so tweening its local position to
            // zero brings it to the hand; it is then hidden.
            LeanTween.moveLocal(WorkingSegment.gameObject, Vector3.zero, tweenTime).setEase(tweenEase)
                .setOnComplete(()=> {    
                    Player.UNBLOCK_TRANSITIONS(this);
                    WorkingSegment.localPosition = Vector3.zero;
                    WorkingSegment.rotation = Player.INSTANCE.mCarryHand.rotation;
                    WorkingSegment.gameObject.SetActive(false);
                    ManageEvents.RequestNavigation.Invoke(NavigationOnPlayerPicked());

                    IN_HAND_TOOL = this;
                    isPicking = false;
                });
        }

        /// <summary>
        /// Resets finished and workTime so the tool can be used again; onClick runs after the
        /// target part's click is pointed at StartWork.
        /// </summary>
        public void InitTool(InteractivePartClone part, Action onClick, Action onFinish, bool isReady) {
            targetPart = part;
            SetToolAsReady(isReady);
            
            finished = false;
            onClicked = () => {
                    targetPart.SetOnClick(StartWork);
                    onClick?.Invoke();
                };
            workTime = workTimeToFinish;
            onFinished = onFinish;
        }

        public void SetToolAsReady(bool ready) {
            isReadyToUse = ready;
        }

        private void Finish() {
            Debug.Log($"Finished work with: {this}");
            finished = true;
            onFinished?.Invoke();
            // The callbacks are cleared so the finish callback runs once per InitTool.
            onFinished = null;
            onClicked = null;
            PutDown();
        }

        public void PutDown() {
            isPicked = false;
            IN_HAND_TOOL = null;
            WorkingSegment.gameObject.SetActive(true);

            // A finished tool is left not ready, so it cannot be picked up again until InitTool
            // marks it ready.
            SetToolAsReady(!finished);

            partCollider.enabled = true;
            WorkingSegment.SetParent(this.transform);
            WorkingSegment.position = originalPos;
            WorkingSegment.rotation = originalRot;
        }
        void StartWork() {
            Debug.Log($"Lock on, start work: {this}");
            // The part's click is removed so work starts only once.
            targetPart.SetOnClick(null);
            WorkingSegment.gameObject.SetActive(true);

            WorkingSegment.SetParent(LocatorWorking);
            WorkingSegment.position = LocatorWorking.position;
            WorkingSegment.rotation = LocatorWorking.rotation;
            // Requested again now that the segment is at LocatorWorking, so the WORK hint replaces
            // INTERACT.
            ManageEvents.RequestNavigation.Invoke(NavigationOnPlayerPicked());
        }

        void PlaySound(WorkshopSounds sound) {
            // NONE skips the sound dictionary lookup.
            if (sound != WorkshopSounds.NONE) {
                FMODUnity.RuntimeManager.PlayOneShot(AudioController.workshopSoundsDictionary[sound]);
            }
        }

        protected virtual UserInterface.NavigationRequest NavigationOnPlayerPicked() {
            bool working = (WorkingSegment.parent == LocatorWorking);

            // While working the hint is WORK at priority 2200, otherwise INTERACT at 2100; the
            // request holds while this tool is in hand.
            UserInterface.KeyDisplayData mainKeyDisplayData = working ? UserInterface.KeyDisplayData.WORK : UserInterface.KeyDisplayData.INTERACT;
            int priority = working ? 2200 : 2100;

            List<UserInterface.KeyDisplayData> keys = new List<UserInterface.KeyDisplayData>();
            keys.Add(mainKeyDisplayData);

            UserInterface.NavigationRequest nav = new UserInterface.NavigationRequest(
                () => IN_HAND_TOOL == this,
                keys, priority);

            return nav;
        }

        public override List<UserInterface.KeyDisplayData> CursorPrompt
        {
            get
            {
                List<UserInterface.KeyDisplayData> prompt = new List<UserInterface.KeyDisplayData>();
                if (isReadyToUse)
                {
                    LocalizeConfig workInConfig = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_PICK_UP_TOOL");
                    // With no tool name key, TOOL gets an empty value instead of a translation.
                    if (toolNameLocKey == "")
                    {
                        workInConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue
                        {
                            Name = "TOOL",
                            Value = "",
                        });
                    }
                    else
                    {
                        workInConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue
                        {
                            Name = "TOOL",
                            Value = I2.Loc.LocalizationManager.GetTranslation(toolNameLocKey),
                        });
                    }
                    
                    prompt.Add(new UserInterface.KeyDisplayData(RedefinableID.Use, workInConfig));
                }
                else
                {
                    prompt.Add(new UserInterface.KeyDisplayData("GAME_UI/L_CURSOR_PROMPT_CANT_USE_TOOL", true, false));
                }

                return prompt;
            }
        }
    }
}
