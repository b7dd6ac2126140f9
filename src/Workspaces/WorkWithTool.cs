/*
 * Limits the workspace to parts at least one of its tools can be used on. Putting down any of
 * those tools puts the current part down and leaves the workspace.
 */
using static Extensions;
using CyriLin;
using UnityEngine;
using UserInterface;
using I2.Loc;
using UnityEngine.Events;

namespace Workspaces
{
    class WorkWithTool : WorkOnPart
    {
        public CyriLin.Tool[] mTools;

        protected override void Awake()
        {
            base.Awake();
            foreach (var item in mTools)
            {
                item.OnPutDownEvent.AddListener(ToolWasPutDown);
            }
        }

        public override bool IsPartEligible(InfoOnPart i)
        {
            // A part is eligible as soon as one tool accepts it; with no tools every part is
            // rejected.
            foreach (var item in mTools)
            {
                if (item.CanBeUsed(i))
                {
                    return true;
                }
            }
            if (DEBUG)
            {
                Debug.Log($"Part: {i} not eligible for use in: {name}");
            }
            return false;
        }

        private void ToolWasPutDown()
        {
            // The part is put down before leaving, so it is back in inventory or on the table
            // first.
            PutDownPart(CurrentIOP);
            Leave();
        }
    }
}
