/*
 * Vertex-color paint tool for the workspace's current part. SetPaintColor maps a 0 to 1 value onto
 * the single modifier's target level. CanBeUsed requires a clean, non-bare part in the player's
 * current workspace. OnFinished records the paint and its surface before handing off to the base
 * tool.
 */
using System;
using UnityEngine;

namespace CyriLin
{
class PaintTool : VColTool
{
    public Workspaces.WorkOnPart mWorkspace;

    public bool IsMainPaint = false;

    public void SetPaintColor(float f)
    {
        // For f from 0 to 1 the level runs from 30 to 255; f 0.5 gives 142.5, truncated to 142 by
        // the byte cast.
        f = 30f + f * 225f;
        ModifyVC[0].TargetLevel = (byte)f;
            
        Debug.Log(String.Format("Changed paint color to {0} for {1}", (byte)f, name));
    }

    void Start()
    {
        // SetPaintColor sets only ModifyVC[0], so more than one modifier disables the tool.
        if(ModifyVC.Length > 1)
        {
            Debug.LogError(name + " can only support single ModifyVC!");
            enabled = false;
        }
    }

    #region CONTRACT METHODS
    public override bool CanBeUsed()
    {
        if (mWorkspace)
        {
            if (mWorkspace == Player.INSTANCE.CurrentWorkspace && mWorkspace.CurrentIOP != null)
            {

                if (!mWorkspace.CurrentIOP.IsDirty)
                {
                    if(!mWorkspace.CurrentIOP.IsBare) 
                        return true;
                    else
                        return false;
                }
                else return false;
            }
            else return false;
        }
        else
        {
            Debug.LogError("No workspace assigned!");
            return false;
        }
    }
    protected override void OnFinished(InfoOnPart i, Mesh m)
    {

        i.mMainPaint = MainPaint.Painted;

        // Only polished and matt surfaces gain a painted variant; the second test cannot match a
        // surface the first has just changed.
        if (i.mSurface == Surface.Polished)
        {
            i.mSurface = Surface.PolishedPainted;
        }
        if (i.mSurface == Surface.Matt)
        {
            i.mSurface = Surface.MattPainted;
        }
        base.OnFinished(i, m);
    }

    #endregion
}
}
