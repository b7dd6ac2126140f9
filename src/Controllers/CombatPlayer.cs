/*
 * Drives the first-person handling of a held gun: it draws and holsters guns, tweens them between
 * a lowered, a running and an aimed pose, adds walking bob and mouse sway, lowers the gun near
 * objects on the BlockShooting layer, and computes an accuracy value that scales the on-screen
 * reticule. Every pose change moves one Gun Locator transform created at runtime, which the drawn
 * gun is parented to, so the aim, lowering and running tweens all write the same position and
 * rotation. Update handles input first, then bob, sway and the blocking check, then accuracy, the
 * reticule and camera switching. The flags canCycleAim, canCycleGunWhileRunning and canCycleRange
 * work as locks: a tween sets its flag false when it starts and its completion callback sets it
 * true again, so a second change of the same kind is refused while one is running. Cursor, FoV,
 * navigation-hint and range notifications reach other systems through ManageEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FMODUnity;
using Shooting;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Controllers
{
    public class CombatPlayer : MonoBehaviour
    {
        //Singleton
        public static CombatPlayer INSTANCE;

        /// <summary>
        /// Anchor for the lowered pose; the gun's own lowered and running offsets are added to it
        /// when used and are not stored in it.
        /// </summary>
        public Transform GunHandLow;
        /// <summary>
        /// Anchor for the aimed pose; DrawGun, SetRangeMode, UpdateAimingPosition and
        /// CycleKolimatorRange rewrite its local pose from the gun's aim settings for the current
        /// sight index.
        /// </summary>
        public Transform GunHandAimed;

        /// <summary>
        /// When set, BlockingShooting draws its ray in the scene view.
        /// </summary>
        public bool DEBUG;

        [Header("Cursor")] public Sprite GunInHandCursor;
        public Sprite HideCursor;
        public Sprite InteractionCursor;
        public Vector2 GunInHandHotspot;
        /// <summary>
        /// Reticule transform whose scale Update eases toward a size derived from Accuracy.
        /// </summary>
        public Transform CursorTr;
        

        /// <summary>
        /// While true, Update skips bob, sway and the blocking raycast, and ShootingFireMode
        /// refuses to fire.
        /// </summary>
        public bool isShootingBlocked;

        public Gun CurrentGun { get; private set; }
        /// <summary>
        /// Set only when an aim tween completes (in GunAimed), so it keeps its old value for the
        /// whole raise or lower transition.
        /// </summary>
        public bool isGunAimed;

        [Header("Events")] public UnityEvent OnGunDrawn = new UnityEvent();
        public UnityEvent OnGunAimed = new UnityEvent();
        public UnityEvent OnGunLowered = new UnityEvent();
        public UnityEvent OnGunHolstered = new UnityEvent();
        /// <summary>
        /// Raised once each time the forward ray first meets the BlockShooting layer; Awake hooks
        /// it to the interaction cursor reservation.
        /// </summary>
        public UnityEvent OnGunLoweringArea = new UnityEvent();

        private LeanTweenType tweenEase = LeanTweenType.easeInOutSine;

        /// <summary>
        /// Aim progress from 0 (lowered) to 1 (aimed), written on every tween frame by AimGun and
        /// snapped to 0 or 1 by GunAimed.
        /// </summary>
        public float GunAimStatus;

        /// <summary>
        /// Field of view at aim progress 0 and at aim progress 1; AimGun interpolates between the
        /// two.
        /// </summary>
        public float FoVLow = 60f;
        public float FoVAimed = 30f;
        /// <summary>
        /// Durations in seconds of a full aim change and of the move into or out of the running
        /// pose.
        /// </summary>
        public float AimTime = 0.5f;
        public float RunningPositionTime = 0.3f;

        private float horizontal;
        private float vertical;
        /// <summary>
        /// Bob phase in radians, kept between 0 and 2π while moving and reset to 0 whenever an aim
        /// or run transition ends.
        /// </summary>
        private float timer;
        /// <summary>
        /// Sine of the bob phase; it is recomputed only while moving, so it keeps its last value
        /// after the player stops.
        /// </summary>
        private float waveSlice;
        /// <summary>
        /// Pose the bob oscillates around, chosen each frame from the aimed, running or lowered
        /// anchor.
        /// </summary>
        private Vector3 midPoint;

        /// <summary>
        /// Phase speed in radians per second, while walking or while in the running pose.
        /// </summary>
        [Header("Gun Bob")] [SerializeField] private float GunBobWalkingSpeed = 0.1f;
        [SerializeField] private float GunBobRunningSpeed = 0.15f;
        /// <summary>
        /// Bob amplitude in local units for the aimed and for the lowered gun; the horizontal swing
        /// is twice this amount.
        /// </summary>
        [SerializeField] private float GunBobAimedGunDistance = 0.001f;
        [SerializeField] private float GunBobLoweredGunDistance = 0.0025f;
        
        
        /// <summary>
        /// Multipliers applied to the mouse delta for sway; the aimed one is picked while
        /// isGunAimed is true.
        /// </summary>
        [Header("Gun Sway"), SerializeField]
        private float swayMultiplierGunAim;
        [SerializeField] private float swayMultiplierGunLow;
        /// <summary>
        /// Slerp rate per second toward the sway target.
        /// </summary>
        [SerializeField] private float swaySmooth;
        /// <summary>
        /// Bounds applied to the raw mouse delta before the multiplier, which limits how far a
        /// single fast flick can swing the gun.
        /// </summary>
        [SerializeField] private float minMouseX;
        [SerializeField] private float maxMouseX;
        [SerializeField] private float minMouseY;
        [SerializeField] private float maxMouseY;
        
        private float mouseX;
        private float mouseY;

        /// <summary>
        /// Layer index of BlockShooting, compared against the layer of the hit collider; the two
        /// mask fields are bit masks for the raycasts.
        /// </summary>
        private LayerMask LowerGunLayer;
        private int LowerGunMask;
        /// <summary>
        /// Mask of BlockShooting and Default; the nearest hit on either layer decides whether a
        /// BlockShooting object is actually the first thing in front.
        /// </summary>
        private LayerMask blockingShootingLayer;
        /// <summary>
        /// Length of both forward rays.
        /// </summary>
        [Header("Blocking shooting")] private float blockShootingDistance = 10f;
        private RaycastHit hit;

        /// <summary>
        /// True while the gun is held down because a BlockShooting object is ahead; while it is
        /// set, firing and aiming are refused.
        /// </summary>
        private bool isGunLowered;
        /// <summary>
        /// Ids of the lowering, raising and aim tweens, kept so CycleGunLowered can cancel
        /// whichever one is still running.
        /// </summary>
        private int gunLowTweenID;
        private int gunUpTweenID;
        private int aimingTweenID;
        /// <summary>
        /// Whether the view is in a lowering area; it feeds the cursor predicates and makes
        /// OnGunLoweringArea fire only once per entry.
        /// </summary>
        private bool cursorGunLowering;
        /// <summary>
        /// Runtime child that carries the drawn gun; every pose tween moves this transform and not
        /// the gun itself.
        /// </summary>
        private Transform gunLocator;


        /// <summary>
        /// Accuracy from stance and movement, before the gun's own stat is applied.
        /// </summary>
        private float shooterAccuracy;
        /// <summary>
        /// Base stance factor when not aimed; aiming uses 1.
        /// </summary>
        private float accuracyFromHip = 0.75f;
        /// <summary>
        /// Level time of the last frame whose movement input exceeded maxMoveForStand.
        /// </summary>
        private float standStillSince;
        /// <summary>
        /// Seconds of standing still needed for the full stillness bonus.
        /// </summary>
        private float standStillDelay = 2f;
        private float maxMoveForStand = 0.1f;
        /// <summary>
        /// Final accuracy, kept below 1; lower values make the reticule larger.
        /// </summary>
        public float Accuracy { get; private set; }
        private float reticuleSize = 1f;
        /// <summary>
        /// Rate per second at which the reticule scale moves toward its target.
        /// </summary>
        private float reticuleSnapSpeed = 1f;

        /// <summary>
        /// Recoil factor from 0 to 1: each shot lowers it by the gun's KickToAccuracy, and it
        /// recovers toward 1 over time.
        /// </summary>
        private float handlingKickAccuracy = 1f;
        /// <summary>
        /// Recovery rate per second, used when no gun is held.
        /// </summary>
        private float accuracyRecoverKick = 2f;

        /// <summary>
        /// Set by the UI feature update event; the next Update consumes it and skips input and gun
        /// motion for that frame.
        /// </summary>
        private bool uiFeatureUpdating = false;

        private float cycleWheelAxis;
        /// <summary>
        /// Lock for aim changes; it is false from the start of an aim, lowering or raising tween
        /// until GunAimed runs.
        /// </summary>
        private bool canCycleAim = true;
        /// <summary>
        /// Lock for range changes; it stays false until the optic's rotate tween finishes.
        /// </summary>
        private bool canCycleRange = true;
        /// <summary>
        /// Index into the current optic's distance settings, shared by scope and reflex; each
        /// attachment update resets it to 0.
        /// </summary>
        private int scopeRange;
        /// <summary>
        /// Last values passed by the aim and lowering tweens, so an interrupted tween can restart
        /// from where the pose is now.
        /// </summary>
        private float aimTweenHandling = 1f;
        private float loweredTweenHandling;

        /// <summary>
        /// Distance id of the sight setting in use. For a scope or reflex optic it is read at
        /// scopeRange from that optic's properties; without optics it is read from the iron sights
        /// at the animator's range mode. Returns 0 when no gun is held, when there are no iron
        /// sights, or when the optic has no matching property.
        /// </summary>
        public int SightsRangeSetTo
        {
            get
            {
                if (CurrentGun)
                {
                    if (CurrentGun.Optics)
                    {
                        Attachment optic = CurrentGun.Optics;
                        if (optic.mGroup == AttGroup.Scope &&
                            CurrentGun.mTemplate.GunStats.ExistOpticProperty(optic.PortTemplate, AttGroup.Scope))
                        {
                            return CurrentGun.mTemplate.GunStats.ScopeProperties[
                                CurrentGun.mTemplate.GunStats.GetOpticPropertyIndex(optic.PortTemplate,
                                    AttGroup.Scope)].ScopeDistancesSettings[scopeRange].DistanceID;
                        }

                        if (CurrentGun.Optics.mGroup == AttGroup.Reflex &&
                            CurrentGun.mTemplate.GunStats.ExistOpticProperty(optic.PortTemplate, AttGroup.Reflex))
                        {
                            return CurrentGun.mTemplate.GunStats.KolimatorProperties[
                                    CurrentGun.mTemplate.GunStats.GetOpticPropertyIndex(optic.PortTemplate,
                                        AttGroup.Reflex)]
                                .KolimatorDistancesSettings[scopeRange].DistanceID;
                        }
                    }
                    else if (CurrentGun.mTemplate.GunStats.IronSightsProperties.Count > 0)
                    {
                        return CurrentGun.mTemplate.GunStats.IronSightsProperties[CurrentGun.mAnimCtrl.rangeModeId]
                            .DistanceID;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// True once the running pose has been reached; cleared when the tween that leaves the
        /// running pose completes.
        /// </summary>
        private bool hasGunRunningPos;
        /// <summary>
        /// Lock for running transitions; while it is false, isRunningPos reports true.
        /// </summary>
        private bool canCycleGunWhileRunning = true;
        /// <summary>
        /// Last running tween value, so the next transition starts from the current blend.
        /// </summary>
        private float runningTweenHandling;

        /// <summary>
        /// Without a gun it mirrors the Run input. With a gun it is true in the running pose and
        /// also during any move into or out of it, which stops firing, aiming and lowering from
        /// starting in the middle of a transition.
        /// </summary>
        public bool isRunningPos
        {
            get
            {
                if (!CurrentGun)
                {
                    return (bool)InputAxis.GET(RedefinableID.Run);
                }
                return hasGunRunningPos || !canCycleGunWhileRunning;
            }
        }

        /// <summary>
        /// Cursor requests handed to the cursor system; each one carries a predicate that decides
        /// when it applies.
        /// </summary>
        private CursorReservation reticleCursor;
        private CursorReservation interactionCursor;
        private CursorReservation hideCursor;
        
        
        /// <summary>
        /// A second instance disables itself and returns before any setup, so only the first one
        /// registers listeners. The rest creates the gun locator at the lowered anchor, wires the
        /// cursor reservations to gun events, subscribes to UI and attachment events, and builds
        /// the layer masks.
        /// </summary>
        private void Awake()
        {
            if (!INSTANCE)
            {
                INSTANCE = this; // Assign to instance
            }
            else
            {
                enabled = false; // Disable self, only one instance is expected.
                return;
            }

            if (GunHandAimed == null || GunHandLow == null || GunInHandCursor == null)
            {
                Debug.LogError($"{this} doesn't have dependencies assigned!");
            }

            // The locator starts at the lowered anchor's world pose and is made a child of this
            // transform, so it follows the view.
            GameObject locator = new GameObject("Gun Locator");
            locator.transform.SetParent(transform);
            locator.transform.position = GunHandLow.position;
            locator.transform.rotation = GunHandLow.rotation;
            gunLocator = locator.transform;

            // Drawing a gun re-submits all three cursor reservations; entering a lowering area, or
            // lowering the aim, re-submits only the reservation that can now apply.
            OnGunDrawn.AddListener(ReserveHideCursor);
            OnGunDrawn.AddListener(ReserveTargetReticleCursor);
            OnGunDrawn.AddListener(ReserveInteractionCursor);
            OnGunLoweringArea.AddListener(ReserveInteractionCursor);
            OnGunLowered.AddListener(ReserveTargetReticleCursor);
            
            ManageEvents.UIFeatureUpdatesEvent.AddListener(OnUIFeatureUpdating);
            ManageEvents.OnAttachmentMounted.AddListener(UpdateAimingPosition);
            
            LowerGunLayer = LayerMask.NameToLayer("BlockShooting");
            blockingShootingLayer = LayerMask.GetMask("BlockShooting", "Default");
            LowerGunMask = LayerMask.GetMask("BlockShooting");

            // The hide cursor applies whenever a gun is held. The reticle applies only when aim
            // progress is exactly 0 and the view is not in a lowering area. The interaction cursor
            // applies only in a lowering area.
            hideCursor = new CursorReservation(HideCursor, null, GunInHandHotspot,
                () => CurrentGun != null, 100);
            reticleCursor = new CursorReservation(GunInHandCursor, null, GunInHandHotspot,
                () => GunAimStatus == 0 && CurrentGun && !cursorGunLowering, 10);
            interactionCursor = new CursorReservation(InteractionCursor, null, GunInHandHotspot,
                () => CurrentGun && cursorGunLowering, 10);

            isShootingBlocked = false;
        }

        private void OnUIFeatureUpdating()
        {
            uiFeatureUpdating = true;
        }
        
        private void ReserveHideCursor() { ManageEvents.ReseveCursor2.Invoke(hideCursor); }
        private void ReserveTargetReticleCursor() { ManageEvents.ReseveCursor2.Invoke(reticleCursor); }
        private void ReserveInteractionCursor() { ManageEvents.ReseveCursor2.Invoke(interactionCursor); }

        /// <summary>
        /// Withdraws all three reservations. DrawGun calls this just before OnGunDrawn submits them
        /// again, so each draw starts from a fresh set.
        /// </summary>
        private void ResetCursorReservations()
        {
            ManageEvents.DeleteCursorReservation?.Invoke(hideCursor);
            ManageEvents.DeleteCursorReservation?.Invoke(reticleCursor);
            ManageEvents.DeleteCursorReservation?.Invoke(interactionCursor);
        }

        /// <summary>
        /// Called when an attachment is mounted and when a gun with optics is drawn. It resets the
        /// aimed anchor to sight setting 0 and scopeRange to 0; for a scope it then places the
        /// scope camera from its property and refreshes the range. Passing false to the range cycle
        /// leaves scopeRange at 0 but still sends the distance event and rotates the optic camera.
        /// If canCycleRange is false at that moment, the refresh is skipped.
        /// </summary>
        private void UpdateAimingPosition(Attachment attachment)
        {
            if (CurrentGun != null)
            {
                GunHandAimed.localEulerAngles = CurrentGun.GetAimRotation(0);
                GunHandAimed.localPosition = CurrentGun.GetAimPosition(0);
                scopeRange = 0;
                if (attachment != null && attachment.IsOptics)
                {
                    switch (attachment.mGroup)
                    {
                        case AttGroup.Scope:
                        {
                            int propertyIndex =
                                CurrentGun.mTemplate.GunStats.GetOpticPropertyIndex(attachment.PortTemplate,
                                    AttGroup.Scope);
                            // A negative index means the gun has no property for this optic, so
                            // the camera keeps its position.
                            if (propertyIndex >= 0)
                            {
                                attachment.ScopeCameraTransform.localPosition = CurrentGun.mTemplate.GunStats
                                    .ScopeProperties[propertyIndex].scopeCameraPosition;
                            }

                            CycleScopeRange(false);
                            break;
                        }
                        case AttGroup.Reflex:
                            CycleKolimatorRange(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Each frame runs input, then bob and sway, then the blocking check, then accuracy, the
        /// reticule and camera switching. The input and motion part is skipped for one frame after
        /// a UI feature update and also in the workshop scene; accuracy and the reticule run in
        /// every case.
        /// </summary>
        private void Update()
        {
            if (uiFeatureUpdating)
            {
                uiFeatureUpdating = false;
            }
            else
            {
                UpdateInput();

                if (!PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
                {
                    // Bob and sway run only under first-person control and only while no aim
                    // change or run transition holds its lock, so they do not compete with the
                    // tweens for the locator.
                    if (Player.FPP_CONTROL_ENABLED && canCycleAim && canCycleGunWhileRunning && CurrentGun &&
                        !isShootingBlocked)
                    {
                        UpdateGunBob();
                        if (!isGunAimed)
                        {
                            UpdateGunSway();
                        }
                    }

                    if (!isShootingBlocked)
                    {
                        BlockingShooting();
                    }
                }
            }

            UpdateAccuracy();

            if (CursorTr)
            {
                // The reticule scale moves toward 0.5 + (1 − Accuracy): an Accuracy of 0.75 gives
                // 0.75, and an Accuracy of 0.25 gives 1.25. Without a gun the scale is 1.
                if (CurrentGun && !uiFeatureUpdating)
                    reticuleSize = Mathf.MoveTowards(CursorTr.localScale.x, 0.5f + (1 - Accuracy),
                        Time.deltaTime * reticuleSnapSpeed);
                else
                {
                    reticuleSize = 1f;
                }

                CursorTr.localScale = Vector3.one * reticuleSize;
            }

            if (CurrentGun)
            {
                // The threshold depends on the committed state. While lowering, isGunAimed is
                // still true, so the cameras switch back once progress falls below 0.85. While
                // raising, isGunAimed is still false, so they switch once progress passes 0.15.
                CurrentGun.UpdateCVCams(GunAimStatus > (isGunAimed ? 0.85f : 0.15f));
				// Invoked on every frame that aim progress is above 0.9, not just once.
				if (GunAimStatus > 0.9f) ManageEvents.GunIsAimed.Invoke();
            }
        }
        
        /// <summary>
        /// Restores the reticule to its default scale, so a disabled controller does not leave the
        /// cursor shrunk or enlarged.
        /// </summary>
        private void OnDisable()
        {
            if (CursorTr)
            {
                CursorTr.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Rotates the locator toward the pivot pose, tilted by the clamped mouse delta: vertical
        /// mouse motion turns it about the up axis and horizontal motion about the right axis. When
        /// the gun is lowered the target is the pivot itself, so the gun eases back without sway.
        /// </summary>
        private void UpdateGunSway()
        {
            var swayMultiplier = isGunAimed ? swayMultiplierGunAim : swayMultiplierGunLow;
            mouseX = Mathf.Clamp(Input.GetAxisRaw("Mouse X"), minMouseX, maxMouseX) * swayMultiplier;
            mouseY = Mathf.Clamp(Input.GetAxisRaw("Mouse Y"), minMouseY, maxMouseY) * swayMultiplier;

            // The pivot is the aimed rotation, the gun's running rotation, or the lowered anchor's
            // rotation.
            Quaternion pivotRotation = isGunAimed ? GunHandAimed.localRotation :
                isRunningPos ? Quaternion.Euler(CurrentGun.GetGunWhileRunRot) : GunHandLow.localRotation;
            
            Quaternion rotationX = pivotRotation * Quaternion.AngleAxis(-mouseY, Vector3.up);
            Quaternion rotationY = rotationX * Quaternion.AngleAxis(mouseX, Vector3.right);

            if (isGunLowered) rotationY = pivotRotation;

            gunLocator.localRotation =
                Quaternion.Slerp(gunLocator.localRotation, rotationY, swaySmooth * Time.deltaTime);
        }

        /// <summary>
        /// Moves the locator around midPoint along a sine wave whose phase advances only while
        /// moving. Example: with a lowered distance of 0.0025, waveSlice at 1 and full input, the
        /// offset is 0.0025 up and 0.005 sideways; with half input both offsets halve.
        /// </summary>
        private void UpdateGunBob()
        {
            horizontal = InputAxis.GET(RedefinableID.Horizontal).SmoothValue;
            vertical = InputAxis.GET(RedefinableID.Vertical).SmoothValue;
            midPoint = isGunAimed ? GunHandAimed.localPosition :
                hasGunRunningPos && CurrentGun ? GunHandLow.localPosition + CurrentGun.GetGunWhileRunPos :
                GunHandLow.localPosition + CurrentGun.GetGunHandLow;

            Vector3 gunPosition = gunLocator.localPosition;

            // When idle, the phase eases toward 0, but waveSlice is not recomputed.
            if (Mathf.Abs(horizontal) == 0f && Mathf.Abs(vertical) == 0f)
            {
                timer = Mathf.Lerp(timer, 0, Time.deltaTime);
            }
            else
            {
                // The sine is taken before the phase advances, so the offset uses the phase from
                // before this frame's step.
                waveSlice = Mathf.Sin(timer);
                timer += (isRunningPos ? GunBobRunningSpeed : GunBobWalkingSpeed) * Time.deltaTime;
                // Wrapping by 2π keeps the phase small without changing its sine.
                if (timer > Mathf.PI * 2)
                {
                    timer = timer - (Mathf.PI * 2);
                }
            }

            if (waveSlice != 0)
            {
                float translateChange = waveSlice *
                                        (isGunAimed ? GunBobAimedGunDistance : GunBobLoweredGunDistance);
                // Input magnitude is capped at 1, so diagonal movement does not bob harder than
                // straight movement.
                float totalAxes = Mathf.Clamp(Mathf.Abs(horizontal) + Mathf.Abs(vertical), 0f, 1f);
                translateChange = totalAxes * translateChange;
                gunPosition.y = midPoint.y + translateChange;
                gunPosition.x = midPoint.x + translateChange * 2;
            }
            else
            {
                gunPosition.y = midPoint.y;
                gunPosition.x = midPoint.x;
            }

            gunLocator.localPosition = gunPosition;
        }

        /// <summary>
        /// Reads actions for the held gun. An action that conflicts with the running pose first
        /// starts leaving it and passes itself as the completion callback, so it runs only once the
        /// gun is back in the lowered pose.
        /// </summary>
        private void UpdateInput()
        {
            if (CurrentGun)
            {
                if (InputAxis.GET(RedefinableID.Fire).Down && isRunningPos)
                {
                    CycleGunWhileRunning(false, ShootingFireMode);
                }
                else if (InputAxis.GET(RedefinableID.Fire).Down)
                {
                    ShootingFireMode();
                }

                if (InputAxis.GET(RedefinableID.FireMode).Down)
                {
                    CurrentGun.mAnimCtrl.CycleFireMode();
                }

                // Reload is refused during a shooting-range mini game that blocks it. Any aim or
                // run transition is only started here; the reload request is sent right after,
                // without waiting for it.
                if (InputAxis.GET(RedefinableID.Reload).Down)
                {
                    if (!ShootingRange.CURRENT_MINI_GAME ||
                        ShootingRange.CURRENT_MINI_GAME && !ShootingRange.CURRENT_MINI_GAME.isReloadBlocked)
                    {
                        if (isGunAimed)
                        {
                            CycleAimGun();
                        }
                        else if (isRunningPos)
                        {
                            CycleGunWhileRunning(false);
                        }
                        
                        CurrentGun.mAnimCtrl.TryReload(true);
                    }
                }

                // No aiming during a reload, or while the gun is lowered by a blocking object.
                if (InputAxis.GET(RedefinableID.Aim).Down && !CurrentGun.mAnimCtrl.IsReloading)
                {
                    if (isRunningPos && !isGunLowered)
                    {
                        CycleGunWhileRunning(false, CycleAimGun);
                    }
                    else if (!isGunLowered)
                    {
                        CycleAimGun();
                    }
                }

                // Holding Run without Use enters the running pose only when the gun is not aimed,
                // no aim change is running and it is not lowered; releasing Run leaves the pose.
                // Because isRunningPos is also true mid-transition, the leave call repeats each
                // frame but is refused by the running lock until the transition ends.
                if (InputAxis.GET(RedefinableID.Run) && !InputAxis.GET(RedefinableID.Use))
                {
                    if (!isRunningPos && !isGunAimed && canCycleAim && !isGunLowered)
                    {
                        CycleGunWhileRunning(true);
                    }
                }
                else if (isRunningPos)
                {
                    CycleGunWhileRunning(false);
                }

                // The scroll direction picks the step, and a positive value increases range.
                // Optics use scopeRange; iron sights with more than one setting cycle in the
                // animator.
                float mouseWheelInput = InputAxis.GET(RedefinableID.Range).Value;
                if (mouseWheelInput != 0)
                {
                    if (CurrentGun.Optics)
                    {
                        switch (CurrentGun.Optics.mGroup)
                        {
                            case AttGroup.Scope:
                                CycleScopeRange(mouseWheelInput > 0);
                                break;
                            case AttGroup.Reflex:
                                CycleKolimatorRange(mouseWheelInput > 0);
                                break;
                        }
                    }
                    else if (CurrentGun.mAnimCtrl.SightSettingsCount > 1)
                    {
                        CurrentGun.mAnimCtrl.CycleRangeMode(mouseWheelInput > 0);
                    }
                    else
                    {
                        Debug.Log("Can't cycle range on " + CurrentGun.GunName);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches a fire request by fire mode, and does nothing while the gun is lowered or
        /// blocked. Semi-auto, bolt action and burst share one call, full auto has its own, and
        /// Safe plays the safety dry fire.
        /// </summary>
        private void ShootingFireMode()
        {
            if (isGunLowered) return;
            if (isShootingBlocked) return;

            switch (CurrentGun.mAnimCtrl.mFireMode)
            {
                case FireMode.SemiAuto:
                    CurrentGun.mAnimCtrl.TryFire(true);
                    break;
                case FireMode.BoltAction:
                    CurrentGun.mAnimCtrl.TryFire(true);
                    break;
                case FireMode.Burst:
                    CurrentGun.mAnimCtrl.TryFire(true);
                    break;
                case FireMode.FullAuto:
                    CurrentGun.mAnimCtrl.TryFireFullAuto();
                    break;
                case FireMode.Safe:
                    CurrentGun.mAnimCtrl.DryFireSafety();
                    break;
            }
        }

        /// <summary>
        /// Accuracy = stance × stillness × recoil × the gun's accuracy stat. Stillness runs from
        /// 0.5 just after moving to 1 after standStillDelay seconds. Example from the hip, still
        /// for 1 s of 2: 0.75 × (0.5 × 0.5 + 0.5) = 0.5625, times a recoil of 1, times the gun's
        /// stat.
        /// </summary>
        private void UpdateAccuracy()
        {
            if (Mathf.Abs(InputAxis.GET(RedefinableID.Horizontal).Value) +
                Mathf.Abs(InputAxis.GET(RedefinableID.Vertical).Value)
                > maxMoveForStand)
            {
                standStillSince = Time.timeSinceLevelLoad;
            }

            float standFor = Time.timeSinceLevelLoad - standStillSince;
            // Moving on this frame gives 0 here, which makes the stillness factor below 0.5.
            standFor = Mathf.Clamp01(standFor / standStillDelay);

            if (isGunAimed)
            {
                shooterAccuracy = 1;
            }
            else
            {
                shooterAccuracy = accuracyFromHip;
            }

            shooterAccuracy *= standFor * 0.5f + 0.5f;
            // The recoil factor is applied before it recovers on this frame.
            shooterAccuracy *= handlingKickAccuracy;

            float weaponRecover = accuracyRecoverKick;
            if (CurrentGun)
            {
                // A held gun recovers from recoil at its Handling stat per second, in place of the
                // default rate.
                weaponRecover = CurrentGun.GetStatValue(GunStatisticsType.Handling);
            }

            handlingKickAccuracy = Mathf.MoveTowards(handlingKickAccuracy, 1, Time.deltaTime * weaponRecover);

            if (CurrentGun)
            {
                Accuracy = shooterAccuracy * CurrentGun.GetStatValue(GunStatisticsType.Accuracy);
            }
			else Accuracy = shooterAccuracy;
			// Caps the value, so even a perfect stat and stance leave the reticule target at 0.51
			// rather than 0.5.
			if (Accuracy >= 1) Accuracy = 0.99f;
		}

        /// <summary>
        /// Tweens the running blend from its current value toward 1 (enter) or 0 (leave). The lock
        /// is released and hasGunRunningPos is set only on completion, and then the optional
        /// callback runs. A request made while a transition runs is dropped, callback included.
        /// </summary>
        private void CycleGunWhileRunning(bool isRunning, Action onComplete = null)
        {
            if (!canCycleGunWhileRunning) return;

            canCycleGunWhileRunning = false;
            if (isRunning)
            {
                LeanTween.value(runningTweenHandling, 1f, RunningPositionTime).setOnUpdate(GunWhileRunning)
                    .setEase(tweenEase).setOnComplete(() =>
                    {
                        hasGunRunningPos = true;
                        canCycleGunWhileRunning = true;

                        // Restarts the bob phase for the new pose.
                        timer = 0;

                        onComplete?.Invoke();
                    });
            }
            else
            {
                LeanTween.value(runningTweenHandling, 0f, RunningPositionTime).setOnUpdate(GunWhileRunning)
                    .setEase(tweenEase).setOnComplete(() =>
                    {
                        hasGunRunningPos = false;
                        canCycleGunWhileRunning = true;

                        timer = 0;

                        onComplete?.Invoke();
                    });
            }
        }

        /// <summary>
        /// Blends the locator in world space between the lowered pose plus the gun's low offset and
        /// the gun's running offset. The rotation goes from a fixed orientation at 0 to the gun's
        /// running rotation at 1.
        /// </summary>
        private void GunWhileRunning(float f)
        {
            runningTweenHandling = f;

            var start = GunHandLow.position;
            var end = GunHandLow.position;
            if (CurrentGun)
            {
                start += transform.TransformVector(CurrentGun.GetGunHandLow);
                end += transform.TransformVector(CurrentGun.GetGunWhileRunPos);
            }

            gunLocator.position = Vector3.Lerp(start, end, f);

            // Like the position above, the rotation is only driven while a gun is held.
            if (!CurrentGun) return;
            Quaternion startEulers = Quaternion.Euler(CurrentGun.GetGunWhileRunRot);
            Quaternion endEulers = Quaternion.Euler(new Vector3(-90f, 0f,
                88f)); //this is to bring max run position short range gun straight
            gunLocator.localRotation = Quaternion.Lerp(endEulers, startEulers, f);
		}

        /// <summary>
        /// Starts an aim or lower tween over AimTime: AimGun moves the locator each frame, and
        /// GunAimed commits the state and releases the lock at the end. The call is refused while
        /// another aim, lowering or raising change holds the lock.
        /// </summary>
        private void CycleAimGun()
        {
			Debug.Log($"Aiming gun: {!isGunAimed}");
			if (!canCycleAim) return;

			RuntimeManager.PlayOneShot("event:/Guns/ZoomGun");

            canCycleAim = false;
            if (isGunAimed)
            {
                // Lowering raises OnGunLowered when it starts and again in GunAimed(false) when it
                // ends.
                OnGunLowered.Invoke();

                aimingTweenID = LeanTween.value(1, 0, AimTime).setOnUpdate(AimGun).setEase(tweenEase).setOnComplete(() =>
                {
                    GunAimed(false);
                }).id;
            }
            else
            {
                // The animator enters its aimed state before the raise begins, and GunAimed
                // repeats the call on completion.
                CurrentGun.mAnimCtrl.AimGun(true);
                aimingTweenID = LeanTween.value(0, 1, AimTime).setOnUpdate(AimGun).setEase(tweenEase).setOnComplete(() =>
                {
                    GunAimed(true);
                }).id;
            }
        }

        /// <summary>
        /// Casts two rays. The first, against BlockShooting alone, asks whether any such object is
        /// within range; the second, against BlockShooting and Default, finds the nearest hit. The
        /// gun lowers only when that nearest hit is on BlockShooting, so a Default object in front
        /// of it prevents lowering. Lowering and raising are skipped in the running pose, but the
        /// cursor flag still changes.
        /// </summary>
        public void BlockingShooting()
        {
            if (DEBUG)
            {
                Debug.DrawRay(transform.position, transform.forward * blockShootingDistance, Color.red);
            }

            if (Physics.Raycast(transform.position, transform.forward, blockShootingDistance, LowerGunMask))
            {
                if (Physics.Raycast(transform.position, transform.forward, out hit, blockShootingDistance,
                    (int) blockingShootingLayer))
                {
                    // On entering, the cursor switch happens once per entry, and the gun lowers
                    // only outside the running pose.
                    if (hit.collider.gameObject.layer == (int) LowerGunLayer && !isGunLowered)
                    {
                        if (!cursorGunLowering)
                        {
                            OnGunLoweringArea.Invoke();
                            cursorGunLowering = true;
                        }

                        if (!isRunningPos && CurrentGun)
                        {
                            CurrentGun.mAnimCtrl.LoweredGun(true);
                            isGunLowered = true;
                            CycleGunLowered(true);
                        }
                    }
                    else if (hit.collider.gameObject.layer != (int) LowerGunLayer && isGunLowered)
                    {
                        // The nearest hit is now a Default object, so the view leaves the lowering
                        // area and the gun is raised.
                        cursorGunLowering = false;
                        if (!isRunningPos)
                        {
                            isGunLowered = false;
                            CycleGunLowered(false);
                        }
                    }
                }
            }
            else
            {
                // Nothing on BlockShooting is within range, so the area flag is cleared and the
                // gun is raised if it was lowered.
                if (cursorGunLowering)
                {
                    cursorGunLowering = false;
                    if (isGunLowered && !isRunningPos)
                    {
                        isGunLowered = false;
                        CycleGunLowered(false);
                    }
                }
            }
        }

        /// <summary>
        /// First cancels any running aim, lowering or raising tween, because all of them write the
        /// locator or the aim progress. Each new tween starts from the last tween value, so an
        /// interrupted move continues from the current pose.
        /// </summary>
        public void CycleGunLowered(bool enter)
        {
            if (!CurrentGun) return;

            if (LeanTween.isTweening(aimingTweenID))
            {
                LeanTween.cancel(aimingTweenID);
            }

            if (LeanTween.isTweening(gunLowTweenID))
            {
                LeanTween.cancel(gunLowTweenID);
            }

            if (LeanTween.isTweening(gunUpTweenID))
            {
                LeanTween.cancel(gunUpTweenID);
            }

            if (enter)
            {
                // A gun that is aimed, or in the middle of an aim change, first drops aim over
                // half of AimTime and then lowers over 0.25 s.
                if (isGunAimed || !canCycleAim)
                {
                    canCycleAim = false;
                    gunLowTweenID = LeanTween.value(aimTweenHandling, 0, AimTime / 2f).setOnUpdate(AimGun)
                        .setEase(tweenEase).setOnComplete(() =>
                        {
                            OnGunLowered.Invoke();

                            GunAimed(false);
                            gunLowTweenID = LeanTween.value(loweredTweenHandling, 1, 0.25f).setOnUpdate((float f) =>
                            {
                                CurrentGun.mAnimCtrl.LowerGun(f);

                                loweredTweenHandling = f;
                            }).id;
                        }).id;
                }
                else
                {
                    gunLowTweenID = LeanTween.value(loweredTweenHandling, 1, 0.25f).setOnUpdate((float f) =>
                    {
                        CurrentGun.mAnimCtrl.LowerGun(f);

                        loweredTweenHandling = f;
                    }).id;
                }
            }
            else
            {
                // Raising holds the aim lock. On completion the lock is still false unless
                // GunAimed ran in the meantime, so the condition is normally true: aim progress
                // makes a short drop to 0, and then GunAimed(false) releases the lock.
                canCycleAim = false;
                gunUpTweenID = LeanTween.value(loweredTweenHandling, 0, 0.2f).setOnUpdate((float f) =>
                {
                    CurrentGun.mAnimCtrl.LowerGun(f);

                    loweredTweenHandling = f;
                }).setOnComplete(() =>
                {
                    CurrentGun.mAnimCtrl.LoweredGun(false);

                    if (isGunAimed || !canCycleAim)
                    {
                        LeanTween.value(aimTweenHandling, 0, AimTime / 3f).setOnUpdate(AimGun).setEase(tweenEase)
                            .setOnComplete(() => { GunAimed(false); });
                    }
                }).id;
            }
        }

        /// <summary>
        /// Commits the end of an aim change: it sets the flag, snaps progress to 0 or 1, releases
        /// the aim lock and restarts the bob. The navigation hints are requested again because
        /// their content depends on isGunAimed.
        /// </summary>
        private void GunAimed(bool aimed)
        {
            isGunAimed = aimed;
            GunAimStatus = aimed ? 1 : 0;

            canCycleAim = true;

            timer = 0f;

            if (CurrentGun)
            {
                CurrentGun.mAnimCtrl.AimGun(aimed);
                ManageEvents.RequestNavigation.Invoke(GunNavigationHelp(CurrentGun));
            }

            if (aimed) OnGunAimed.Invoke();
            else
            {
                OnGunLowered.Invoke();
            }
        }

        /// <summary>
        /// Tween callback for aim progress f in 0..1. It positions the locator between the lowered
        /// and aimed anchors in world space and sends the same value as both the minimum and the
        /// maximum FoV, which fixes the FoV. Example: FoVs of 60 and 30 at f = 0.5 give 45.
        /// </summary>
        private void AimGun(float f)
        {
            aimTweenHandling = f;
            GunAimStatus = f;

            var aimedFrom = GunHandAimed.position;
            var loweredFrom = GunHandLow.position;
            if (CurrentGun)
            {
                loweredFrom += transform.TransformVector(CurrentGun.GetGunHandLow);
            }

            gunLocator.position = Vector3.Lerp(loweredFrom, aimedFrom, f);
            gunLocator.rotation = Quaternion.Lerp(GunHandLow.rotation, GunHandAimed.rotation, f);

            f = Mathf.Lerp(FoVLow, FoVAimed, f);
            ManageEvents.SetMinFov.Invoke(f);
            ManageEvents.SetMaxFov.Invoke(f);
        }

        /// <summary>
        /// Points the aimed anchor at sight setting i. The locator is moved here only when fully
        /// aimed, because a running aim tween reads the new anchor on its own.
        /// </summary>
        public void SetRangeMode(int i)
        {
            GunHandAimed.localEulerAngles = CurrentGun.GetAimRotation(i);
            GunHandAimed.localPosition = CurrentGun.GetAimPosition(i);

            if (isGunAimed && canCycleAim)
            {
                LeanTween.moveLocal(gunLocator.gameObject, CurrentGun.GetAimPosition(i), 0.1f);

                gunLocator.localEulerAngles = CurrentGun.GetAimRotation(i);
            }
        }

        /// <summary>
        /// Steps scopeRange within the scope's distance settings, announces the resulting distance
        /// id and rotates the scope camera over 0.15 s. At either end the index stays where it is,
        /// but the event and the rotation still run; with 3 settings at index 2, an increase keeps
        /// 2. The call is refused while the previous rotation runs.
        /// </summary>
        public void CycleScopeRange(bool rangeIncrease)
        {
            Debug.Log($"Cycle scope range, increasing: {rangeIncrease}. Can cycle: {canCycleRange}.");
            if (canCycleRange)
            {
                var stats = CurrentGun.mTemplate.GunStats;
                int propertyIndex = stats.GetOpticPropertyIndex(CurrentGun.Optics.PortTemplate, CurrentGun.Optics.mGroup);
                // If there is no property for this optic, or it has no settings, everything stays
                // unchanged.
                if (propertyIndex < 0 || stats.ScopeProperties[propertyIndex].ScopeDistancesSettings.Count() == 0)
                {
                    return;
                }

                if (rangeIncrease && scopeRange < stats.ScopeProperties[propertyIndex].ScopeDistancesSettings.Count() - 1)
                {
                    scopeRange++;
                }
                else if (!rangeIncrease && scopeRange > 0)
                {
                    scopeRange--;
                }
                

                ManageEvents.OnChangeDistanceRange.Invoke(
                    stats.ScopeProperties[propertyIndex].ScopeDistancesSettings[scopeRange].DistanceID);

                LeanTween.rotateLocal(CurrentGun.Optics.ScopeCameraTransform.gameObject,
                    CurrentGun.GetScopeRotation(scopeRange), 0.15f).setOnComplete(() => { canCycleRange = true; });

                canCycleRange = false;
            }
        }

        /// <summary>
        /// The reflex counterpart of the scope cycle. It also re-aims the aimed anchor for the new
        /// index and, when aimed, rotates the locator over 0.07 s. An increase at the last setting
        /// returns without any event: with 3 settings at index 2, an increase returns and a
        /// decrease goes to 1.
        /// </summary>
        public void CycleKolimatorRange(bool rangeIncrease)
        {
            if (canCycleRange)
            {
                Stats stats = CurrentGun.mTemplate.GunStats;
                int propertyIndex = stats.GetOpticPropertyIndex(CurrentGun.Optics.PortTemplate, CurrentGun.Optics.mGroup);
                if (propertyIndex < 0 || stats.KolimatorProperties[propertyIndex].KolimatorDistancesSettings.Count() == 0)
                {
                    return;
                }

                if (rangeIncrease &&
                    scopeRange < stats.KolimatorProperties[propertyIndex].KolimatorDistancesSettings.Count() - 1)
                {
                    scopeRange++;
                }
                else if (!rangeIncrease && scopeRange > 0)
                {
                    scopeRange--;
                }
                else if (scopeRange == stats.KolimatorProperties[propertyIndex].KolimatorDistancesSettings.Count() - 1)
                {
                    return;
                }

                ManageEvents.OnChangeDistanceRange.Invoke(stats
                    .KolimatorProperties[propertyIndex].KolimatorDistancesSettings[scopeRange].DistanceID);

                Vector3 rotation = CurrentGun.GetAimRotation(scopeRange);
                GunHandAimed.localEulerAngles = rotation;
                if (isGunAimed)
                {
                    LeanTween.rotateLocal(gunLocator.gameObject, rotation, 0.07f);
                }

                LeanTween.rotateLocal(CurrentGun.Optics.ScopeCameraTransform.gameObject,
                    CurrentGun.GetKolimatorRotation(scopeRange), 0.05f).setOnComplete(() => { canCycleRange = true; });

                canCycleRange = false;
            }
        }

        /// <summary>
        /// Draws a gun found in the carried container. It returns true whenever a gun is found,
        /// even if DrawGun then refuses the change.
        /// </summary>
        public bool TryDrawGunFromHand()
        {
            Debug.Log("User tries to draw gun from hand");
            Container container = Player.INSTANCE.CarriedItem as Container;
            Gun g = null;
            if (container) g = container.GetComponentInContained<Gun>();

            if (g)
            {
                DrawGun(g);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hands the gun to a test: this controller is disabled and CurrentGun is set directly,
        /// with no parenting, no cursors and no draw sequence.
        /// </summary>
        public void TestGun(Gun g)
        {
            Debug.Log($"{this} test gun: {g}");
            enabled = false;
            CurrentGun = g;
            CurrentGun.mAnimCtrl.mAnimator.enabled = true; // animator disabled by default
            CurrentGun.mAnimCtrl.SetTest(true);
        }

        /// <summary>
        /// Ends a test: it disables the gun's animator and controller, empties its ammo and test
        /// actions, and clears CurrentGun.
        /// </summary>
        public void FinishedTest()
        {
            enabled = false; // utility class disable
            CurrentGun.mAnimCtrl.SetTest(false);
            CurrentGun.mAnimCtrl.SetAmmo(0);
            CurrentGun.mAnimCtrl.enabled = false;
            CurrentGun.mAnimCtrl.mAnimator.enabled = false;
            CurrentGun.PartsWithTestActions.Clear();
            CurrentGun = null;
        }

        /// <summary>
        /// Draws the gun inside a container. When there is no gun, it sends -1 as both FoV limits,
        /// the same values HolsterGun sends.
        /// </summary>
        public void DrawGun(Container c)
        {
			Debug.Log($"Draw gun from: {c}, now in hand: {CurrentGun}");

			Gun g = null;
			if (c != null) g = c.GetComponentInContained<Gun>();

			if (g)
			{
                // Captured before the draw: if a free aim lock becomes taken, DrawGun has started
                // lowering the aimed gun and will finish the draw later.
                bool couldDraw = canCycleAim;
                DrawGun(g);
                // The container is hidden once its gun is drawn, or when the draw waits for the
                // aimed gun to be lowered; a refused draw leaves it.
                if (CurrentGun == g || couldDraw && !canCycleAim) c.gameObject.SetActive(false);
			}
            else
			{
                Debug.Log($"Draw gun, but no gun to draw: {g}");
                ManageEvents.SetMinFov.Invoke(-1);
                ManageEvents.SetMaxFov.Invoke(-1);
            }
        }

        /// <summary>
        /// Refused for the gun already held, during an aim change, or while the held gun's animator
        /// is not in Idle or TemporaryIdle. An aimed gun is first lowered over AimTime, and the
        /// draw is retried from the completion callback after GunAimed has released the aim lock.
        /// </summary>
        public void DrawGun(Gun g)
        {
            if (g == CurrentGun)
            {
                Debug.Log("Trying to draw gun that is alread drawn.");
                return;
            }

            if (!canCycleAim)
            {
                Debug.Log("Can't change gun while aim cycle");
                return;
            }

            if (CurrentGun && !CurrentGun.mAnimCtrl.ActualAnmiationStateCheck("Idle", "TemporaryIdle"))
            {
                Debug.Log("Trying to change gun while animation is playing");
                return;
            }

            if (isGunAimed)
            {
                canCycleAim = false;
                aimingTweenID = LeanTween.value(1, 0, AimTime).setOnUpdate(AimGun).setEase(tweenEase).setOnComplete(() =>
                {
                    GunAimed(false);
                    DrawGun(g);
                }).id;
                return;
            }
            
            Debug.Log($"Combat, drawing gun: {g}");
            ManageEvents.SelectGunDisplay.Invoke(g);

            // Re-enables the controller, which TestGun and FinishedTest leave disabled, and resets
            // the pose state for the new gun.
            enabled = true;
            isGunAimed = false;
            isGunLowered = false;
            loweredTweenHandling = 0f;

            GunHandAimed.localEulerAngles = g.GetAimRotation(0);
            GunHandAimed.localPosition = g.GetAimPosition(0);

            // HolsterGun clears CurrentGun, so the branch below runs for a gun switch as well as
            // for a first draw.
            if (CurrentGun)
            {
                HolsterGun();
            }

            if (CurrentGun == null)
            {
                Player.INSTANCE.ClearItem(false);

                g.gameObject.SetActive(true);
                // The gun is parented to the locator, so every pose tween moves it.
                g.transform.SetParent(gunLocator);
                g.transform.position = gunLocator.position;
                g.transform.localRotation = Quaternion.Euler(Vector3.zero);

                Debug.Log($"Combat, initializing: {g}, {g.mAnimCtrl}");

                ManageEvents.RequestNavigation.Invoke(GunNavigationHelp(g));
                CurrentGun = g;
                g.mAnimCtrl.enabled = true;
                g.mAnimCtrl.mAnimator.enabled = true;
                g.mAnimCtrl.SetTest(false);
                g.ActivateAttachments(true);
                g.SetShadowCasting(false);

                if (g.Optics)
                {
                    UpdateAimingPosition(g.Optics);
                }

                // Snaps the locator to the lowered pose and the FoV to FoVLow.
                AimGun(0f);

                // Old reservations are withdrawn before OnGunDrawn submits all three again.
                ResetCursorReservations();

                OnGunDrawn.Invoke();

                // When the REMOVE_SAFETY setting is 1, a gun on Safe is cycled once to its next
                // mode.
                if (Settings.REMOVE_SAFETY == 1 && g.mAnimCtrl.mFireMode == FireMode.Safe)
                    g.mAnimCtrl.CycleFireMode();

                // Quest activation is skipped inside a shooting-range mini game and at the
                // customization table.
                if (!ShootingRange.IS_IN_MINI_GAME &&
                    !Workspaces.CustomizationTableShootingRange.IS_PLAYER_ATTACHED)
                {
                    Quest.ACTIVATE_QUEST(CurrentGun.mQuest);
                    ManageEvents.QuestRestored?.Invoke(Quest.CURRENT_QUEST);
                }
            }
            else
            {
                Debug.LogError($"{this} can't have 2 guns drawn at once!");
            }
        }

        /// <summary>
        /// Drops aim at once without a tween, resets the FoV limits to -1, detaches the gun while
        /// keeping its world pose, and deactivates it together with its attachments and animator.
        /// On this path OnGunLowered fires twice, once here and once in GunAimed.
        /// </summary>
        public void HolsterGun()
        {
            if (CurrentGun == null)
            {
                Debug.LogError("Holster null gun?");
                return;
            }

            Debug.Log($"Combat, holstering gun: {CurrentGun}.");
            Gun prevGun = CurrentGun;
            if (isGunAimed)
            {
                OnGunLowered.Invoke();
                GunAimed(false);
            }

            ManageEvents.SetMinFov.Invoke(-1f);
            ManageEvents.SetMaxFov.Invoke(-1f);

            CurrentGun = null;

            if (prevGun == null) return;

            prevGun.transform.SetParent(null, true);
            prevGun.mAnimCtrl.SafetyNotification(false);
            prevGun.mAnimCtrl.ReloadNotification(false);
            prevGun.mAnimCtrl.enabled = false;
            prevGun.mAnimCtrl.mAnimator.enabled = false;
            prevGun.gameObject.SetActive(false);
            prevGun.ActivateAttachments(false);
            
            OnGunHolstered.Invoke();
        }

        /// <summary>
        /// Holsters and then draws the same gun again. After holstering, CurrentGun is null, so the
        /// already-drawn check does not refuse it.
        /// </summary>
        public void RedrawGun()
        {
            Gun g = CurrentGun;
            Debug.Log($"Re-draw gun: {g}.");
            if (g == null) return;

            HolsterGun();
            DrawGun(g);
        }

        /// <summary>
        /// Called for each shot: lowers the recoil factor by the gun's KickToAccuracy, clamped to
        /// 0..1. Example: 1 with a kick of 0.3 becomes 0.7, which then recovers at the Handling
        /// rate per second.
        /// </summary>
        public void GunWasFired()
        {
            if (CurrentGun == null)
            {
                Debug.LogError("Gun was Fired by no current gun?");
                return;
            }

            handlingKickAccuracy = Mathf.Clamp01(handlingKickAccuracy - gunStats.KickToAccuracy);
        }

        /// <summary>
        /// Drops only the reference; the gun object, its parenting and the events are left
        /// unchanged.
        /// </summary>
        public void ResetGun()
        {
            CurrentGun = null;
        }

        /// <summary>
        /// Null when no gun is held.
        /// </summary>
        private Stats gunStats
        {
            get
            {
                if (CurrentGun == null) return null;
                return CurrentGun.mTemplate.GunStats;
            }
        }

        /// <summary>
        /// Plain-text help listing the control keys. The scope zoom hint is added only while aimed
        /// with a configuration that contains Scope_Luneta1.
        /// </summary>
        public string GetInfo
        {
            get
            {
                StringBuilder info = new StringBuilder($"<sprite index=1> LMB to fire, R to reload, T to unblock.");
                if (CurrentGun)
                {
                    info.Append(
                        $"\nMode: {CurrentGun.mAnimCtrl.mFireMode} F to cycle fire selector.\nHolding: {CurrentGun}.");
                    info.Append($"\nMouseScrollClick to aim");
                    if (isGunAimed)
                    {
                        if (CurrentGun.AtConfiguration.Contains(AtTemplate.Scope_Luneta1))
                        {
                            info.Append($" ZX to change zoom on scope");
                        }

                        info.Append($"\nSights ranged to: {SightsRangeSetTo}m");
                    }
                }

                return info.ToString();
            }
        }

        /// <summary>
        /// Localization keys and parameters for the in-hand info: fire mode, gun and sight distance
        /// are passed as parameters, and the zoom and sights keys are added only while aimed.
        /// </summary>
        public LocalizeConfig GetInHandInfo
        {
            get
            {
                List<string> localization = new List<string>();
                List<I2.Loc.LocalizationParamsManager.ParamValue> localizationParams =
                    new List<I2.Loc.LocalizationParamsManager.ParamValue>();

                localization.Add("GunsData/HOLDING_GUN");
                if (CurrentGun)
                {
                    localization.Add("GunsData/HOLDING_GUN_MODE");
                    localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {
                        Name = "FIRE_MODE",
                        Value = CurrentGun.mAnimCtrl.mFireMode.ToString()
                    });
                    localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {
                        Name = "GUN",
                        Value = CurrentGun.ToString()
                    });
                    localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
                    {
                        Name = "RANGE",
                        Value = SightsRangeSetTo.ToString()
                    });

                    if (isGunAimed)
                    {
                        if (CurrentGun.AtConfiguration.Contains(AtTemplate.Scope_Luneta1))
                        {
                            localization.Add("GunsData/HOLDING_GUN_ZOOM");
                        }

                        localization.Add("GunsData/HOLDING_GUN_SIGHTS");
                    }
                }

                LocalizeConfig config = new LocalizeConfig(localization);
                config.localizationParams.AddRange(localizationParams);
                return config;
            }
        }

        /// <summary>
        /// Builds the key hints for gun g: the distance, zoom and breath hints appear only while
        /// aimed, and the fire selector and aim hints appear in every case. The predicate of the
        /// returned request keeps it valid only while g is held, and for the aimed version only
        /// while still aimed, so GunAimed sends a fresh request on each aim change.
        /// </summary>
        private UserInterface.NavigationRequest GunNavigationHelp(Gun g)
        {
            Debug.Log($"Gun navigation request help for {g}");
            List<UserInterface.KeyDisplayData> requests = new List<UserInterface.KeyDisplayData>();

            if (g.mTemplate.GunStats.IronSightsProperties.Count > 1 && isGunAimed)
            {
                requests.Add(UserInterface.KeyDisplayData.SET_DISTANCE);
            }

            if (g.Optics && g.Optics.mGroup == AttGroup.Scope && isGunAimed)
            {
                requests.Add(UserInterface.KeyDisplayData.ZOOM_SCOPE);
            }

            if (isGunAimed)
            {
                requests.Add(UserInterface.KeyDisplayData.HOLD_BREATH);
            }

            requests.Add(UserInterface.KeyDisplayData.CYCLE_FIRE_SEL);
            requests.Add(UserInterface.KeyDisplayData.AIM);

            if (isGunAimed)
            {
                return new UserInterface.NavigationRequest(() => CurrentGun == g && isGunAimed, requests, 1600);
            }

            return new UserInterface.NavigationRequest(() => CurrentGun == g, requests, 1500);
        }
    }
}
