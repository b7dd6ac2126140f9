/*
 * Hand tool that shapes a ShapeableMesh. Init stores the mesh as the target and starts its shaping
 * with a finish callback. Each click on a ShapeableMesh forwards the hit to the target's Shape,
 * playing the file sound and emitting sawdust at the hit point when Shape reports a change. The
 * finish callback clears the target, which makes CanBeUsed false until Init or SetTarget supplies
 * a new one. The tool's renderer is hidden while held and shown again on put-down.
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
public class FileForWoodShaping : HandTool
{
    public ParticleCtrl[] SawdustParticles;
    ShapeableMesh target { get; set; }

    protected override void Awake()
    {
        base.Awake();
        FuncsOnUse.Add(ModifyVertices);
        OnPickUpEvent.AddListener(GrabbedInHand);

        if (SawdustParticles.Length == 0) Debug.LogError(String.Format("{0} doesn't have dependencies!", this));
    }

    /// <summary>
    /// Reads isInUse before base.Update, which clears it each frame; an idle frame while a target
    /// is set stops the sound.
    /// </summary>
    protected override void Update()
    {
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

    /// <summary>
    /// Sets the target without starting shaping or attaching OnFinished.
    /// </summary>
    public void SetTarget(ShapeableMesh s) => target = s;

    public void Init(System.Action finishAction, ShapeableMesh shapableMesh)
    {
        target = shapableMesh;
        // The combined delegate runs finishAction first, then OnFinished, when the mesh reports
        // completion.
        shapableMesh.StartShaping(finishAction + OnFinished, 1);
    }

    #region CONTRACT METHODS
    public override bool CanBeUsed()
    {
        return target != null;
    }
    bool ModifyVertices(IClickable trg, RaycastHit hit)
    {
        if (target == null)
        {
            Debug.Log("Can't use file without a target!");
            return false;
        }

        // Any ShapeableMesh click is accepted, but the shaping goes to the stored target with this
        // hit, and true is returned even when Shape reports no change.
        if (trg as ShapeableMesh)
        {
            StartToolSound(WorkshopSounds.woodworkingFile);
            if (target.Shape(hit))
            {
                for (int i = 0; i < SawdustParticles.Length; ++i)
                {
                    SawdustParticles[i].RequestEmit();
                    SawdustParticles[i].transform.position = hit.point;
                }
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
        // Drops the target without running the finish callback and blocks the tool.
        target = null;
        BlockTool(true);
    }

    public override string InfoOnWhyCantUseThis()
    {
        return "This file can be used to precisely shape wooden parts.";
    }

    public override string InfoOnToolUses => "<sprite index=1> LMB to use <sprite index=2> to stop working.\n" + $"Holding: {this.name} a tool for precisely removing and shaping wood.";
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

        // The request stays valid only while this tool is the one in hand.
        return new NavigationRequest(() => IN_HAND_TOOL == this, keys, 3000);
    }
    #endregion
}
}
