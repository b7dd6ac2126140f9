/*
 * Decides when a bead-blasting hand tool may be used on the part in its workspace. When the base
 * vertex-colour tool reports the job finished, it writes the clean, matt, bare state into that
 * part's info and puts the tool down.
 */
using I2.Loc;
using UnityEngine;
using Workspaces;

namespace CyriLin{
	/// <summary>
	/// A beadblasting tool.
	/// It's responsible for blasting dirt off a part, matting it and removing existing paint
	///<para>Attach script to hand tool prefab</para>
	/// </summary>
    class Sandblaster : VColTool
    {
        public WorkOnPart mWorkspace;

        /// <summary>
        /// Usable only when a workspace is assigned, is not blocking interactions, is the player's
        /// current workspace and holds a part that is either dirty and unbroken or not yet matt.
        /// Every other case logs and returns false.
        /// </summary>
        public override bool CanBeUsed()
        {
            if (mWorkspace)
            {
                if (mWorkspace.BlockInteractions)
                {
                    return false;
                }
                if (mWorkspace == Player.INSTANCE.CurrentWorkspace)
                {
                    var i = mWorkspace.CurrentIOP;
                    if (i != null)
                    {
                       
                            if (i.IsDirty && ! i.IsBroken)
                            {
                                return true;
                            }
                        
                            if (i.mSurface != Surface.Matt)
                            {
                                return true;
                            }
                     
                      
                    }
                }
                Debug.Log("Can't use " + name + " now!");
                return false;
            }
            Debug.LogError("No workspace assigned!");
            return false;
        }

        /// <summary>
        /// Overwrites coating, surface and paint before base.OnFinished, which clears the current
        /// target and hands the modifiers to the same part info.
        /// </summary>
        protected override void OnFinished(InfoOnPart i, Mesh m)
        {
            i.mCoating = Coating.CleanStock;
            i.mSurface = Surface.Matt;
            i.mMainPaint = MainPaint.Bare;
            PutDown();
            base.OnFinished(i, m);
        }

        public override string InfoOnToolUses => "<sprite index=1> LMB to use <sprite index=2> to stop working.\n" +
                                            "Holding " + name + " a tool for blasting dirt and matting the surface.";
        public override string InfoOnWhyCantUseThis() => "This beadblaster is used to blast dirt off a part, it is also matting the surface.";
        public override LocalizeConfig InfoOnTool
        {
            get
            {
                // The TOOL_NAME parameter feeds this object's name into the localized text.
                var loc = new LocalizeConfig("Workspace/L_WORKSPACE_TOOL_SANDBLASTER_INFO");
                loc.localizationParams.Add(new LocalizationParamsManager.ParamValue{ Name = "TOOL_NAME", Value = name});
                return loc;
            }
        }
    }
}
