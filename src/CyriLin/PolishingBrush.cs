/*
 * Push-towards tool that polishes the workspace's current part. It is usable only in the player's
 * current workspace, while interactions are unblocked and the part is present, clean and not
 * broken. On completion it marks the surface polished and the paint bare, then the base class puts
 * the tool down.
 */
using System;
using UnityEngine;
using UserInterface;
using Workspaces;
using EPOOutline;
using Controllers;
using I2.Loc;

namespace CyriLin
{
class PolishingBrush : PushTowards
{
    public WorkOnPart mWorkspace;

    public override bool CanBeUsed()
    {
        if (mWorkspace)
        {
            if (mWorkspace.BlockInteractions) return false;
            if (mWorkspace == Player.INSTANCE.CurrentWorkspace)
            {
                return CanBeUsed(mWorkspace.CurrentIOP);
            }
            else
            {
                // Reached when the brush's workspace is not the player's current one.
                Debug.Log(String.Format("Can't use {0} now!", this));
                return false;
            }
        }
        else
        {
            Debug.LogError("No workspace assigned!");
            return false;
        }
    }

    public override bool CanBeUsed(InfoOnPart i)
    {
        if (i == null) return false;
        return (!i.IsDirty && !i.IsBroken);
    }
    protected override void OnFinished(InfoOnPart i, Mesh m)
    {
        i.mSurface = Surface.Polished;
        // Polishing sets the main paint back to bare, so a previously painted part loses its
        // painted state.
        i.mMainPaint = MainPaint.Bare;
        base.OnFinished(i, m);
    }

    public override string InfoOnWhyCantUseThis()
    {
        return "You can polish metal parts on this Sander.";
    }

    public override string InfoOnToolUses => "<sprite index=1> LMB to press, move mouse to manipulate <sprite index=2> to stop working.\n" + $"Using {this.name} a tool for polishing metal surfaces.";
    public override LocalizeConfig InfoOnTool => new LocalizeConfig("Workspace/L_WORKSPACE_TOOL_POLISHING_BRUSH_INFO") { localizationParams = { new LocalizationParamsManager.ParamValue { Name = "TOOL_NAME", Value = this.name } } };
}
}
