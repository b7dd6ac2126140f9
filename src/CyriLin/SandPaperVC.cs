/*
 * Hand tool that sands a ShapeableMesh. Init stores the mesh as the target and starts its shaping
 * with a finish callback that clears the target. Each click on a ShapeableMesh passes the hit to
 * the target's Sand, playing the sandpaper sound and emitting dust at the hit point when Sand
 * reports a change. CanBeUsed depends on the target alone. The renderer is hidden while the tool
 * is held and shown again on put-down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UserInterface;
using Workspaces;
using EPOOutline;
using Controllers;
using I2.Loc;

namespace CyriLin
{
public class SandPaperVC : HandTool
{
    public ParticleCtrl SawdustParticles;
    ShapeableMesh target { get; set; }

    protected override void Awake()
    {
        base.Awake();
        FuncsOnUse.Add(ModifyGreenVC);
        OnPickUpEvent.AddListener(GrabbedInHand);

        // A missing particle controller is only logged; initialisation continues.
        if (!SawdustParticles) Debug.LogError(String.Format("{0} doesn't have dependencies!", this));
    }

    protected override void Update()
    {
        // Checked before base.Update clears isInUse, so an idle frame while a target is set stops
        // the sound.
        if (!isInUse && target != null) StopToolSound();
        base.Update();
    }

    void GrabbedInHand()
    {
        mRenderer.enabled = false;
    }

    public override void PutDown()
    {
        mRenderer.enabled = true;
        base.PutDown();
    }

    public void SetTarget(ShapeableMesh s) => target = s;

    public void Init(System.Action finishAction, ShapeableMesh shapableMesh)
    {
        target = shapableMesh;
        // finishAction runs before OnFinished when the mesh reports completion.
        shapableMesh.StartShaping(finishAction + OnFinished, 2);
    }

    #region CONTRACT METHODS
    public override bool CanBeUsed()
    {
        return target != null;
    }
    bool ModifyGreenVC(IClickable trg, RaycastHit hit)
    {
        if (target == null)
        {
            Debug.Log("Can't use file without a target!");
            return false;
        }

        // Any ShapeableMesh click counts as handled and sands the stored target, even if Sand
        // reports no change.
        if (trg as ShapeableMesh)
        {
            StartToolSound(WorkshopSounds.woodworkingSandpaper);
            if (target.Sand(hit))
            {
                SawdustParticles.RequestEmit();
                SawdustParticles.transform.position = hit.point;
            }
            return true;
        }

        return false;
    }

    void OnFinished()
    {
        Debug.Log(String.Format("Finished with: {0}!", target));
        StopToolSound();
        target = null;
    }

    //This can be used to add small edge cases on reset etc.
    public override void ResetTool()
    {
        // Drops the target without invoking the finish callback and blocks the tool.
        target = null;
        BlockTool(true);
    }

    public override string InfoOnWhyCantUseThis()
    {
        return "This sand paper is used for smoothing surfaces.";
    }

    public override string InfoOnToolUses => "<sprite index=1> LMB to use <sprite index=2> to stop working.";
    public override LocalizeConfig InfoOnTool => new LocalizeConfig("Workspace/L_WORKSPACE_TOOL_FILE_FOR_WOOD_SHAPING_INFO") { localizationParams = { new LocalizationParamsManager.ParamValue { Name = "TOOL_NAME", Value = this.name } } };

    protected override NavigationRequest NavigationOnPlayerPicked()
    {
        var keys = new List<KeyDisplayData>
        {
            KeyDisplayData.PUT_DOWN,
            KeyDisplayData.HINT,
            KeyDisplayData.MANIPULATE_HOR,
            KeyDisplayData.MANIPULATE_VERT,
            KeyDisplayData.WORK
        };

        // Valid only while this sandpaper is the tool in hand.
        return new NavigationRequest(() => IN_HAND_TOOL == this, keys, 3000);
    }
    #endregion
}
}
