/*
 * Engraves the part currently on a WorkOnPart workspace. A click on that part's clone marks it as
 * electro-engraved, starts the workspace animation, puts the tool down and blocks workspace
 * interactions. The animation's completion callback then unblocks them. A part qualifies only if
 * its template is in a whitelist and it is not yet engraved. The engraved flag is written before
 * the animation runs, so a second engrave is refused even while the animation plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UserInterface;
using Workspaces;
using EPOOutline;
using Controllers;

namespace CyriLin
{
    class ElectrochemEngraver : Tool
    {
        public WorkOnPart mWorkspace;
        public AnimateWorkspace mAnimCtrl;
        public string AnimParamName = "Engrave";

        public List<Template> EligibleForECE = new List<Template>();
        private void Start()
        {
            // Without both references the component disables itself and never registers Use, so
            // clicks do nothing.
            if (mWorkspace == null || mAnimCtrl == null)
            {
                Debug.LogError(String.Format("{0} doesn't have dependancies!", this));
                enabled = false;
                return;
            }
            
            FuncsOnUse.Add(Use);
        }

        /// <summary>
        /// Checks the workspace state first so the per-part overload below is never reached with a
        /// null current part.
        /// </summary>
        public override bool CanBeUsed()
        {
            if(mWorkspace.CurrentIOP == null)
            {
                Debug.LogWarning("Can't engrave without a part!");
                return false;
            }
            if (mWorkspace.BlockInteractions)
                return false;
            return CanBeUsed(mWorkspace.CurrentIOP);
        }

        public override bool CanBeUsed(InfoOnPart i)
        {
            if(!EligibleForECE.Contains(i.mTemplate))
            {
                Debug.Log("Can't engrave this kind of part.");
                return false;
            }
            // Any positive value of the extra property counts as engraved; Engrave writes 1.
            if(i.GetExtraProp(ExtraProperty.ElectroEngraved) > 0)
            {
                Debug.Log("This part is already engraved!");
                return false;
            }
            return true;
        }
        private bool Use(IClickable target, RaycastHit hit)
        {
            Vector3 point = hit.point;

            Debug.Log(String.Format("Using {0} on {1} at {2}", name, target, point));

            InteractivePartClone ipc = target as InteractivePartClone;
            // The null-checking conversion rejects targets that are not clones; clicks on any
            // clone other than the workspace's current part, or while interactions are blocked,
            // are not handled.
            if (ipc && ipc.mInfo == mWorkspace.CurrentIOP && !mWorkspace.BlockInteractions)
            {
                Engrave(ipc);
                return true;
            }

            return false;
        }

        private void Engrave(InteractivePartClone ipc)
        {

            Debug.Log(String.Format("Ordered engraving for {0}", ipc));
            ipc.mInfo.SetExtraProp(ExtraProperty.ElectroEngraved, 1);

            // Within this class BlockInteractions is cleared only in OnEngraveFinished, so the
            // lock set below lasts until the animation reports completion.
            mAnimCtrl.SetTrigger(AnimParamName, OnEngraveFinished, null);

            // Put it down, so the player doesn't glitch out with loooong animations etc.
            PutDown();

            mWorkspace.BlockInteractions = true;
        }

        private void OnEngraveFinished()
        {
            Debug.Log(name + ": Engraving finished");
            mWorkspace.BlockInteractions = false;
        }

    }
}
