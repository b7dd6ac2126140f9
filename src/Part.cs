/*
 * Represents one part of a gun as a MonoBehaviour in a tree of parts taken from the transform
 * hierarchy. Its visible mesh (mMesh) can leave its logical transform and be tweened between the
 * assembled pose, an extraction point and a table locator. Player input goes to an IPartBoss,
 * which decides what happens. Update redraws the outline every frame from the quest phase or from
 * a one-frame highlight request. Disassembly runs Disassemble, then minor elements,
 * DisassembleMove and Move; assembly runs Assemble, AssembleMove, TryAttach, minor elements and
 * AttachImmediate, and either can be cancelled through Player's cancel reservation.
 * RemoveFirst/InsertFirst order the operations, and RestoreDataFromSave rebuilds state from a
 * SavePart.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Controllers;
using BlendTools;
using FMODUnity;
using Save;

/// <summary>
/// Lifecycle of a part. Assembled means the mesh sits under its parent's mesh, InTransit covers a
/// running Move or Assemble, OnTable is the end state of Move and PutOnTableImmediate, and Removed
/// hides the mesh. NotSet makes OnClick, OnGrab and OnScan refuse input. InInteraction and NotSet
/// become OnTable when a save is restored.
/// </summary>
public enum StatusOfPart
{
    NotSet,
    Assembled,
    InTransit,
    OnTable,
    InInteraction,
    Removed
}

/// <summary>
/// Ordering between parts is delegated entirely to InfoOnPart.CompareTo on mInfo.
/// </summary>
public class Part : MonoBehaviour, IComparable<Part>
{
    /// <summary>
    /// One-frame highlight request used only in phases that Update does not colour directly. Update
    /// resets it to normal at the end of every frame, so a Flash call must repeat each frame to
    /// keep its outline.
    /// </summary>
    private enum Highlight
    {
        normal,
        highlighted,
        bad,
        locked,
        active,
        unmounted
    }

    /// <summary>
    /// A single Press instance shared by every OnPress call on this part; its BeingPressed result
    /// is what the boss receives.
    /// </summary>
    private Press mOnBeingPressed = new Press(0.33f);

    public Gun mGun;
    public InfoOnPart mInfo;
    /// <summary>
    /// The controller currently in charge of this part. While it is null, OnPress, OnClick, OnGrab
    /// and OnScan all return false.
    /// </summary>
    public IPartBoss mBoss { get; set; }

    // Part structure
    public bool IsRootPart; // true for body part of a gun
    /// <summary>
    /// Parts that must be not assembled, or have an inactive mesh, before this part can be
    /// disassembled. Awake mirrors each entry into that part's InsertFirst.
    /// </summary>
    public List<Part> RemoveFirst = new List<Part>();
    /// <summary>
    /// Not serialized; built at runtime by the Awake of every part that lists this one in its
    /// RemoveFirst. It therefore holds the parts that must be assembled before this one can be
    /// inserted.
    /// </summary>
    [NonSerialized]
    public List<Part> InsertFirst = new List<Part>();
    public List<Port> PortsForAttachments = new List<Port>(); // for ports that belong to THIS part, mountable on subparts
    public Transform locatorAssembled;
    /// <summary>
    /// Chosen each time it is read from the assembly table's exploded flag. A part moved while the
    /// table is exploded goes to locatorExploaded, otherwise to locatorOnTable.
    /// </summary>
    public Transform locatorDisassembled 
    { 
        get 
        {   
            if (Workspaces.AssemblyTable.EXPLOADED) return locatorExploaded;
            else return locatorOnTable; 
        }
    }
    public Transform locatorOnTable;
    public Transform locatorExploaded;
    public Transform locatorExtraction;
    public MeshOfPart mMesh;
    /// <summary>
    /// Parts start Assembled; RestoreDataFromSave and the Immediate methods overwrite this.
    /// </summary>
    public StatusOfPart mStatus = StatusOfPart.Assembled; // initial part status
    public List<MinorElement> mMinorElements = new List<MinorElement>();
    public List<MinorRemove> mMinorRemoves = new List<MinorRemove>();
    /// <summary>
    /// When true, minor elements are worked one at a time: list order for disassembly, reverse
    /// order for assembly. When false, all of them are activated at once and the part waits until
    /// none is active.
    /// </summary>
    public bool MinorElementsAreSequencial = false;

    // Damages
    [NonSerialized]
    public Damage mDamage;
    /// <summary>
    /// Not serialized and true by default. On load it is set to true only for parts on the table or
    /// flagged hasToBeDisassembled.
    /// </summary>
    [NonSerialized]
    public bool CanBeDisassembled = true;
    public bool HasToBeDisassembled = true;
    public Dictionary<ExtraProperty, Fault> Faults
    {
        get { return mInfo.Faults; }
    }

    /// <summary>
    /// True whenever the REQUIRE_PART_ACCESS setting is off; otherwise the template decides.
    /// </summary>
    public bool CanDisassembleOnTable
    {
        get { return !Settings.REQUIRE_PART_ACCESS || mTemplate.CanBeDisassembledOnTable; }
    }

    public Helpers.TweenSequence disassemblyTween;
    public List<Renderer> renderersToPaint = new List<Renderer>();

    public SpecificSubstance RequiredSubstance;
    /// <summary>
    /// Passed to CreateBlendMaterial.SET_WEATHERING every time SetMaterialToInfo rebuilds the
    /// material.
    /// </summary>
    public float PaintWeathering = 0;

    public bool IsOiled { get; private set; }

    Highlight mHighlight = Highlight.normal;

    /// <summary>
    /// Set in Awake. A root part points to itself, so walks through parentPart stop or repeat at
    /// the root instead of reaching null.
    /// </summary>
    private Part parentPart;
    /// <summary>
    /// Handle of the running minor-element coroutine, so CancelDisassemble and CancelAttach can
    /// stop it.
    /// </summary>
    private Coroutine attachOrDisassemble { get; set; }
    /// <summary>
    /// Set by Move when the target locator has an OriginToBounds. Focus aims at this locator
    /// instead of the mesh when the caller allows an override.
    /// </summary>
    private Transform focusOverride { get; set; }
    private int emissionID;

    /// <summary>
    /// Speed cap for moves while the assembly table is the workspace. A 0.9 distance gives 0.9 /
    /// 0.6 = 1.5 s even when 0.5 s is requested, and the longer of the two times wins.
    /// </summary>
    private static float MoveOnTableMaxSpeed = 0.6f;
    /// <summary>
    /// Callback run when an assembly or disassembly is cancelled; set by CancelPartOperation or by
    /// the minor-element coroutines.
    /// </summary>
    Action onCancelPartAction = null;

    /// <summary>
    /// The InsertFirst lists are complete only after the Awake of every part has run. A non-root
    /// part needs a Part on its transform parent, or parentPart stays null.
    /// </summary>
    private void Awake()
    {
        foreach (Part part in RemoveFirst)
        {
            part.InsertFirst.Add(this);
        }

        if (!IsRootPart)
            parentPart = transform.parent.GetComponent<Part>();
        else
            parentPart = transform.GetComponent<Part>();

        // The shader property ID is cached once so BlinkMaterial can set the emission colour every
        // tween update without a string lookup.
        emissionID = Shader.PropertyToID("_EmissionColor");
        // Every part starts oiled; SetNotOiled, often called from a save restore, clears this.
        IsOiled = true;
    }

    void Start()
    {
        // Runs after all Awake calls, so faults are seeded from the gun's quest once the part tree
        // is linked.
        mInfo.SetFaults(mGun.mQuest, false);
    }

    /// <summary>
    /// Outside any workspace every outline is cleared. The DumpToConfig, Procurement, RemoveModify
    /// and Maintenance phases colour the part from its own state and ignore mHighlight. The
    /// remaining phases use the highlight requested during this frame.
    /// </summary>
    void Update()
    {
        if (Player.INSTANCE.CurrentWorkspace != null)
        {
            if (Quest.CURRENT_PHASE == Phase.DumpToConfig)
            {
                // Parts to dump get the damaged outline and parts to replace get the fix outline;
                // a part in both collections shows as damaged, because the dump check comes first.
                if (mGun.NeedToDumpParts.Contains(this))
                    mMesh.Highlight(true, EPOOutline.Outlinable.OutlineType.outlinePartDamaged);
                else if (mGun.NeedToReplaceParts.ContainsValue(this))
                    mMesh.Highlight(true, EPOOutline.Outlinable.OutlineType.outlinePartFix);
                else
                    mMesh.Highlight(false, EPOOutline.Outlinable.OutlineType.outlineNeutral);
            }
            else if (Quest.CURRENT_PHASE == Phase.Procurement)
            {
                // A broken or removed part shows the active outline when the inventory holds a
                // part with the same template, and the damaged outline when it does not. A part
                // that is intact but not good shows the fix outline.
                if (IsBroken || mStatus == StatusOfPart.Removed)
                {
                    if (Inventory.GET_PART(mTemplate) != null)
                        mMesh.Highlight(true, EPOOutline.Outlinable.OutlineType.outlinePartActive);
                    else
                        mMesh.Highlight(true, EPOOutline.Outlinable.OutlineType.outlinePartDamaged);
                }
                else if (!IsGood)
                    mMesh.Highlight(true, EPOOutline.Outlinable.OutlineType.outlinePartFix);
                else
                    mMesh.Highlight(false, EPOOutline.Outlinable.OutlineType.outlineNeutral);
            }
            else if (Quest.CURRENT_PHASE == Phase.RemoveModify)
            {
                if (IsBroken || mStatus == StatusOfPart.Removed)
                    mMesh.Highlight(true, EPOOutline.Outlinable.OutlineType.outlinePartDamaged);
                else if (!IsGood)
                    mMesh.Highlight(true, EPOOutline.Outlinable.OutlineType.outlinePartFix);
                else
                    mMesh.Highlight(false, EPOOutline.Outlinable.OutlineType.outlineNeutral);
            }
            else if (Quest.CURRENT_PHASE == Phase.Maintenance)
            {
                // Unoiled parts get the fix outline. Oiled parts pass false as the third argument,
                // which HighlightPartAndMinors otherwise sets only for the unmounted case.
                if (IsOiled)
                    mMesh.Highlight(false, EPOOutline.Outlinable.OutlineType.outlineNeutral, false);
                else
                    mMesh.Highlight(true, EPOOutline.Outlinable.OutlineType.outlinePartFix);
            }
            else
            {
                // Highlighted and active map to the same active outline; locked and bad share the
                // blocked outline. Unmounted also uses blocked, but with outlining of both the
                // part and its minors disallowed.
                switch (mHighlight)
                {
                    case Highlight.highlighted:
                        HighlightPartAndMinors(true, EPOOutline.Outlinable.OutlineType.outlinePartActive);
                        break;
                    case Highlight.locked:
                        HighlightPartAndMinors(true, EPOOutline.Outlinable.OutlineType.outlinePartBlocked);
                        break;
                    case Highlight.unmounted:
                        HighlightPartAndMinors(true, EPOOutline.Outlinable.OutlineType.outlinePartBlocked, false, false); //movement blocking
                        break;
                    case Highlight.bad:
                        HighlightPartAndMinors(true, EPOOutline.Outlinable.OutlineType.outlinePartBlocked);
                        break;
                    case Highlight.active:
                        HighlightPartAndMinors(true, EPOOutline.Outlinable.OutlineType.outlinePartActive);
                        break;
                    default:
                        HighlightPartAndMinors(false, EPOOutline.Outlinable.OutlineType.outlineNeutral);
                        break;
                }
            }
        }
        else
        {
            HighlightPartAndMinors(false, EPOOutline.Outlinable.OutlineType.outlineNeutral);
        }
        // Clearing the request here is what makes every Flash call last a single frame.
        mHighlight = Highlight.normal;
    }

    /// <summary>
    /// Applies one outline state to the part mesh and to each minor element; the two allow flags
    /// are passed separately to the mesh and to the minors.
    /// </summary>
    void HighlightPartAndMinors(bool highlight, EPOOutline.Outlinable.OutlineType outlineType, bool allowOutlinePart = true, bool allowOutlineMinor = true)
    {
        mMesh.Highlight(highlight, outlineType, allowOutlinePart);
        for (int i = 0; i < mMinorElements.Count; i++)
        {
            mMinorElements[i].Highlight(highlight, outlineType, allowOutlineMinor);
        }
    }

    #region Flashes

    /// <summary>
    /// Refused while Player transitions are blocked, for example during a Move. The boss must first
    /// accept the press; the id is passed to the shared Press, and its float result is passed on to
    /// the boss.
    /// </summary>
    public bool OnPress(int id)
    {
        if (Player.TRANSITIONS_BLOCKED) return false;

        if (mBoss != null && mBoss.AcceptPress(this))
        {
            float result = mOnBeingPressed.BeingPressed(id);
            mBoss.PartPressed(this, result);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// The boss is told whether the part is active in the current phase, as computed by
    /// IsPartActive, and its answer is returned.
    /// </summary>
    public bool OnClick()
    {
        if (mBoss == null || mStatus == StatusOfPart.NotSet)
        {
            Debug.Log("Click on " + name + " but it is not interactive now!" + "\nBoss: " + mBoss + ", status: " + mStatus);
            return false;
        }
        else
            return mBoss.PartClicked(this, IsPartActive());
    }

    public bool OnGrab()
    {
        if (mBoss == null || mStatus == StatusOfPart.NotSet)
        {
            Debug.Log("Click on " + name + " but it is not interactive now!");
            return false;
        }
        else
        {
            mBoss.PartGrabbed(this);
            return true;
        }
    }

    /// <summary>
    /// Outside any workspace, scanning requests the quest info window even when the part itself is
    /// not interactive. When the cursor points at the part, the highlight is set only if the boss
    /// accepts the scan; otherwise it is set unconditionally.
    /// </summary>
    public bool OnScan(bool cursorPointing)
    {
        if (Player.INSTANCE.CurrentWorkspace == null)
            ManageEvents.RequestQuestInfoWindow.Invoke(mGun.mQuest);
        if (mBoss != null && mStatus != StatusOfPart.NotSet)
        {
            if (cursorPointing)
            {
                if (mBoss.PartScanned(this))
                {
                    mHighlight = Highlight.highlighted;
                    return true;
                }
            }
            else
            {
                mHighlight = Highlight.highlighted;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The scale tween to Vector3.one serves as a timer. Its update callback calls Flash every
    /// frame for the given time, and because Update clears mHighlight each frame, the active
    /// outline lasts only as long as the tween.
    /// </summary>
    public void FlashHighlight(float time)
    {
        LeanTween.scale(gameObject, Vector3.one, time)
                .setOnUpdate(Flash);
    }

    /// <summary>
    /// A highlighted request always wins: the other Flash methods never overwrite it, and among
    /// them the last call in a frame decides the outline.
    /// </summary>
    public void Flash(float f)
    {
        if (mHighlight != Highlight.highlighted)
            mHighlight = Highlight.active;
    }

    public void FlashBlocked()
    {
        if (mHighlight != Highlight.highlighted)
            mHighlight = Highlight.locked;
    }

    public void FlashUnmounted()
    {
        if (mHighlight != Highlight.highlighted)
            mHighlight = Highlight.unmounted;
    }

    public void FlashBadPart()
    {
        if (mHighlight != Highlight.highlighted)
            mHighlight = Highlight.bad;
    }

    /// <summary>
    /// Sets the top-priority request unconditionally, overriding any earlier flash this frame.
    /// </summary>
    public void FlashHighlighted()
    {
        mHighlight = Highlight.highlighted;
    }

    /// <summary>
    /// Same timer trick as FlashHighlight, but it requests the bad-part outline on every tween
    /// update.
    /// </summary>
    public void FlashBadPart(float time)
    {
        LeanTween.scale(gameObject, Vector3.one, time)
                .setOnUpdate((float f) => FlashBadPart());
    }

    #endregion Flashes

    #region Info

    public void SetToInfo()
    {
        SetMaterialToInfo();
    }

    public void SetToInfo(InfoOnPart i)
    {
        mInfo = i;
        SetMaterialToInfo();
    }

    /// <summary>
    /// Builds the material from mInfo and applies the weathering. It is assigned to the main
    /// renderer and to each extra renderer whose GameObject is active; inactive extra renderers
    /// keep their old material.
    /// </summary>
    public void SetMaterialToInfo()
    {
        Material material = InfoOnPart.MATERIAL_CORRECT_FOR_INFO(mInfo, this);
        CreateBlendMaterial.SET_WEATHERING(material, PaintWeathering);
        mMesh.mRenderer.material = material;
        for (int i = 0; i < renderersToPaint.Count; i++)
        {
            if (renderersToPaint[i].gameObject.activeSelf)
            {
                renderersToPaint[i].material = material;
            }
        }
    }

    /// <summary>
    /// Unregisters this part from its previous paint's partsUsing list before switching. This
    /// method does not add the part to the new paint's list.
    /// </summary>
    public void SetMaterialPaint(PaintData paint)
    {
        if (mInfo.Paint != null && mInfo.Paint.partsUsing.Count > 0 && mInfo.Paint.partsUsing.Contains(this))
            mInfo.Paint.partsUsing.Remove(this);

        mInfo.Paint = paint;
    }

    #endregion Info

    #region Movessss

    /// <summary>
    /// Returns true as soon as one feature targets this part's basic substance but requires a
    /// different specific substance; an empty list gives false.
    /// </summary>
    public bool IsRequiringSubstanceChange(List<SubstanceFeature> requiredSubstances)
    {
        foreach (SubstanceFeature required in requiredSubstances)
        {
            if (required.AffectedSubstance == mInfo.mBasicSubstance
                && required.RequiredSubstance != mInfo.mSpecificSubstance)
            {
                return true;
            }
        }
        return false;
    }

    public void Move(
    Transform locator,
    float transitionTime,
    LeanTweenType transtionTween,
    StatusOfPart finishedStatus,
    Action onComplete = null)
    {
        // From here until the tween completes, the part is InTransit and Player transitions stay
        // blocked; the completion callback restores both.
        Debug.Log(string.Format("<b>Moving</b>: {0} to: {1} for: {2}", mTemplate.PartID, locator.name, finishedStatus));

        Player.BLOCK_TRANSITIONS(this);

        mStatus = StatusOfPart.InTransit;
        // The mesh is unparented with its world pose kept, so the tween moves it in world space
        // whatever the old parent does.
        mMesh.transform.SetParent(null, true);

        // Stops any earlier tween on the mesh so two moves never fight over its position.
        LeanTween.cancel(mMesh.gameObject);

        Helpers.OriginToBounds rotator = locator.GetComponent<Helpers.OriginToBounds>();

        Transform finalTarget;
        // An OriginToBounds locator either forces its child as the target or returns a target that
        // Set computes from the mesh and renderer. In both cases the locator itself becomes the
        // focus override.
        if (rotator)
        {
            if (rotator.forceLocatorPosition)
            {
                finalTarget = rotator.Child;
            }
            else
            {
                finalTarget = rotator.Set(mMesh.transform, mMesh.mRenderer);
            }
            focusOverride = locator;
        }
        else
        {
            finalTarget = locator;
            focusOverride = null;
        }

        float finalTime;
        // Only on the assembly table is the duration stretched to respect MoveOnTableMaxSpeed; in
        // other workspaces the requested time is used as is.
        if (Player.CURRENT_WORKSPACE == Workspaces.AssemblyTable.INSTANCE)
        {            
            finalTime = Mathf.Max(Vector3.Distance(mMesh.transform.position, finalTarget.position) / MoveOnTableMaxSpeed, transitionTime);
        }
        else
        {
            finalTime = transitionTime;
        }

        // On completion the status becomes finishedStatus, the mesh is parented to the target and
        // snapped onto it, and transitions are unblocked before onComplete runs. Each update feeds
        // the mesh's current rotation into the lerp, so it closes in on the target rotation and
        // matches it at f = 1.
        LeanTween.move(mMesh.gameObject, finalTarget.position, finalTime)
            .setEase(transtionTween)
            .setOnComplete(() =>
            {
                mStatus = finishedStatus;
                mMesh.transform.SetParent(finalTarget, true);
                mMesh.transform.position = finalTarget.position;
                Player.UNBLOCK_TRANSITIONS(this);
                if (onComplete != null) onComplete();
            })
            .setOnUpdate((f) => RotateToLocator(mMesh.transform.rotation, finalTarget, f));
    }

    /// <summary>
    /// Lerps from startRot to the locator's world rotation; callers pass the current rotation, so
    /// each step moves a fraction of the way that remains.
    /// </summary>
    private void RotateToLocator(Quaternion startRot, Transform locator, float f)
    {
        mMesh.transform.rotation = Quaternion.Lerp(startRot, locator.rotation, f);
    }

    /// <summary>
    /// Local-space version used once the mesh is parented under its parent's mesh, so the target is
    /// the logical transform's local rotation.
    /// </summary>
    private void RotateToLocatorLocal(Quaternion startLocalRot, Transform locator, float f)
    {
        mMesh.transform.localRotation = Quaternion.Lerp(startLocalRot, locator.localRotation, f);
    }

    /// <summary>
    /// Zoom is PART_ZOOM times the renderer bounds' half-diagonal, capped by minZoom through
    /// Mathf.Min; a computed 80 with minZoom 60 gives 60. The camera targets focusOverride only
    /// when it exists and allowOverride is true.
    /// </summary>
    public void Focus(float time, bool allowOverride, float minZoom)
    {
        float zoom = Settings.PART_ZOOM;
        Bounds b = mMesh.mRenderer.bounds;
        zoom = zoom * b.extents.magnitude;
        zoom = Mathf.Min(minZoom, zoom);
        Transform focusTarget;
        if (focusOverride && allowOverride)
            focusTarget = focusOverride;
        else
            focusTarget = mMesh.transform;
        
        ManageEvents.CameraFocusEvent.Invoke(focusTarget, zoom, time);
        Debug.Log(string.Format("Zooming on part: {0} zoom: {1} time: {2}. Allow override: {3} t: {4}.", name, zoom, time, allowOverride, focusTarget));
    }

    /// <summary>
    /// Shorthand that uses 60 as the zoom cap.
    /// </summary>
    public void Focus(float time = 0, bool allowOverride = true)
    {
        Focus(time, allowOverride, 60f);
    }

    public void CancelPartOperation(Action onCancel)
    {

        if(mStatus != StatusOfPart.OnTable)
        {
            onCancelPartAction = null;
        }

        // The callback is stored before the phase-specific cancel runs, because CancelDisassemble
        // invokes it right away and CancelAttach invokes it after its move back.
        onCancelPartAction = onCancel;

        Phase phase = Quest.CURRENT_PHASE;

        // Only Disassembly and Assembly have a cancel path. Each one also drops the matching
        // reservation that the minor-element coroutine registered with Player; other phases only
        // store the callback.
        switch (phase)
        {
            case Phase.Disassembly:
                CancelDisassemble();
                Player.REMOVE_RESERVATION_FOR_CANCEL(CancelDisassemble);
                break;
            case Phase.Assembly:
                CancelAttach();
                Player.REMOVE_RESERVATION_FOR_CANCEL(CancelAttach);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Start a complex assembly manipulation. Can be canceled by CancelPartOperation.
    /// </summary>
    public void Assemble(float transitionTime, LeanTweenType transitionEase, Action onAttach, Action onCancel)
    {
        // The mesh is reparented under the parent part's mesh, with its world pose kept, so the
        // later local moves are relative to the parent.
        mStatus = StatusOfPart.InTransit;
        mMesh.transform.SetParent(parentPart.mMesh.transform);

        // The move waits for the longest reattach tween among the minor removes: times of 0.2 and
        // 0.5 give a 0.5 s delay, and no minor removes give 0.
        float delay = 0;
        foreach (MinorRemove mR in mMinorRemoves)
        {
            mR.Reattach();
            delay = Mathf.Max(delay, mR.TweenTime);
        }

        LeanTween.delayedCall(delay, () =>
        {
            AssembleMove(transitionTime, transitionEase, onAttach, onCancel);
        });

    }

    /// <summary>
    /// With an extraction locator, the mesh first travels there in world space, then either plays
    /// the disassembly tween sequence or moves locally to the logical transform's local pose before
    /// TryAttach. The assembly sound is delayed by twice transitionTime times the template's
    /// soundDelay in that case, and by transitionTime times soundDelay without one.
    /// </summary>
    private void AssembleMove(float transitionTime, LeanTweenType transitionEase, Action onAttach, Action onCancel)
    {
        if (locatorExtraction)
        {
            StartCoroutine(AudioController.INSTANCE.PlayEventInstance(mTemplate.assemblyPartSound, gameObject, "PartSize", GetPartSize, 2f * transitionTime * mTemplate.soundDelay));
            LeanTween.move(mMesh.gameObject, locatorExtraction, transitionTime)
            .setEase(transitionEase)
            .setOnUpdate((f) => RotateToLocator(mMesh.transform.rotation, locatorExtraction, f))
            .setOnComplete(() =>
            {
                if (disassemblyTween)
                {
                    // Transitions stay blocked through the sequence; AttachImmediate unblocks them
                    // at the end of TryAttach.
                    Player.BLOCK_TRANSITIONS(this);
                    disassemblyTween.SetSequence(() =>
                    {
                        TryAttach(transitionTime, transitionEase, onAttach, onCancel);
                    }, true);
                }
                else
                {
                    LeanTween.moveLocal(mMesh.gameObject, transform.localPosition, transitionTime)
                    .setEase(transitionEase)
                    .setOnUpdate((f) => RotateToLocatorLocal(mMesh.transform.localRotation, transform, f))
                    .setOnComplete(() =>
                    {
                        TryAttach(transitionTime, transitionEase, onAttach, onCancel);
                    });
                }
            });
        }
        else
        {
            // Without an extraction point the mesh goes straight to the logical transform's local
            // position, and its world rotation is lerped to the transform's rotation.
            StartCoroutine(AudioController.INSTANCE.PlayEventInstance(mTemplate.assemblyPartSound, gameObject, "PartSize", GetPartSize, transitionTime * mTemplate.soundDelay));
            LeanTween.moveLocal(mMesh.gameObject, transform.localPosition, transitionTime)
            .setEase(transitionEase)
            .setOnUpdate((f) => RotateToLocator(mMesh.transform.rotation, transform, f))
            .setOnComplete(() =>
            {
                TryAttach(transitionTime, transitionEase, onAttach, onCancel);
            });
        }
    }

    /// <summary>
    /// Can be canceled by Part.CancelPartOperation
    /// </summary>
    /// <param name="onDisassemble">Will happen when disassemble animation completes.</param>
    /// <param name="onComplete">Will happen when manipulation is fully completed.</param>
    /// <param name="onCancel">Will happen when cancel operation ends.</param>
    public void Disassemble(float transitionTime, LeanTweenType transitionEase, Action onDisassemble, Action onComplete, Action onCancel)
    {
        Debug.Log("Disassembling: " + name);

        // Minor removes are taken off only once the whole manipulation has finished, after the
        // part reaches the table.
        onComplete += () =>
        {
            foreach (MinorRemove mR in mMinorRemoves)
            {
                mR.Remove();
            }
        };

        // Without minor elements the movement starts at once, and onDisassemble runs right after
        // it starts, not after it finishes.
        if (mMinorElements.Count > 0)
        {
            attachOrDisassemble = StartCoroutine(WaitForMinorElementsDisassembly(transitionTime, transitionEase, onDisassemble, onComplete, onCancel));
        }
        else
        {
            DisassembleMove(transitionTime, transitionEase, onComplete);
            if (onDisassemble != null) onDisassemble();
        }
    }

    /// <summary>
    /// Runs before the actual move whenever minor elements exist. It locks interaction to the minor
    /// elements' click targets and reserves CancelDisassemble with Player, so a cancel can stop it
    /// midway.
    /// </summary>
    IEnumerator WaitForMinorElementsDisassembly(float transitionTime, LeanTweenType transitionEase, Action onDisassemble, Action onComplete, Action onCancel)
    {
        onCancelPartAction = onCancel;

        ManageEvents.InteractionLockEvent.Invoke(mMinorElements.ToClickArray());
       
        Player.RESERVE_CANCEL(CancelDisassemble);

        // Each minor is activated only after the previous one has become inactive; the module
        // keeps its unmounted flash every frame meanwhile.
        if (MinorElementsAreSequencial)
        {
            foreach (MinorElement minor in mMinorElements)
            {
                minor.Activate(true);
                while (minor.Active)
                {
                    HighlightModuleWhileManipulatingWinhMinorElements();
                    yield return null;
                }
            }
        }
        else
        {
            foreach (MinorElement minor in mMinorElements)
            {
                minor.Activate(true);
            }

            // Polls once per frame until no minor is active; because the loop yields before
            // re-checking, completion is noticed one frame after the last minor finishes.
            bool remainig = true;
            while (remainig)
            {
                remainig = false;
                foreach (MinorElement minor in mMinorElements)
                {
                    if (minor.Active)
                    {
                        remainig = true;
                    }
                }
                HighlightModuleWhileManipulatingWinhMinorElements();
                yield return null;
            }
        }

        // The cancel reservation is dropped before moving, so a cancel cannot arrive while the
        // part is already travelling to the table.
        Player.REMOVE_RESERVATION_FOR_CANCEL(CancelDisassemble);
        DisassembleMove(transitionTime, transitionEase, onComplete);
        if (onDisassemble != null) onDisassemble();
    }

    private void DisassembleMove(
        float transitionTime, 
        LeanTweenType transitionEase,
        Action onComplete = null)
    {
        // After the part lands, assembled children that have become disassemblable flash for 1 s.
        onComplete += () => FlashSubparts(1, p => p.CanBeDisassembled && p.IsRemoveFirstAllRemoved && p.mStatus == StatusOfPart.Assembled);
        if (!Workspaces.AssemblyTable.EXPLOADED)
        {
            // The put-down sound is added only when the table is not exploded; the disassembly
            // sound below plays at once.
            onComplete += () => RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.putDownPart], "PartSize", GetPartSize, gameObject);
        }
        onComplete += () => ManageEvents.PartActionFinished?.Invoke(this);
        RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[mTemplate.disassemblyPartSound], "PartSize", GetPartSize, gameObject);
        // Every branch ends in Move to locatorDisassembled with status OnTable. The sequence or
        // the extraction point, when present, plays first, and the sequence takes precedence.
        if (disassemblyTween)
        {
            Action action = () =>
            {
                Move(locatorDisassembled, transitionTime, transitionEase, StatusOfPart.OnTable, onComplete);
            };
            Player.BLOCK_TRANSITIONS(this);
            disassemblyTween.SetSequence(action, false);
        }
        else if (locatorExtraction)
        {
            LeanTween.move(mMesh.gameObject, locatorExtraction, transitionTime)
            .setEase(transitionEase)
            .setOnUpdate((f) => RotateToLocator(mMesh.transform.rotation, locatorExtraction, f))
            .setOnComplete(() =>
                Move(locatorDisassembled, transitionTime, transitionEase, StatusOfPart.OnTable, onComplete));
        }
        else
        {
            Move(locatorDisassembled, transitionTime, transitionEase, StatusOfPart.OnTable, onComplete);
        }
    }

    /// <summary>
    /// GetComponentsInChildren includes this part itself, which is why it is skipped explicitly.
    /// </summary>
    private void FlashSubparts(float time, System.Predicate<Part> condition)
    {
        Part[] all = GetComponentsInChildren<Part>();
        foreach (Part part in all)
        {
            if (part == this)
                continue;
            if (condition(part))
                part.FlashHighlight(time);
        }
    }

    /// <summary>
    /// Stops the coroutine, snaps the part back to its assembled pose, resets minors to the
    /// assembled state and stops any tween on the mesh. It then clears the interaction lock, runs
    /// the stored cancel callback and, with camera autozoom on, refocuses using a zoom cap of 25.
    /// </summary>
    void CancelDisassemble()
    {
        Debug.Log(string.Format("Disassembly canceled for: {0}", this));

        if(attachOrDisassemble != null)
        {
            StopCoroutine(attachOrDisassemble);
        }
        AttachImmediate();

        foreach (MinorElement minor in mMinorElements)
        {
            minor.Setup(true);
        }

        LeanTween.cancel(mMesh.gameObject);
        ManageEvents.InteractionLockEvent.Invoke(null);

        if(onCancelPartAction != null) onCancelPartAction();

        if (Settings.CAMERA_AUTOZOOM)
            Focus(0.3f, false, 25);
    }

    /// <summary>
    /// Minor elements insert a player-driven coroutine before attaching; otherwise the part
    /// attaches at once.
    /// </summary>
    void TryAttach(float transitionTime, LeanTweenType transitionEase, Action onAttach, Action onCancel)
    {
        if (mMinorElements.Count > 0)
        {
            attachOrDisassemble = StartCoroutine(WaitForMinorElementsAssembly(transitionTime, transitionEase, onAttach, onCancel));
        }
        else
        {
            AttachImmediate(onAttach);
        }
    }

    /// <summary>
    /// Mirrors WaitForMinorElementsDisassembly but activates minors for assembly. In sequential
    /// mode it walks the list from the last element to the first, undoing the disassembly order.
    /// </summary>
    IEnumerator WaitForMinorElementsAssembly(float transitionTime, LeanTweenType transitionEase, Action onAttach, Action onCancel)
    {
        onCancelPartAction = onCancel;

        ManageEvents.InteractionLockEvent.Invoke(mMinorElements.ToClickArray());
      
        Player.RESERVE_CANCEL(CancelAttach);

        if (MinorElementsAreSequencial)
        {
            for (int i = mMinorElements.Count - 1; i > -1; i--)
            {
                mMinorElements[i].Activate(false);
                while (mMinorElements[i].Active)
                {
                    HighlightModuleWhileManipulatingWinhMinorElements();
                    yield return null;
                }
            }
        }
        else
        {
            foreach (MinorElement minor in mMinorElements)
            {
                minor.Activate(false);
            }

            bool remainig = true;
            while (remainig)
            {
                remainig = false;
                foreach (MinorElement minor in mMinorElements)
                {
                    if (minor.Active)
                    {
                        remainig = true;
                    }
                }
                HighlightModuleWhileManipulatingWinhMinorElements();
                yield return null;
            }
        }

        Player.REMOVE_RESERVATION_FOR_CANCEL(CancelAttach);
        AttachImmediate(onAttach);
    }

    /// <summary>
    /// Every assembled part connected to this one, this part included, requests the unmounted
    /// outline for the current frame.
    /// </summary>
    void HighlightModuleWhileManipulatingWinhMinorElements()
    {
        List<Part> modulParts = AssembledModuleParts();
        for (int i = 0; i < modulParts.Count; i++)
        {
            modulParts[i].FlashUnmounted();
        }
    }

    /// <summary>
    /// Unlike CancelDisassemble, the part returns to the table over 0.5 s. The stored cancel
    /// callback runs only when that move completes, while minors reset to the unassembled state at
    /// once.
    /// </summary>
    void CancelAttach()
    {
        Debug.Log(string.Format("Assembly canceled for: {0}", this));

        if(attachOrDisassemble != null)
        {
            StopCoroutine(attachOrDisassemble);
        }

        foreach (MinorElement minor in mMinorElements)
        {
            minor.Setup(false);
        }

        ManageEvents.InteractionLockEvent.Invoke(null);

        Move(locatorDisassembled, 0.5f, LeanTweenType.easeInOutSine, StatusOfPart.OnTable, () =>
        {
            if (onCancelPartAction != null) onCancelPartAction();
        }
        );

        if (Settings.CAMERA_AUTOZOOM)
            Focus(0.3f, false, 25);
    }

    [ExecuteInEditMode]
    public void AttachImmediate(Action onAttach = null)
    {
        Debug.Log(string.Format("AttachImmediate: {0}, OnAttach?: {1}", this, onAttach != null));

        mStatus = StatusOfPart.Assembled;
        if (IsRootPart)
        {
            Debug.LogError("Can't attach Root Part!");
            return;
        }
        mMesh.transform.SetParent(transform.parent.GetComponent<Part>().mMesh.transform);
        mMesh.transform.localRotation = transform.localRotation;
        mMesh.transform.localPosition = transform.localPosition;
        mMesh.mCollider.enabled = true;
        mMesh.mRenderer.enabled = true;
        foreach (MinorElement me in mMinorElements)
            me.Setup(true);
        foreach (MinorRemove mr in mMinorRemoves)
            mr.Setup(true);
        Player.UNBLOCK_TRANSITIONS(this);
        if (onAttach != null) onAttach();
    }

    [ExecuteInEditMode]
    public void PutOnTableImmediate()
    {
        mStatus = StatusOfPart.OnTable;
        mMesh.transform.SetParent(locatorDisassembled);
        mMesh.transform.rotation = locatorDisassembled.rotation;
        mMesh.transform.position = locatorDisassembled.position;
        mMesh.mCollider.enabled = true;
        mMesh.mRenderer.enabled = true;

        foreach (MinorElement me in mMinorElements)
            me.Setup(false);
        foreach (MinorRemove mr in mMinorRemoves)
            mr.Setup(false);
    }

    [ExecuteInEditMode]
    public void RemoveImmediate()
    {
        mStatus = StatusOfPart.Removed;
        mMesh.mCollider.enabled = false;
        mMesh.mRenderer.enabled = false;

        foreach (MinorElement me in mMinorElements)
            me.Setup(false);
        foreach (MinorRemove mr in mMinorRemoves)
            mr.Setup(false);
    }
    #endregion Movement

    /// <summary>
    /// False when there is no disassembly tween; otherwise the tween's own sequence flag.
    /// </summary>
    public bool IsInSequence { get { return disassemblyTween ? disassemblyTween.IsInSequence : false; } }

    /// <summary>
    /// Get the highest part of the same type which can be removed (is assembled)
    /// </summary>
    public Part GetMyTopmostAssembledPart()
    {
        // Climbs the mesh hierarchy while each parent transform holds a MeshOfPart whose mPart is
        // set. Assembled meshes hang under their parent's mesh, so the climb stops at the first
        // mesh that sits on a locator or at the root. A part lying on the table returns itself.
        MeshOfPart topModule = mMesh;

        while (true)
        {
            Transform newModule = topModule.transform.parent;
            if (newModule == null)
                break;

            MeshOfPart newModulePart = newModule.GetComponent<MeshOfPart>();
            if (newModulePart == null)
                break;

            if ((newModulePart.mPart) != null)
            {
                topModule = null;
                topModule = newModulePart;
            }
            else
                break;
        }

        return topModule.mPart;
    }

    /// <summary>
    /// Can the part be disassembled from it's assembly now?
    /// </summary>
    public bool CanBeDissasembled()
    {
        // Also requires the part to be Assembled, its RemoveFirst blockers cleared, and the
        // CanBeDisassembled flag set.
        if (IsRootPart)
            return false; //must be disassembled in container

        if (mStatus == StatusOfPart.Assembled && IsRemoveFirstAllRemoved && CanBeDisassembled)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Can the part be gruoup disassembled from it's assembly now?
    /// </summary>
    public bool CanBeGroupDisssembled(out Part topPart)
    {
        // Walks up from this part. The first part that is Assembled, has its RemoveFirst cleared
        // and is disassemblable becomes topPart; a part that is Assembled but still blocked makes
        // the walk continue with its parent. Reaching the root or any other case gives false. For
        // a root A over B over a blocked C, B becomes topPart. The 100-step cap stops the walk
        // with an error log.
        topPart = null;

        Part part = this;
        int stepsLeft = 100;

        while (stepsLeft > 0)
        {
            stepsLeft--;

            if (part.IsRootPart)
            {
                return false;
            }

            if (part.mStatus == StatusOfPart.Assembled && part.IsRemoveFirstAllRemoved && part.CanBeDisassembled)
            {
                topPart = part;
                return true;
            }
            else if (part.mStatus == StatusOfPart.Assembled && !part.IsRemoveFirstAllRemoved)
            {
                Part newPart = part.ParentPart;
                part = null;
                part = newPart;
            }
            else
            {
                return false;
            }
        }
        Debug.LogError("Endless loop looking for top part of a group to disassemble from: " + name + " ended on: " + part.name + "!");

        return false;
    }

    public bool CanAssembledParentBeDisassembled()
    {
        // Climbs past assembled parts flagged as not disassemblable and returns true at the first
        // assembled one that is. RemoveFirst blockers are not considered here.
        Part part = this;
        int stepsLeft = 100;

        while (stepsLeft > 0)
        {
            stepsLeft--;

            if (part.IsRootPart)
            {
                return false;
            }

            if (part.mStatus == StatusOfPart.Assembled && part.CanBeDisassembled)
            {
                return true;
            }
            else if (part.mStatus == StatusOfPart.Assembled && !part.CanBeDisassembled)
            {
                Part newPart = part.ParentPart;
                part = null;
                part = newPart;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Can the part be gruoup assembled from it's assembly now?
    /// </summary>
    public bool CanBeGroupAssembled(out Part topPart)
    {
        // Walks up through assembled parts. The first part that is not assembled and whose
        // InsertFirst parts are all in becomes topPart; a part that is not assembled but still
        // blocked gives false.
        topPart = null;

        Part part = this;
        int stepsLeft = 100;

        while (stepsLeft > 0)
        {
            stepsLeft--;

            if (part.IsRootPart)
            {
                return false;
            }

            if (part.IsInsertFirstAllInserted && part.mStatus != StatusOfPart.Assembled)
            {
                topPart = part;
                return true;
            }

            if (part.mStatus == StatusOfPart.Assembled)
            {
                Part newPart = part.ParentPart;
                part = null;
                part = newPart;
            }
            else
            {
                return false;
            }
        }
        Debug.LogError("Endless loop looking for top part of a group to assemble from: " + name + " ended on: " + part.name + "!");

        return false;
    }

    public Part TopNotAssembledPart()
    {
        // Returns the nearest part, from this one upward, that is not Assembled. It returns null
        // when the walk reaches the root or runs its 100 steps.
        Part highestPart = null;

        Part part = this;
        int stepsLeft = 100;

        while (stepsLeft > 0)
        {
            stepsLeft--;

            if (part.IsRootPart)
            {
                break;
            }

            if (part.mStatus != StatusOfPart.Assembled)
            {
                highestPart = part;
                break;
            }

            if (part.mStatus != StatusOfPart.Assembled)
            {
                break;
            }

            Part newPart = part.ParentPart;
            part = null;
            part = newPart;
        }
        return highestPart;
    }

    /// <summary>
    /// Get the list of all the subparts (chain) of this part assembled and connected to themselves
    /// </summary>
    public List<Part> AssembledModuleParts()
    {
        // GetComponentsInChildren lists this component first, so the loop starts at index 1. By
        // default Unity skips inactive GameObjects here. A subpart is included only if it and
        // every Part between it and this one are Assembled.
        Part[] allSubParts = GetComponentsInChildren<Part>();
        List<Part> list = new List<Part>();

        // add this part
        list.Add(this);

        // get list of assembled subparts with hierarchy to this part
        for (int i = 1; i < allSubParts.Length; i++)
        {
            if (allSubParts[i].mStatus == StatusOfPart.Assembled)
                if (ArePartParentsAssembled(allSubParts[i], this))
                    list.Add(allSubParts[i]);
        }

        return list;
    }

    /// <summary>
    /// Get the list of all the subparts (chain) of this part assembled and connected to themselves
    /// </summary>
    public List<Part> BadAssembledModuleParts(List<Part> blockingParts)
    {
        // Same walk as AssembledModuleParts, but it also skips parts listed in blockingParts and
        // parts whose mesh GameObject is inactive.
        Part[] allSubParts = GetComponentsInChildren<Part>();
        List<Part> list = new List<Part>();

        // add this part
        list.Add(this);

        // get list of assembled subparts with hierarchy to this part
        for (int i = 1; i < allSubParts.Length; i++)
        {
            if (!blockingParts.Contains(allSubParts[i]) && allSubParts[i].mStatus == StatusOfPart.Assembled)
                if (ArePartParentsAssembled(allSubParts[i], this) && allSubParts[i].mMesh.gameObject.activeSelf)
                    list.Add(allSubParts[i]);
        }

        return list;
    }

    /// <summary>
    /// Get the list of all the subparts which are assembled and HAVE to be disassembled before disassembling this 
    /// </summary>
    public List<Part> GetBlockingAssembledParts()
    {
        // Recursive. Each assembled RemoveFirst part with an active mesh is added with its own
        // blockers and its assembled subpart chain. AddPartToList avoids duplicates from the
        // nested results, and the recursion needs RemoveFirst links among assembled parts to form
        // no cycle.
        List<Part> list = new List<Part>();

        // get all subparts
        for (int i = 0; i < RemoveFirst.Count; i++)
        {
            if (RemoveFirst[i].mStatus == StatusOfPart.Assembled && RemoveFirst[i].mMesh.gameObject.activeSelf)
            {
                list.Add(RemoveFirst[i]);
                AddPartToList(RemoveFirst[i].GetBlockingAssembledParts(), list);
                AddPartToList(AssembledBlockingParts(RemoveFirst[i]), list);
            }
        }
        return list;
    }

    /// <summary>
    /// Get the list of all the subparts which are not assembled and NEED to be inserted before inserting this 
    /// </summary>
    public List<Part> GetBlockingNotAssembledParts()
    {
        // Assembly counterpart: it collects InsertFirst parts that are not yet assembled,
        // recursing through their own InsertFirst and adding their assembled subpart chains.
        List<Part> list = new List<Part>();

        // get all subparts
        for (int i = 0; i < InsertFirst.Count; i++)
        {
            if (InsertFirst[i].mStatus != StatusOfPart.Assembled && InsertFirst[i].mMesh.gameObject.activeSelf)
            {
                list.Add(InsertFirst[i]);
                AddPartToList(InsertFirst[i].GetBlockingNotAssembledParts(), list);
                AddPartToList(AssembledBlockingParts(InsertFirst[i]), list);
            }
        }
        return list;
    }

    /// <summary>
    ///  Get the list of all the subparts of the part which are assembled and CANNOT be dissasmebled without this part removal
    /// </summary>
    public List<Part> AssembledBlockingParts(Part part)
    {
        // Index 0 is the given part itself, which the explicit check excludes.
        List<Part> list = new List<Part>();

        // get list of assembled subparts with hierarchy to this part
        Part[] allSubParts = part.GetComponentsInChildren<Part>();
        for (int i = 0; i < allSubParts.Length; i++)
        {
            if (allSubParts[i] != part && allSubParts[i].mStatus == StatusOfPart.Assembled)
                if (ArePartParentsAssembled(allSubParts[i], part))
                    list.Add(allSubParts[i]);
        }

        return list;
    }

    /// <summary>
    /// Checks every part strictly between partToCheck and parent; neither endpoint's own status is
    /// tested. Precondition: parent must be an ancestor of partToCheck along parentPart links.
    /// </summary>
    bool ArePartParentsAssembled(Part partToCheck, Part parent)
    {
        Part tmp = partToCheck.parentPart;
        while (tmp != parent)
        {
            if (tmp.mStatus != StatusOfPart.Assembled) return false;
            tmp = tmp.parentPart;
        }

        return true;
    }

    /// <summary>
    /// Adds only the entries not already present, using a linear Contains for each one.
    /// </summary>
    void AddPartToList(List<Part> partsFrom, List<Part> partsTo)
    {
        for (int i = 0; i < partsFrom.Count; i++)
        {
            if (!partsTo.Contains(partsFrom[i]))
                partsTo.Add(partsFrom[i]);
        }
    }

    public bool IsStatusUnknown()
    {
        // True when no part from here upward is out of place, or when this part is itself
        // assembled and disassemblable. It is also true when a part higher up is out of place and
        // not good; false otherwise.
        Part topPart = TopNotAssembledPart();

        if (topPart == null || topPart.IsRootPart || (CanBeDisassembled && mStatus == StatusOfPart.Assembled))
            return true; // all parts assembled, this part is reachable

        if (topPart != this && !topPart.IsGood) return true; // some part above is not good

        return false;
    }

    /// <summary>
    /// Acts only on keys already present in ExtraProperties; an unknown key logs a warning and
    /// changes nothing.
    /// </summary>
    public void TryFixFault(ExtraProperty e)
    {
        if (mInfo.ExtraProperties.ContainsKey(e))
        {
            // Only keys below NONE are treated as faults. A fixed fault is stored with the
            // value 2 before FixFault runs.
            if (e < ExtraProperty.NONE)
            {
                mInfo.ExtraProperties[e] = 2;

                mInfo.FixFault(e);
            }
            else
            {
                Debug.LogWarning("Faults should have values from -200 downward!");
            }

        }
        else
            Debug.LogWarning(string.Format("No such fault: {0} in {1}!", e, this));
    }

    /// <summary>
    /// Writes 2, and IsInNeedOfInspection tests for exactly 1, so after this call the part no
    /// longer needs inspection.
    /// </summary>
    public void SetInspected()
    {
        mInfo.SetExtraProp(ExtraProperty.NeedsInspection, 2);
    }

    /// <summary>
    /// Records the dry state both in IsOiled and as a Dry fault in the info, so SetOiled and
    /// OilBlink must clear both.
    /// </summary>
    public void SetNotOiled()
    {
        Debug.Log(mTemplate.PartName + " set not oiled");
        IsOiled = false;
        mInfo.AddFault(ExtraProperty.Dry);
    }

    public void SetOiled()
    {
        // The Dry fault is marked fixed only on a real change from unoiled to oiled.
        if (!IsOiled) mInfo.SetFaultFixed(ExtraProperty.Dry);
        IsOiled = true;
    }

    public void ApplyOil()
    {
        // Oiling starts only when the assembly table is not already working on a part, the part is
        // dry and its status is set. The actual oiling happens in OilBlink, passed as the pick-up
        // callback.
        if (Workspaces.AssemblyTable.INSTANCE.CurrentlyWorkedOnPart == null && !IsOiled && mStatus != StatusOfPart.NotSet)
            Workspaces.AssemblyTable.INSTANCE.PickUp(this, OilBlink, false);
    }

    /// <summary>
    /// Marks the part oiled, raises the oiled and action-finished events, fixes the Dry fault and
    /// plays the rag sound. The emission then ramps 0 to 1 to 0 over 0.1 s each way. The part goes
    /// back on the table when the first ramp ends, alongside the fade-out, and the emission keyword
    /// is switched off after the fade.
    /// </summary>
    private void OilBlink()
    {
        Material material = mMesh.mRenderer.material;
        material.EnableKeyword("_EMISSION");

        IsOiled = true;
        ManageEvents.PartOiledEvent.Invoke(this);
        ManageEvents.PartActionFinished?.Invoke(this);

        mInfo.SetFaultFixed(ExtraProperty.Dry);
        RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.oilRag], "PartSize", GetPartSize, gameObject);
        LeanTween.value(0f, 1f, 0.1f)
            .setEaseInOutSine()
            .setOnUpdate(BlinkMaterial)
                .setOnComplete(() =>
                {
                LeanTween.value(1f, 0f, 0.1f)
                    .setEaseInOutSine()
                    .setOnUpdate(BlinkMaterial)
                    .setOnComplete(() => material.DisableKeyword("_EMISSION"));

                Workspaces.AssemblyTable.INSTANCE.PutPartBackOnTable(null, false);
            });
    }

    /// <summary>
    /// Sets the emission to a grey of brightness f, from black at 0 to white at 1, with an alpha of
    /// 20.
    /// </summary>
    private void BlinkMaterial(float f)
    {        
        mMesh.mRenderer.material.SetColor(emissionID, new Color(f, f, f, 20));
    }

    public Vector3 GetFocusPt
    {
        // With minor elements, the focus point is their average position, so minors at x = 0 and x
        // = 2 give x = 1; otherwise it is the mesh position.
        get
        {
            if (mMinorElements.Count > 0)
            {
                Vector3 avgPos = Vector3.zero;
                foreach (MinorElement mElement in mMinorElements)
                    avgPos += mElement.transform.position;

                return avgPos / mMinorElements.Count;
            }
            else
                return mMesh.transform.position;
        }
    }

    public float GetZoom
    {
        get
        {
            // PART_ZOOM scaled by the renderer bounds' half-diagonal, uncapped, unlike Focus.
            return Settings.PART_ZOOM * mMesh.mRenderer.bounds.extents.magnitude;
        }
    }

    public float GetZoomForMinors
    {
        get
        {
            // Starts from near-zero bounds at the first minor and grows them over every minor
            // collider's bounds, so the zoom fits only the minors.
            if (mMinorElements.Count < 1) return GetZoom;

            Bounds bounds = new Bounds(mMinorElements[0].transform.position, Vector3.one * 0.0001f);
            for (int i = 0; i < mMinorElements.Count; i++)
            {
                bounds.Encapsulate(mMinorElements[i].mCollider.bounds);
            }
            return Settings.PART_ZOOM * bounds.extents.magnitude;
        }
    }

    public int GetPartSize
    {
        get
        {
            // Buckets the renderer bounds' diagonal for the FMOD PartSize parameter: up to 0.1
            // gives 0, up to 0.15 gives 1, larger gives 2, so 0.12 gives 1.
            float size = mMesh.mRenderer.bounds.size.magnitude;
            if (size <= 0.1f) return 0;
            if (size > 0.1f && size <= 0.15f) return 1;
            return 2;
        }
    }

    #region Part state
    public int CompareTo(Part other)
    {
        return mInfo.CompareTo(other.mInfo);
    }

    public bool IsPartActive()
    {
        return IsPartActive(Quest.CURRENT_PHASE);
    }

    public bool IsPartActive(Phase phase)
    {
        // An active interaction lock overrides everything: only meshes in the lock list count as
        // active.
        if (ManageEvents.LOCK_INTERACTIONS.Count > 0)
        {
            return ManageEvents.LOCK_INTERACTIONS.Contains(mMesh);
        }

        // At the painting table, a part is active when its paint does not match the table's
        // current mode.
        if (Player.CURRENT_WORKSPACE && Player.CURRENT_WORKSPACE == Workspaces.PaintingTable.INSTANCE)
        {
            return !Workspaces.PaintingTable.INSTANCE.PartPaintMatchesCurrentMode(this, true);
        }

        switch (phase)
        {
            case Phase.TestOperation:
                {
                    // Active only during a running test, and only if one of the gun's test actions
                    // for this part is not blocked by the animation controller.
                    if (Workspaces.TestingTable.INSTANCE.IsTesting)
                    {
                        foreach (Gun.PartToTestAction pta in mGun.PartsWithTestActions)
                        {
                            List<string> TagNames;
                            if (pta.mPart == this && !pta.mTesting.IsBlocked(mGun.mAnimCtrl, out TagNames))
                                return true;
                        }
                    }

                    return false;
                }

            case Phase.Disassembly:
                {
                    // Active if a group disassembly can start from this part, or if the part
                    // itself is assembled, free of blockers and disassemblable.
                    if (IsRootPart)
                        return false;

                    Part topPart;

                    if (CanBeGroupDisssembled(out topPart))
                        return true;
                    else
                    {
                        if (IsRemoveFirstAllRemoved && mStatus == StatusOfPart.Assembled && CanBeDisassembled)
                            return true;
                    }
                    return false;
                }

            case Phase.RemoveModify:
                {
                    return (mGun.NeedToDumpParts.Contains(this) || mGun.NeedToReplaceParts.ContainsValue(this));
                }

            case Phase.Inspection:
                {
                    return (mDamage != null);
                }

            case Phase.DumpToConfig:
                {
                    return (mGun.NeedToDumpParts.Contains(this));
                }

            case Phase.Maintenance:
                {
                    return !IsOiled;
                }

            case Phase.Assembly:
                {
                    // Active if a group assembly can start from this part, or if the part itself
                    // is not assembled and its InsertFirst parts are all in.
                    if (IsRootPart)
                        return false;

                    Part topPart;

                    if (CanBeGroupAssembled(out topPart))
                        return true;
                    else
                    {
                        if (IsInsertFirstAllInserted && mStatus != StatusOfPart.Assembled)
                            return true;
                    }

                    return false;
                }

            case Phase.Procurement:
                {
                    // Every part that is not good is a procurement candidate.
                    if (IsGood) return false;
                    return true;
                }

            case Phase.Customization:
                {
                    return false;
                }
        }

        // Phases without a case, Customization among them, are never active.
        return false;
    }

    //does not manipulate subparts
    public bool IsSubpartsComplete
    {
        // Only direct child transforms that carry a Part are checked, and any of them that is not
        // Assembled makes this false.
        get
        {
            bool complete = true;

            foreach (Transform t in transform)
            {
                Part subPart = t.GetComponent<Part>();
                if (subPart && subPart.mStatus != StatusOfPart.Assembled)
                {
                    return false;
                }
            }

            return complete;
        }
    }

    //checks only immediate chil parts - parent not active by default though!
    public bool IsSubpartsFree
    {
        // An assembled child counts as occupying this part only while its mesh GameObject is
        // active.
        get
        {
            bool free = true;

            foreach (Transform t in transform)
            {
                Part subPart = t.GetComponent<Part>();
                if (subPart && subPart.mStatus == StatusOfPart.Assembled && subPart.mMesh.gameObject.activeSelf)
                {
                    return false;
                }
            }

            return free;
        }
    }

     public bool IsLastSubPartRemoved(Part lastPart)
     {
        // Starts from the number of all direct children and decrements once for each child Part
        // with an active mesh that is either not assembled or is lastPart. Children without a Part
        // or with an inactive mesh never decrement, so they keep the result false. Three part
        // children, two on the table and lastPart still assembled, give 0 and true.
        int remaining = transform.childCount;

        if(remaining == 0)
        {
            return true;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Part subPart = transform.GetChild(i).GetComponent<Part>();
            if (subPart && subPart.mMesh.gameObject.activeSelf)
            {

                if (subPart.mStatus != StatusOfPart.Assembled || (subPart.mStatus == StatusOfPart.Assembled && subPart == lastPart))
                {
                    remaining--;
                }

            }
        }

        return remaining == 0;
     }

    public bool IsRemoveFirstAllRemoved
    {
        // Blockers with inactive meshes are ignored; an empty list gives true.
        get
        {
            foreach (Part p in RemoveFirst)
            {
                if (p.mStatus == StatusOfPart.Assembled && p.mMesh.gameObject.activeSelf)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public bool IsInsertFirstAllInserted
    {
        // Ignores InsertFirst parts flagged as not disassemblable, as well as those with inactive
        // meshes.
        get
        {
            foreach (Part p in InsertFirst)
            {
                if (p.CanBeDisassembled && p.mStatus != StatusOfPart.Assembled && p.mMesh.gameObject.activeSelf)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public bool IsInInteractionOrSubPartToInteraction
    {
        get
        {
            // Climbs transform parents while the part is Assembled and not the root, then checks
            // whether the part where it stopped is InInteraction.
            Part part = this;

            while (part.mStatus == StatusOfPart.Assembled && !part.IsRootPart)
            {
                Part newPart = part;
                part = null;
                part = newPart.transform.parent.GetComponent<Part>();
            }

            if (part.mStatus == StatusOfPart.InInteraction)
            {
                return true;
            }

            return false;
        }
    }

    public bool IsInNeedOfInspection
    {
        get
        {
            // NeedsInspection value 1 means inspection is needed; SetInspected moves it to 2.
            return mInfo.GetExtraProp(ExtraProperty.NeedsInspection) == 1;
        }
    }

    public bool IsGood
    {
        get
        {
            if (mInfo == null) return false;
            // Requires the info to report good, no damage and the required substance, and is false
            // without info.
            return (mInfo.IsGood && mDamage == null && IsSubstanceGood);
        }
    }

    public bool IsRusty
    {
        get
        {
            if (mInfo == null) return false;
            return mInfo.IsRusted;
        }
    }

    public bool IsDirty
    {
        get
        {
            if (mInfo == null) return false;
            return mInfo.IsDirty;
        }
    }

    public bool IsBroken
    {
        get
        {
            if (mInfo == null) return false;
            return mInfo.IsBroken;
        }
    }

    public bool IsBare
    {
        get
        {
            if (mInfo == null) return false;
            return mInfo.IsBare;
        }
    }

    public bool IsSubstanceGood
    {
        get
        {
            // Without info, the substance never counts as good.
            if (mInfo == null) return false;
            // SpecificSubstance.undefined means there is no requirement.
            if (RequiredSubstance == SpecificSubstance.undefined) return true;
            return mInfo.mSpecificSubstance == RequiredSubstance;
        }
    }

    public bool NeedsModification
    {
        get
        {
            if (mInfo == null) return false;
            return mInfo.GetExtraProp(ExtraProperty.NeedsModification) == 1;
        }
    }

    public bool CanFixDamage
    {
        get
        {
            if (mInfo == null) return false;
            return mInfo.GetExtraProp(ExtraProperty.Damaged) == 1;
        }
    }

    #endregion Part state

    /// <summary>
    /// Without info these fall back to fixed defaults, and mTemplate falls back to null.
    /// </summary>
    public Coating mCoating { get { return mInfo == null ? Coating.CleanStock : mInfo.mCoating; } }
    public Surface mSurface { get { return mInfo == null ? Surface.Rough : mInfo.mSurface; } }
    public MainPaint mMainPaint { get { return mInfo == null ? MainPaint.Bare : mInfo.mMainPaint; } }
    public Template mTemplate { get { return mInfo == null ? null : mInfo.mTemplate; } }

    public Part ParentPart
    {
        // For a root part this logs an error but still returns the part itself, because Awake
        // points a root part's parentPart at itself.
        get
        {
            if (IsRootPart)
                Debug.LogError("Trying to get parent of root part!");

            return parentPart;
        }
    }

    string status
    {
        // A damage outranks broken, which outranks dirty.
        get { return mDamage ? "damaged" : (IsBroken ? "broken and can't be fixed" : (IsDirty ? "dirty" : "OK")); }
    }

    public string OnInspectMessage
    {
        // Without info, the text for a removed part is shown instead of the template name.
        get { return mInfo == null ? LocalizationManager.GetTranslation("GunsData/GUN_INSPECT_PART_REMOVED") : (LocalizationManager.GetTranslation("GunsData/GUN_INSPECT_PART") + ": " + mTemplate.PartName); }
    }

    public override string ToString()
    {
        return string.Format("{0}: {1}, Status: {2}, Info: {3}", LocalizationManager.GetTranslation("GunsData/GUN_INSPECT_PART"), name, mStatus, mInfo);
    }

    public string ToShortString()
    {
        return string.Format("{0}: {1}, Status: {2}", LocalizationManager.GetTranslation("GunsData/GUN_INSPECT_PART"), name, mStatus);
    }

    public bool IsPartPaintedRequiredType(PaintingType type)
    {
        // With a paint, Pattern and Color are answered by the paint's IsColor flag. A Sticker
        // request has no case there and falls through to the Sticker extra property, which must be
        // above 0.
        if (mInfo.Paint != null)
        {
            switch (type)
            {
                case PaintingType.Pattern:
                    return !mInfo.Paint.IsColor;
                case PaintingType.Color:
                    return mInfo.Paint.IsColor;
            }
        }

        if (type == PaintingType.Sticker)
            return mInfo.GetExtraProp(ExtraProperty.Sticker) > 0;

        return false;
    }

    #region Save
    /// <summary>
    /// Restores part's data from save.
    /// </summary>
    public void RestoreDataFromSave(SavePart saveData, Phase currentPhase, System.Func<string, Part> GetPart)
    {
        // A saved InInteraction or NotSet status becomes OnTable, because an interrupted
        // manipulation is not resumed.
        mStatus = saveData.status;
        if(mStatus == StatusOfPart.InInteraction || mStatus == StatusOfPart.NotSet)
        {
            mStatus = StatusOfPart.OnTable;
        }
        mInfo.mCoating = saveData.mCoating;
        mInfo.mSurface = saveData.mSurface;
        mInfo.mMainPaint = saveData.mMainPaint;
        mInfo.mBasicSubstance = saveData.substance;
        mInfo.mSpecificSubstance = saveData.specificSubstance;
        HasToBeDisassembled = saveData.hasToBeDisassembled;
        // Disassembly is allowed when the part is on the table or the save flags it as one to be
        // disassembled.
        CanBeDisassembled = (mStatus == StatusOfPart.OnTable || saveData.hasToBeDisassembled);
        RequiredSubstance = saveData.requiredSubstance;

        int key;
        // Extra properties are restored only when the key and value lists have equal length;
        // otherwise none of them are applied.
        if(saveData.extraPropertiesKeys.Count == saveData.extraPropertiesValues.Count)
        {
            for(int i = 0; i < saveData.extraPropertiesKeys.Count; i++)
            {
                mInfo.SetExtraProp(saveData.extraPropertiesKeys[i], saveData.extraPropertiesValues[i]);
            }
        }

        mInfo.RestoreFault(saveData.faultsKeys, saveData.faultsValues);

        // A saved damage is rebuilt as a new Damage GameObject under the mesh, at its origin with
        // no rotation, and is tied back to this part.
        if(saveData.damage != ExtraProperty.NONE)
        {
            Damage newDamage = new GameObject("Damage", typeof(Damage)).GetComponent<Damage>();
            newDamage.transform.SetParent(mMesh.transform);
            newDamage.transform.localPosition = Vector3.zero;
            newDamage.transform.localRotation = Quaternion.identity;
            newDamage.mPart = this;
            newDamage.mProperty = saveData.damage;
            newDamage.SetGunPartDamage();
        }

        // The PaintedPattern property minus 10 is used as the index into the player's paints: a
        // value of 12 picks Paints[2], and a negative result means no paint. The restored paint
        // then re-links the parts using it through GetPart.
        key = mInfo.GetExtraProp(ExtraProperty.PaintedPattern) - 10;

        if (key >= 0 && Player.INSTANCE.Paints.Count > key)
        {
            mInfo.Paint = Player.INSTANCE.Paints[key];
            mInfo.Paint.RestoreParts(saveData.usingPartsID, GetPart);
        }

        // Only the dry case needs action, since Awake already leaves every part oiled.
        if (!saveData.isOiled) SetNotOiled();

        PaintWeathering = saveData.weathering;

        // The material is rebuilt only after info, paint and weathering are restored, so it
        // reflects the loaded state.
        SetMaterialToInfo();

        // Runs after mStatus is final, because placement depends on whether the part is on the
        // table or removed.
        RestorePartPosition(saveData);
        
        // Removed parts are switched back on and handed to the table as removed, except when the
        // saved phase is NONE.
        if(mStatus == StatusOfPart.Removed && currentPhase != Phase.NONE)
        {
            gameObject.SetActive(true);
            mMesh.gameObject.SetActive(true);
            Workspaces.AssemblyTable.INSTANCE.SetPartAsRemovedOnTable(this);
        }
    }

    private void RestorePartPosition(SavePart saveData)
    {
        // A part on the table is parented and snapped to the disassembled locator chosen by the
        // current exploded state.
        if (mStatus == StatusOfPart.OnTable)
        {
            mMesh.transform.SetParent(locatorDisassembled, true);
            mMesh.transform.position = locatorDisassembled.position;
            mMesh.transform.rotation = locatorDisassembled.rotation;            
        }

        if(mStatus == StatusOfPart.Removed)
        {
            RemoveImmediate();
        }

        // Minor elements and minor removes are restored pairwise, up to the shorter of each saved
        // list and the live list.
        for (int i = 0; i < mMinorElements.Count && i < saveData.minorElementsFactors.Count; i++)
        {
            mMinorElements[i].RestoreMinorElement(saveData.minorElementsFactors[i]);
        }

        for (int i = 0; i < mMinorRemoves.Count && i < saveData.minorRemovesStatuses.Count; i++)
        {
            mMinorRemoves[i].Setup(saveData.minorRemovesStatuses[i]);
        }
    }

    #endregion

    /// <summary>
    /// Editor-only aid: a yellow line from the mesh to the extraction locator, with a small sphere
    /// marking the locator.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (locatorExtraction == null) return;
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(mMesh.transform.position, locatorExtraction.transform.position);
        Gizmos.DrawSphere(locatorExtraction.transform.position, 0.001f);
    }
}
