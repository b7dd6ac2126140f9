/*
 * Drives a small sub-element of a part that the player removes or inserts by holding the use
 * input. Factor tracks its place on the line from PutBackTo (0, assembled pose) to RemoveTo (1,
 * removed pose); OnPress nudges Factor each frame while held, and once it passes the halfway
 * fraction Update takes over and finishes the move without input. Activate enables the element and
 * reserves the cursor, Setup and RestoreMinorElement snap it to one end, and Move positions it,
 * plays sound and reports progress; subclasses override Move to add curves or rotation.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using EPOOutline;
using Controllers;
using FMOD.Studio;
using OutlineColors = Helpers.OutlineColors;

/// <summary>
/// Predek vsech rozsirujcich celku (slouzi hlavne pro scriptable Skeleton funkce)
/// </summary>
[RequireComponent(typeof(Collider), typeof(Renderer), typeof(Outlinable))]
public class MinorElement : MonoBehaviour, IClickable
{
    public bool Active { get; private set; }
    public bool Assembled { get; private set; }
    public Collider mCollider { get; private set; }
    public Outlinable mOutline { get; private set; }
    public Renderer mRender { get; private set; }

    public Transform RemoveTo;
    protected float removalSpeed = 1f;
    public bool stopEditorExecution = false;
    protected float Factor;

    [System.NonSerialized]
    public Transform PutBackTo;
    private Color colNormal;
    private Color colHigh = Color.yellow;
    private Color colOutline;

    /// <summary>
    /// Set once a held press passes the fraction below; from then Update keeps moving Factor to the
    /// end and OnPress stops responding.
    /// </summary>
    bool autofinish = false;
    private float fractionOfDistForAutofinish = 0.5f;
    private float distanceForAutofinish;

    public CursorReservation Reservation { get; private set; }

    public float CurrentFactor
    {
        get
        {
            return Factor;
        }
    }

    private Part mPart;

    protected EventInstance minorSound;

    private void Awake()
    {
        if (RemoveTo == null)
        {
            Debug.LogError(name + " doesn't have RemoveTo assigned!");
        }
        
        gameObject.layer = LayerMask.NameToLayer("Priority");

        // PutBackTo is a new sibling object holding the start pose, so the assembled position
        // stays fixed even after this element is moved.
        var backToGO = new GameObject(name + "_putBack");
        PutBackTo = backToGO.transform;
        PutBackTo.SetParent(transform.parent);
        PutBackTo.position = transform.position;
        PutBackTo.localRotation = transform.localRotation;
        distanceForAutofinish = Vector3.Distance(transform.position, RemoveTo.position) * fractionOfDistForAutofinish;
        mCollider = GetComponent<Collider>();
        // The collider stays off until Activate, so the element can't be clicked before the part
        // asks for it.
        mCollider.enabled = false;
        mRender = GetComponent<Renderer>();
        colNormal = mRender.material.color;
        mOutline = GetComponent<Outlinable>();
        colOutline = mOutline.OutlineColor;
        mPart = GetComponentInParent<MeshOfPart>().mPart;
    }

    protected virtual void Update()
    {
        // While active the highlight is reapplied and the active event fires on every frame, not
        // once.
        if (Active)
        {
            mOutline.SetOutlineType(Outlinable.OutlineType.outlinePartActive);
            mRender.material.color = OutlineColors.GET_COLOR(Outlinable.OutlineType.outlinePartActive);
            mOutline.enabled = true;
            ManageEvents.MinorElementActiveEvent.Invoke(mPart);
        } else
        {
            mRender.material.color = colNormal;
            mOutline.enabled = false;
        }

        if (autofinish)
        {
            if (Assembled) Factor = Mathf.MoveTowards(Factor, 1f, RemovalSpeed());
            else Factor = Mathf.MoveTowards(Factor, 0f, RemovalSpeed());
            Move(Factor);
            // Removal ends hidden at RemoveTo; insertion ends at Factor 0 with the renderer left
            // on. Both release the interaction lock.
            if (Factor == 1f)
            {
                Active = false;
                mRender.enabled = false;
                mCollider.enabled = false;
                ManageEvents.InteractionUnlockEvent.Invoke(this);
                autofinish = false;
            }
            else if (Factor == 0f)
            {
                Active = false;
                mCollider.enabled = false;
                ManageEvents.InteractionUnlockEvent.Invoke(this);
                autofinish = false;
            }
        }
    }

    public void Activate(bool assembled)
    {
        if (assembled != Assembled)
        {
            Assembled = assembled;
            Setup();
        }
        Active = true;
        mCollider.enabled = true;
        mRender.enabled = true;
        autofinish = false;
        // The reservation holds while work is left in the current direction: when assembled until
        // Factor reaches 1, when removed until it falls back to 0.
        Reservation = new CursorReservation(null, null,
            Vector2.zero, () => { return (Assembled && Factor < 1f) || (!Assembled && Factor > 0f); }, 20);
        ManageEvents.ReseveCursor2.Invoke(Reservation);
    }

    public void Setup(bool assembled)
    {
        Active = false;
        Assembled = assembled;
        // Drops any cursor reservation from an earlier Activate before snapping to the new state.
        ManageEvents.DeleteCursorReservation?.Invoke(Reservation);
        Setup();
    }
    private void Setup()
    {
        mCollider.enabled = false;
        autofinish = false;
        if (Assembled)
        {
            transform.position = PutBackTo.position;
            mRender.enabled = true;
            Factor = 0f;
        }
        else
        {
            Factor = 1f;
            transform.position = RemoveTo.transform.position;
            mRender.enabled = false;
        }
    }

    public bool OnScan(bool cursorPointing = true)
    {
        if (Active && cursorPointing)
        {
            LocalizeConfig systemPromptConfig;
            // The SetCursorActive call on the else line is its own statement, so it runs in both
            // cases.
            if (Assembled) systemPromptConfig = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_REMOVE");
            else systemPromptConfig = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_HOLD_TO_INSERT"); ManageEvents.SetCursorActive.Invoke();
            ManageEvents.ShowCursorHints.Invoke(new List<UserInterface.KeyDisplayData>() {
                new UserInterface.KeyDisplayData(RedefinableID.Use, systemPromptConfig)
            });
            return true;
        }
        return false;
    }
    public bool OnClick()
    {
        return Active;
    }
    public bool OnPress(int id)
    {
        if (Active)
        {
            ManageEvents.BlockCameraMove.Invoke();
            if (!autofinish)
            {
                if (Assembled)
                {
                    // With removalSpeed 1 at 60 frames per second each held frame adds about
                    // 0.0167, so roughly 30 frames pass 0.5 and start autofinish.
                    Factor = Mathf.MoveTowards(Factor, 1f, RemovalSpeed());
                    if (Factor > fractionOfDistForAutofinish) autofinish = true;
                }
                else
                {
                    Factor = Mathf.MoveTowards(Factor, 0f, RemovalSpeed());
                    if (Factor < 1 - fractionOfDistForAutofinish) autofinish = true;
                }
                Move(Factor);
                return true;
            }

        }
        return false;

    }

    /// <summary>
    /// Frame-rate independent step: speed in Factor units per second times this frame's duration.
    /// </summary>
    float RemovalSpeed()
    {
        return Time.deltaTime * removalSpeed;
    }

    public bool OnGrab()
    {
        return false;
    }

    public virtual void Move(float f)
    {
        // A new sound instance is made only when none is playing; a still-valid old one is
        // released first.
        if (!minorSound.IsPlaying())
        {
            if (minorSound.isValid())
            {
                minorSound.release();
            }
            minorSound = FMODUnity.RuntimeManager.CreateInstance(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.bolt]);
            minorSound.AttachInstanceToGameObject(gameObject.transform);
            minorSound.setParameterByName("MinorSize", GetMinorSize);
            minorSound.start();
        }
        transform.position = Vector3.Lerp(PutBackTo.position, RemoveTo.position, f);
        // The bar shows work done: f while removing, 1 - f while inserting, and stays only while
        // the element is Active.
        ManageEvents.ShowProgressBar.Invoke(Assembled ? f : 1 - f, "minor", () => Active);
        // Checks the Factor field rather than f, so the sound stops only when the stored progress
        // is at an end.
        if (Factor == 1f || Factor == 0f)
        {
            minorSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            minorSound.release();
        }
    }

    [ExecuteInEditMode]
    public void Move(float f, Vector3 backToPos)
    {
        transform.position = Vector3.Lerp(backToPos, RemoveTo.position, f);
    }

    [ExecuteInEditMode]
    public void RemapInPart(MinorElement remove, MinorElement add)
    {
        var meshOProc = GetComponentInParent<MeshOfPart>();
        if (meshOProc)
        {
            Part part = meshOProc.mPart;
            // Swaps one element for another in the owning part's list; nothing else about either
            // element changes.
            part.mMinorElements.Remove(remove);
            part.mMinorElements.Add(add);
        }
        else
        {
            Debug.LogError("No part found!");
        }
    }

    public void Highlight(bool highlight, Outlinable.OutlineType outlineType, bool allowOutline = true)
    {
        if (!Active)
        {
            // Hover highlighting applies only while inactive and only at the assembly table
            // workspace; the active look is handled by Update.
            if (highlight && IsMinorActive())
            {
                mOutline.SetOutlineType(outlineType);
                mRender.material.color = OutlineColors.GET_COLOR(outlineType);
                mOutline.enabled = allowOutline;
            }
            else
            {
                mRender.material.color = colNormal;
                mOutline.enabled = false;
            }
        }
    }

    public void RestoreMinorElement(float factor)
    {
        Factor = factor;
        Active = false;
        autofinish = false;
        mCollider.enabled = false;
        // Only exactly 0 counts as assembled; for example 0.3 gives a removed element, hidden and
        // placed at RemoveTo, not partway.
        Assembled = Factor == 0f;
        mRender.enabled = Assembled;
        transform.position = Assembled ? PutBackTo.position : RemoveTo.transform.position;
    }

    public int GetMinorSize
    {
        get
        {
            // Uses the bounds diagonal: 0.01 gives 0, 0.02 gives 1, 0.05 gives 2, fed to the
            // sound's size parameter.
            var meshSize = mRender.bounds.size.magnitude;
            if (meshSize <= 0.015f) return 0;
            else if (meshSize > 0.015f && meshSize <= 0.035f) return 1;
            else return 2;
        }
    }

    private bool IsMinorActive()
    {
        return Player.CURRENT_WORKSPACE && Player.CURRENT_WORKSPACE == Workspaces.AssemblyTable.INSTANCE ? true : false;
    }
}
