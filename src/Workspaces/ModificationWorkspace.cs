/*
 * Part workspace where the player applies one of several shop operations to the current part.
 * Awake checks the operation list and routes clicks on the part display to OnPartClicked. Choosing
 * an operation starts an animation and blocks interaction. At the animation's keypoint,
 * OperationFinished applies the operation, rebuilds the part display and marks the work finished.
 * The finished part then goes back to the player either by clicking it or through the next
 * PickUpPart, and the workspace is left.
 */
using Misc;
using UnityEngine;

namespace Workspaces
{
    public class ModificationWorkspace : WorkOnPart
    {
        public ShopOperation[] AvailableOperations;
        public AnimateWorkspace mAnimCtrl;

        private bool finished;

        protected override void Awake()
        {
            base.Awake();

            // Without the array the component disables itself and skips hooking the part click.
            // Null entries are only logged.
            if (AvailableOperations == null)
            {
                Debug.LogError($"{this + ""} doesn't have dependencies!");
                enabled = false;
                return;
            }

            foreach(var o in AvailableOperations)
                if(o == null)
                    Debug.Log($"Null SO assigned in {this}!");


            mIPC.SetOnClick(OnPartClicked);
        }

        /// <summary>
        /// Ignored while an operation animation blocks interaction. With a part present, the part
        /// goes to the player inside a container, the display is cleared and the workspace is left.
        /// </summary>
        private void OnPartClicked()
        {
            if (BlockInteractions) return;
            if(CurrentIOP != null)
            {
                Player.INSTANCE.PickItem(Container.GET_AND_INIT(CurrentIOP), false);
                mIPC.Deinit();
                CurrentIOP = null;
                Leave(null);
                finished = false;
            }
        }

        protected override void PutDownOnDisable(){/* leaving part in wp */}

        public override bool OnUserCancel()
        {
            return Leave(null);
        }

        /// <summary>
        /// A part is eligible if at least one operation accepts it; an empty array accepts nothing.
        /// </summary>
        public override bool IsPartEligible(InfoOnPart i)
        {
            foreach(var o in AvailableOperations)
            {
                if(o.Eligible(i)) return true;
            }
            return false;
        }

        /// <summary>
        /// Once an operation has finished, a pickup hands the modified part back instead of taking
        /// a new one. Leave is deferred until the player's transition completes.
        /// </summary>
        protected override void PickUpPart(InfoOnPart i, bool reserveCancel = true)
        {
            if (finished)
            {
                Player.INSTANCE.PickItem(Container.GET_AND_INIT(CurrentIOP), false);
                mIPC.Deinit();
                CurrentIOP = null;
                finished = false;
                Player.INSTANCE.OnTransitionFinished.Add( () => Leave(null) );
            }
            else base.PickUpPart(i, reserveCancel);
        }

        public void UserChooseOperation(ShopOperation o)
        {
            //This triggers animation and then at keypoint OperationFinished() is called.
            mAnimCtrl.SetTrigger(o.AnimTriggerHash, 
                () => OperationFinished(o), null);
            BlockInteractions = true;
        }

        /// <summary>
        /// Clearing BlockInteractions re-allows clicks. Setting finished makes the next PickUpPart
        /// or part click return the part.
        /// </summary>
        public void OperationFinished(ShopOperation o)
        {
            BlockInteractions = false;
            mIPC.Deinit();

            //changes made in current o aren't saved back to CurrentIOP, forcing mIPC to reinit with CurrentIOP.
            o.FinishOperation(CurrentIOP);
            mIPC.Init(CurrentIOP, true, null);

            finished = true;
        }
    }
}
