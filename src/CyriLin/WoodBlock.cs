/*
 * Drives a woodworking blank through its stages: marking, lifting off the template cutout, sawing
 * along an ordered list of SawCut, and finally laying out, shaping, sanding and collecting the
 * parts cut from it. Init rebuilds the block's look and interactivity from a WoodworkingState.
 * Each stage is armed by a method that registers a one-shot handler on ClickEvent, which OnClick
 * fires. While cuttingInProgress is set, Update turns held input into Cut calls, which step
 * through Cuts by index. Each cut's OnCutFinished callback, set in Init, frees its PartComponents
 * and flies it to the table. ResetBlock tweens the block and unpicked parts back when a session is
 * interrupted or left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Workspaces;
using UserInterface;
using FMODUnity;
using Controllers;


namespace CyriLin
{
    public class WoodBlock : MonoHighlightable, IClickable
    {
        #region Containers
        /// <summary>
        /// Bundles everything one cut-out part needs: its mesh, two locators (inside the block and
        /// on the table), the cut that frees it, and its progress. RelatedPart and PartStatus can
        /// only be written through SetPart and SetPartStatus.
        /// </summary>
        [System.Serializable]
        public class PartComponents
        {
            public InfoOnPart mIOP;
            public MeshFilter mMF;
            public Transform LocatorInBlock;
            public Transform locatorOnTable;
            public ShapeableMesh mShapeable;
            /// <summary>
            /// Index into WoodBlock.Cuts whose completion releases this part; Init checks that it
            /// is below Cuts.Count and logs an error otherwise.
            /// </summary>
            public int CutIndex;
            /// <summary>
            /// Set true on click in EnableCollectingParts and reset to false when collecting is
            /// re-armed; ResetBlock leaves picked parts where they are.
            /// </summary>
            public bool isPicked;

            public Part RelatedPart { get; private set; }
            public CreatedPartStatus PartStatus { get; private set; }

            /// <summary>
            /// Places the mesh on LocatorInBlock at once, without animation; Init does this for
            /// parts still at status none, and Deinit does it for every part.
            /// </summary>
            public void TeleportBackToBlock()
            {
                mMF.transform.LocalZero(LocatorInBlock);
            }

            public void TeleportToTableLocator()
            {
                mMF.transform.LocalZero(locatorOnTable);
            }

            /// <summary>
            /// Speed-based coroutine: each frame MoveAndRotate steps by speed times deltaTime
            /// (units per second) until it reports arrival. Unparenting first keeps a moving parent
            /// from dragging the mesh along. Parenting to the target at the end makes the part
            /// follow that locator from then on.
            /// </summary>
            public IEnumerator Move(Transform target, float moveSpeed, float rotSpeed, System.Action onFinished)
            {
                Debug.Log($"Part Component Move to: {target}.");
                mMF.transform.SetParent(null);

                while (!mMF.transform.MoveAndRotate(target, moveSpeed * Time.deltaTime, rotSpeed * Time.deltaTime))
                {
                    yield return null;
                }
                
                mMF.transform.SetParent(target);
                onFinished?.Invoke();
            }

            /// <summary>
            /// Time-based alternative used to carry parts to the player's hand. LeanTween eases the
            /// position over the given time. On each update the rotation is lerped toward the
            /// target by the tween's progress value. On completion the mesh is parented with its
            /// world pose kept, and its position is snapped onto the target.
            /// </summary>
            public void Move(Transform target, float time,
                LeanTweenType transtionTween = LeanTweenType.easeInOutSine, System.Action onComplete = null)
            {
                LeanTween.move(mMF.gameObject, target.position, time).setEase(transtionTween)
                    .setOnComplete(() =>
                    {
                        mMF.transform.SetParent(target, true);
                        mMF.transform.position = target.position;
                        onComplete?.Invoke();
                    }).setOnUpdate(f => mMF.transform.rotation = Quaternion.Lerp(mMF.transform.rotation, target.rotation, f));
            }

            public void SwitchToFinished()
            {
                mShapeable.SwitchMesh(mIOP.mTemplate.mMesh);
            }

            /// <summary>
            /// RelatedPart is always replaced, but the status is only written while it is still
            /// none, so calling SetParts again with rough does not knock a part that is already
            /// shaped back down.
            /// </summary>
            public void SetPart(Part part, CreatedPartStatus status)
            {
                RelatedPart = part;
                if (PartStatus == CreatedPartStatus.none)
                {
                    SetPartStatus(status);
                }
            }

            public void SetPartStatus(CreatedPartStatus status)
            {
                PartStatus = status;
            }

            public override string ToString()
            {
                if (mShapeable)
                {
                    return "Components for: " + mShapeable.name;
                }

                Debug.LogError("Invalid components for Shapeable!");
                return "";
            }
        }

        /// <summary>
        /// Progress of one part. It stays none until its cut finishes; Init keeps none parts in the
        /// block and hides both none and collected parts.
        /// </summary>
        public enum CreatedPartStatus
        {
            none = 0,
            rough = 1,
            shaped = 2,
            sanded = 3,
            collected = 4
        }
        #endregion

        #region Data

        /// <summary>
        /// Label text; nothing in this class reads it.
        /// </summary>
        public string UIInfo = "Wooden Blank";

        public GameObject WoodObj;
        public GameObject CutoutObj;
        public Transform ToCutLocator;
        public UnityEvent ClickEvent;
        public EPOOutline.Outlinable CutoutOutline;
        public List<SawCut> Cuts;
        public Transform LocatorSawEdge;
        public MeshFilter MarkerMarkMF;

        /// <summary>
        /// One entry per part cut from this block. The order defines PartIndex, GetTasksForEachPart
        /// and RelatedParts results.
        /// </summary>
        public List<PartComponents> PartElements;

        public UnityEvent<WoodBlock> UpdateCutting = new UnityEvent<WoodBlock>();
        public UnityEvent<WoodBlock> CuttingFinished = new UnityEvent<WoodBlock>();

        /// <summary>
        /// FMOD instance created lazily by StartCuttingSound and released by StopCuttingSound, so
        /// at most one saw loop plays at a time.
        /// </summary>
        private FMOD.Studio.EventInstance cuttingSound;

        private Collider blockCollider;
        private Vector3 woodOriginalPos;
        private Quaternion woodOriginalRot;

        private Vector3 cutoutOriginalPos;

        private Vector3 afterCutOriginalPos;
        private Quaternion afterCutOriginalRot;

        /// <summary>
        /// Position in Cuts of the cut being sawn. Cut advances it and wraps it to 0 after the last
        /// cut; Init resets it when justOnStart is true.
        /// </summary>
        private int index;

        /// <summary>
        /// Helper transform, created in Awake, that Update moves onto the current cut's CutPosition
        /// every frame; BlockToCutPos measures from it.
        /// </summary>
        private Transform cutPosition;
        
        /// <summary>
        /// True from the moment the block reaches the saw until the last cut finishes; while true,
        /// Update reads sawing input.
        /// </summary>
        private bool cuttingInProgress;
        /// <summary>
        /// Set once sawing starts and cleared only in Deinit; it stops Init from reapplying the
        /// completed-mark colours after sawing has begun.
        /// </summary>
        private bool cuttingBegun;

        private float cuttingSpeed;
        #endregion

        #region Utilities
        /// <summary>
        /// Caches the starting world poses of WoodObj and CutoutObj; Init and ResetBlock restore
        /// the block to them.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            blockCollider = GetComponent<Collider>();
            woodOriginalPos = WoodObj.transform.position;
            woodOriginalRot = WoodObj.transform.rotation;

            // Parented to the block's parent rather than the block, so moving this object does not
            // carry the helper along.
            cutPosition = new GameObject("Cut Position", typeof(Misc.GizmoTransform)).transform;
            cutPosition.SetParent(transform.parent);

            cutoutOriginalPos = CutoutObj.transform.position;
        }

        protected override void Update()
        {
            base.Update();

            // Runs every frame whether or not sawing is active, so Cuts must be non-empty and
            // index in range.
            cutPosition.position = Cuts[index].CutPosition;

            if (cuttingInProgress)
            {
                // Holding Jump or Use advances the saw by cuttingSpeed × deltaTime, e.g. 0.5 ×
                // 1/60 ≈ 0.0083 per frame at 60 fps. Releasing only stops the sound, and sawing
                // resumes on the next press.
                if (InputAxis.GET(RedefinableID.Jump) || InputAxis.GET(RedefinableID.Use))
                {
                    // Cut returns true only after the last cut; CuttingFinished then fires once,
                    // and further input is ignored until sawing is re-armed.
                    if (Cut(cuttingSpeed * Time.deltaTime))
                    {
                        CuttingFinished?.Invoke(this);
                        cuttingInProgress = false;
                        
                        StopCuttingSound();
                    }
                    else
                    {
                        UpdateCutting?.Invoke(this);
                        StartCuttingSound();
                    }
                }
                else
                {
                    StopCuttingSound();
                }
            }
        }

        /// <summary>
        /// Called every sawing frame; the IsPlaying check makes it create and start an instance
        /// only when none is playing.
        /// </summary>
        private void StartCuttingSound()
        {
            if (!cuttingSound.IsPlaying())
            {
                cuttingSound = RuntimeManager.CreateInstance(AudioController.workshopSoundsDictionary[WorkshopSounds.woodworkingSawCutting]);
                cuttingSound.AttachInstanceToGameObject(transform);
                cuttingSound.start();
            }
        }

        /// <summary>
        /// Stops the saw sound and releases the instance; when nothing is playing it does nothing,
        /// so repeated calls are harmless.
        /// </summary>
        private void StopCuttingSound()
        {
            if (cuttingSound.IsPlaying())
            {
                cuttingSound.stop(default);
                cuttingSound.release();
            }
        }

        /// <summary>
        /// Binds each element to the gun's part that matches the element's template. A null gun
        /// logs an error and leaves every element unchanged.
        /// </summary>
        public void SetParts(Gun gun, CreatedPartStatus status)
        {
            if (gun == null)
            {
                Debug.LogError("Wood block can't set parts, no gun, was this a test?");
                return;
            }

            for (int i = 0; i < PartElements.Count; i++)
            {
                PartElements[i].SetPart(gun.GetPartByTemplate(PartElements[i].mIOP.mTemplate), status);
            }
        }

        /// <summary>
        /// Updates every element whose RelatedPart equals the given part, not just the first one.
        /// </summary>
        public void SetPartStatus(Part part, CreatedPartStatus status)
        {
            for (int i = 0; i < PartElements.Count; i++)
            {
                if (PartElements[i].RelatedPart == part)
                {
                    PartElements[i].SetPartStatus(status);
                }
            }
        }

        /// <summary>
        /// Hides and un-outlines every part currently at the given status; parts at other statuses
        /// are untouched.
        /// </summary>
        public void DisableParts(CreatedPartStatus status)
        {
            for (int i = 0; i < PartElements.Count; i++)
            {
                if (PartElements[i].PartStatus == status)
                {
                    PartElements[i].mShapeable.gameObject.SetActive(false);
                    PartElements[i].mShapeable.mOutline.enabled = false;
                }
            }
        }

        #region Initialization
        /// <summary>
        /// Initializes wood block to actual state - is it waiting to be cut, ready to be shaped, cut at some points,
        /// or finished and waiting to collect all parts.
        /// </summary>
        public void Init(WoodworkingOps ops, WoodworkingState state, bool justOnStart = true)
        {
            Debug.Log($"{name} reinit wood block.");
            // The state is compared as an integer against fixed thresholds: above 0 the block is
            // active, below 5 the wood and its collider are on, below 3 the cutout is shown, above
            // 1 the mark is completed, above 6 part colliders are on. For example, state 4 gives
            // an active block with visible wood, no cutout, a completed mark and inactive part
            // colliders.
            var setState = (int)state;
            gameObject.SetActive(setState > 0);
            WoodObj.SetActive(setState < 5);
            WoodObj.transform.position = woodOriginalPos;
            WoodObj.transform.rotation = woodOriginalRot;

            CutoutObj.SetActive(setState < 3);
            CutoutObj.transform.position = cutoutOriginalPos;

            // Only a fresh start clears the marker mesh colours and the marker tool's record for
            // this block.
            if (justOnStart)
            {
                MarkerMarkMF.mesh.ResetColors();
                ops.mMarker.FlushMarker(this);
            }

            if (setState > 1 && !cuttingBegun)
            {
                SetMarkCompleted();
            }

            // Drops handlers left by an earlier EnableBlockCutting or EnablePartsTemplateToRemove,
            // so a click after re-init cannot trigger an old stage.
            ClickEvent.RemoveAllListeners();
            CutoutOutline.enabled = false;

            // blockCollider is normally cached in Awake; it is fetched here if it is still null.
            if (blockCollider == null)
            {
                blockCollider = GetComponent<Collider>();
            }

            EnableBlockCollider(setState < 5);
            EnablePartsInteractivity(setState > 6);

            if (justOnStart)
            {
                // Restarts sawing from the first cut and resets every SawCut.
                index = 0;
                
                foreach (var cut in Cuts)
                {
                    cut.Setup();
                }
            }

            for (int i = 0; i < PartElements.Count; i++)
            {
                // Copies the loop variable so each lambda below captures its own element.
                int id = i;
                var cutPart = PartElements[id];

                if (setState < 5)
                {
                    if (cutPart.CutIndex < Cuts.Count)
                    {
                        // Before state 5, finishing a part's cut marks that part rough, flies it
                        // to its table locator at the ops speeds and shows it.
                        Cuts[cutPart.CutIndex].OnCutFinished = () =>
                        {
                            Debug.Log($"{name} set cut: {id} to move to: {cutPart.locatorOnTable}");
                            cutPart.SetPartStatus(CreatedPartStatus.rough);
                            StartCoroutine(cutPart.Move(cutPart.locatorOnTable, ops.MovingSpeed, ops.RotatingSpeed, null));

                            cutPart.mShapeable.gameObject.SetActive(true);
                        };
                    }
                    else
                    {
                        Debug.LogError($"Invalid cut index for: {cutPart}! It is set to: {cutPart.CutIndex} while there's only: {Cuts.Count} cuts!");
                    }
                }
                else
                {
                    // From state 5 on, the shaped or sanded mesh look is restored from the saved
                    // status.
                    cutPart.mShapeable.gameObject.SetActive(true);
                    if (cutPart.PartStatus == CreatedPartStatus.shaped)
                    {
                        cutPart.mShapeable.SetAsShaped();
                    }
                    else if (cutPart.PartStatus == CreatedPartStatus.sanded)
                    {
                        cutPart.mShapeable.SetAsSanded();
                    }
                }

                // Parts not yet freed stay in the block; any other status puts them on the table
                // at once.
                if (cutPart.PartStatus == CreatedPartStatus.none)
                {
                    cutPart.TeleportBackToBlock();
                }
                else
                {
                    cutPart.TeleportToTableLocator();
                }

                // Final visibility overrides the SetActive(true) above: parts at none or collected
                // stay hidden until a cut callback shows them.
                cutPart.mShapeable.gameObject.SetActive(
                    cutPart.PartStatus != CreatedPartStatus.none && 
                    cutPart.PartStatus != CreatedPartStatus.collected);
            }
        }
        
        /// <summary>
        /// Returns every part to the block, hidden and un-outlined, and clears cuttingBegun so the
        /// next Init may re-mark.
        /// </summary>
        public void Deinit()
        {
            for (int i = 0; i < PartElements.Count; i++)
            {
                PartElements[i].TeleportBackToBlock();
                PartElements[i].mShapeable.gameObject.SetActive(false);
                PartElements[i].mShapeable.mOutline.enabled = false;
            }

            cuttingBegun = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Target position for WoodObj that brings the current cut onto the saw edge: current
        /// position + (saw edge − cut point). For example, edge (0,1,0), cut point (0.2,1,0) and
        /// wood at (0.5,1,0) give (0.3,1,0). cutPosition is refreshed in Update, so this reflects
        /// the cut point as of the last frame.
        /// </summary>
        public Vector3 BlockToCutPos()
        {
            return LocatorSawEdge.position - cutPosition.position + WoodObj.transform.position;
        }

        /// <summary>
        /// Euler form of the current cut's orientation, as LeanTween.rotate expects.
        /// </summary>
        public Vector3 BlockToLookRot()
        {
            return Cuts[index].CutLookAt.eulerAngles;
        }

        #endregion

        #region Cutting
        /// <summary>
        /// Returns true when cut is finished.
        /// </summary>
        public bool Cut(float distance)
        {
            // The distance goes to the current SawCut; when it reports done, index moves on. Past
            // the last cut (e.g. index 2 of 3 becomes 3 > 2), index wraps to 0 and true is
            // returned without realigning the block. Otherwise the block is realigned to the
            // current cut, which may be the next one.
            if (Cuts[index].Cut(distance))
            {
                index++;
                if (index > Cuts.Count - 1)
                {
                    index = 0;
                    return true;
                }
            }

            WoodObj.transform.rotation = Cuts[index].CutLookAt;
            WoodObj.transform.position = BlockToCutPos();

            return false;
        }
        #endregion

        #region Interfaces
        /// <summary>
        /// Reports interest and shows the cursor only while the cursor is on the block.
        /// </summary>
        public bool OnScan(bool cursorPointing = true)
        {
            if (cursorPointing)
            {
                ManageEvents.SetCursorActive.Invoke();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs whatever handler the current stage registered; it still returns true if none is
        /// registered.
        /// </summary>
        public bool OnClick()
        {
            ClickEvent.Invoke();
            return true;
        }

        public bool OnPress(int id) { return false; }

        public bool OnGrab() { return false; }

        #endregion

        /// <summary>
        /// Replaces the list contents with one task per part, named from its template, in
        /// PartElements order.
        /// </summary>
        public void GetTasksForEachPart(List<TaskDisplayData> target)
        {
            target.Clear();

            foreach (var item in PartElements)
            {
                target.Add(new TaskDisplayData(item.mIOP.mTemplate.PartName));
            }
        }

        /// <summary>
        /// Returns only related parts that are of desired parts status.
        /// </summary>
        public List<Part> RelatedParts(CreatedPartStatus desiredPartsStatus)
        {
            // Builds a new list of the matching parts in PartElements order; it is empty when none
            // match.
            List<Part> relatedParts = new List<Part>();
            for (int i = 0; i < PartElements.Count; i++)
            {
                if (PartElements[i].PartStatus == desiredPartsStatus)
                {
                    relatedParts.Add(PartElements[i].RelatedPart);
                }
            }

            return relatedParts;
        }

        /// <summary>
        /// Returns the first element bound to the part, or null.
        /// </summary>
        public PartComponents GetPart(Part part)
        {
            for (int i = 0; i < PartElements.Count; i++)
            {
                if (PartElements[i].RelatedPart == part)
                {
                    return PartElements[i];
                }
            }

            return null;
        }

        
        #endregion

        #region State Switching
        /// <summary>
        /// Outlines the cutout and waits half a second before arming the click. The click lifts the
        /// cutout one world unit up over moveTime, then hides it. The handler removes itself, so it
        /// fires once. onRemove runs right away, not after the lift ends.
        /// </summary>
        public IEnumerator EnablePartsTemplateToRemove(float moveTime, System.Action onRemove)
        {
            CutoutOutline.enabled = true;
            yield return new WaitForSeconds(.5f);

            ClickEvent.AddListener(() =>
            {
                CutoutObj.LeanMove(CutoutObj.transform.position + Vector3.up, moveTime).setOnComplete(() =>
                {
                    CutoutObj.SetActive(false);
                });
                
                CutoutOutline.enabled = false;
                ClickEvent.RemoveAllListeners();

                onRemove?.Invoke();
            });
        }

        /// <summary>
        /// Stores the speed that Update uses. The one-shot click tweens WoodObj onto the current
        /// cut's position and rotation. cuttingInProgress is set only when the move completes, so
        /// input during the tween is ignored.
        /// </summary>
        public void EnableBlockCutting(float moveTime, float cuttingSpeed, System.Action onBlockMoved, bool refresh)
        {
            this.cuttingSpeed = cuttingSpeed;

            if (refresh)
            {
                HighlightContinuous(true);
            }

            EnableBlockCollider(true);

            ClickEvent.AddListener(() => 
            {
                ClickEvent.RemoveAllListeners();
                HighlightContinuous(false);
                LeanTween.move(WoodObj, BlockToCutPos(), moveTime).setOnComplete(() =>
                {
                    onBlockMoved?.Invoke();
                    cuttingInProgress = true;
                    cuttingBegun = true;
                });
                LeanTween.rotate(WoodObj, BlockToLookRot(), moveTime);
            });
        }

        /// <summary>
        /// Makes each part clickable and outlined. A click marks it picked, plays the pick-up sound
        /// and tweens it to the player's carry hand. The tween's duration is movingSpeed, because
        /// this Move overload takes a time. On arrival the part is hidden and reported through
        /// onPartCollected.
        /// </summary>
        public void EnableCollectingParts(float movingSpeed, float rotateSpeed, System.Action<Part> onPartCollected)
        {
            for (int i = 0; i < PartElements.Count; i++)
            {
                int id = i;
                PartElements[id].isPicked = false;
                PartElements[id].mShapeable.EnableCollider(true);
                PartElements[id].mShapeable.mOutline.enabled = true;
                PartElements[id].mShapeable.OnClickAction = () =>
                {
                    PartElements[id].isPicked = true;
                    PartElements[id].mShapeable.mOutline.enabled = false;
                    RuntimeManager.PlayOneShot(AudioController.workshopSoundsDictionary[WorkshopSounds.pickUpDefault]);
                    PartElements[id].Move(Player.INSTANCE.mCarryHand, movingSpeed, LeanTweenType.easeInOutSine,
                        () =>
                        {
                            PartElements[id].mShapeable.gameObject.SetActive(false);
                            onPartCollected?.Invoke(PartElements[id].RelatedPart);
                        });
                };
            }
        }

        public void EnableBlockCollider(bool enable)
        {
            blockCollider.enabled = enable;
        }

        private void EnablePartsInteractivity(bool enable)
        {
            for (int i = 0; i < PartElements.Count; i++)
            {
                PartElements[i].mShapeable.EnableCollider(enable);
            }
        }

        /// <summary>
        /// Sets the red_coating channel to 255 on every vertex colour of the marker mesh.
        /// Mesh.colors32 returns a copy, so the edited array must be assigned back.
        /// </summary>
        public void SetMarkCompleted()
        {
            Color32[] colorsToSet = MarkerMarkMF.mesh.colors32;
            for (int i = 0; i < colorsToSet.Length; i++)
            {
                colorsToSet[i] = colorsToSet[i].Modify(255, ColChannel.red_coating);
            }

            MarkerMarkMF.mesh.colors32 = colorsToSet;
        }
        #endregion

        /// <summary>
        /// Index of the first element bound to the part, or -1 if none is.
        /// </summary>
        public int PartIndex(Part part)
        {
            for (int i = 0; i < PartElements.Count; i++)
            {
                if (PartElements[i].RelatedPart == part)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// NONE exits at once. Otherwise sawing and its sound stop, a moved block tweens back to
        /// its original pose, and for states after partsCut every unpicked part flies back to the
        /// table. The coroutine ends when the block's tween completes or the first unpicked part
        /// arrives, whichever comes first. If the block never moved, it ends at once.
        /// </summary>
        public IEnumerator ResetBlock(WoodworkingState state, WoodworkingOps woodworking, bool onLeave)
        {
            if (state == WoodworkingState.NONE)
            {
                yield break;
            }

            var drawState = state;

            bool blockInPlace = WoodObj.transform.position == woodOriginalPos;
            bool partsOnTable = false;

            cuttingInProgress = false;
            CutoutOutline.enabled = false;
            StopCuttingSound();

            // Highlighting invites a click only when not leaving, the block is home and parts are
            // cut; if the block is away, this is decided again after its tween.
            HighlightContinuous(!onLeave && blockInPlace && state == WoodworkingState.partsCut);
            if (!blockInPlace)
            {
                LeanTween.move(WoodObj, woodOriginalPos, woodworking.MoveToCutTime).setOnComplete(() =>
                {
                    blockInPlace = true;
                    HighlightContinuous(!onLeave && state == WoodworkingState.partsCut);
                });
                LeanTween.rotate(WoodObj, woodOriginalRot.eulerAngles, woodworking.MoveToCutTime);
            }
            
            if (drawState > WoodworkingState.partsCut)
            {
                for (int i = 0; i < PartElements.Count; i++)
                {
                    var id = i;

                    // On leave, parts are made non-interactive before being returned.
                    if (onLeave)
                    {
                        PartElements[id].mShapeable.EnableCollider(false);
                        PartElements[id].mShapeable.mOutline.enabled = false;
                    }
                    
                    if (!PartElements[id].isPicked)
                    {
                        StartCoroutine(PartElements[id].Move(PartElements[id].locatorOnTable, woodworking.MovingSpeed,
                            woodworking.RotatingSpeed, () =>
                            {
                                partsOnTable = true;
                            }));
                    }
                }
            }

            while (!blockInPlace && !partsOnTable)
            {
                yield return null;
            }
        }
    }
}
