/*
 * Oils parts on the assembly table during the maintenance phase. The rag starts blocked and needs
 * BlockRag(false); after that it is usable only in Maintenance while the player is at that table.
 * Picking it up tweens it to zero scale, and putting it down tweens the scale back and blocks it
 * again. Update and the phase listener put it down when the player leaves the table or the phase
 * changes. A click on a part mesh shows the part's details and oils it if it is not already oiled.
 */
using System;
using UnityEngine;
using UserInterface;
using Workspaces;
using EPOOutline;
using Controllers;

namespace CyriLin
{
public class OilRag : Tool
{
    public AssemblyTable mAssemblyTable;
    public Outlinable mOutline;
    public float ShrinkTime = 0.2f;
    public LeanTweenType ShrinkEase = LeanTweenType.easeInOutSine;

    private Vector3 originalScale;
    private bool isRagBlocked;

    private float blinkTime = 0.1f;
    public override bool CanBeUsed()
    {
        return Quest.CURRENT_PHASE == Phase.Maintenance
            && !isRagBlocked
            && Player.CURRENT_WORKSPACE == mAssemblyTable;
    }

    protected override void Awake()
    {
        // Missing references are only logged; initialisation continues.
        if (!mAssemblyTable || !mOutline) 
            Debug.LogError(String.Format("{0} doesn't have dependencies!", this));
        
        base.Awake();
        FuncsOnUse.Add(OilPart);
        OnPickUpEvent.AddListener(() => {
            LeanTween.scale(this.gameObject, Vector3.zero, ShrinkTime).setEase(ShrinkEase);
        });

        // Captured before any pick-up tween can shrink it, so PutDown restores the authored scale.
        originalScale = transform.localScale;
        ManageEvents.AssemblyPhaseEvent.AddListener(OnAssemblyPhase);
        BlockRag(true);
    }

    private void OnDestroy()
    {
        // The phase event outlives this object, so the listener is removed to stop callbacks into
        // a destroyed rag.
        ManageEvents.AssemblyPhaseEvent.RemoveListener(OnAssemblyPhase);
    }

    private void Update()
    {
        if(Player.CURRENT_WORKSPACE == mAssemblyTable)
        {
            // The outline marks the rag only while it could be picked up; every other path falls
            // through to hide it.
            if (CanBeUsed() && IN_HAND_TOOL != this)
            {
                mOutline.enabled = true;
                return;

            }
        }
        else if(IN_HAND_TOOL == this)
        {
            PutDown();
        }
        mOutline.enabled = false;
    }

    public override void Use(IClickable target, RaycastHit hit, bool click)
    {
        base.Use(target, hit, click);
        MeshOfPart mop = target as MeshOfPart;
        if(mop)
        {
            // Shown for any part mesh click, whether or not OilPart applied oil.
            ManageEvents.ShowPartDetails.Invoke(mop.mPart, false);
        }
    }

    bool OilPart(IClickable c, RaycastHit hit)
    {
        MeshOfPart mop = c as MeshOfPart;
        if (mop)
        {
            Part p = mop.mPart;
            // Already oiled parts are skipped, so oil is applied once per part.
            if (p.IsOiled)
                return false;

            p.ApplyOil();
        }
        return false;
    }

    public override void PutDown()
    {
        base.PutDown();
        LeanTween.scale(this.gameObject, originalScale, ShrinkTime).setEase(ShrinkEase);
        
        BlockRag(true);
    }

    public override bool OnUserCancel()
    {
        return false;
    }

    void OnAssemblyPhase(Phase p)
    {
        // Any other phase, or Maintenance away from the table, drops the rag if it is held.
        if(p == Phase.Maintenance && Player.CURRENT_WORKSPACE == mAssemblyTable)
        {
            mAssemblyTable.Focus(60f, 0.1f);
        }
        else if(IN_HAND_TOOL == this)
        {
            PutDown();
        }
    }
    //+*+*+*+*+*+*+ PUBLIC METHODS +*+*+*+*+*+*+

    protected override NavigationRequest NavigationOnPlayerPicked()
    {
        var data = base.NavigationOnPlayerPicked();
        data.KeyDescriptions.Add(KeyDisplayData.OIL);
        return data;
    }

    public void BlockRag(bool block)
    {
        isRagBlocked = block;
        BlockTool(block);
    }
}
}
