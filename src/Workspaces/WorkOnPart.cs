/*
 * Holds one part at a time in the clone mIPC. A part picked from inventory is discarded from it
 * and loaded into the clone. Putting down either returns CurrentPart to its disassembled locator
 * or stores the info back in inventory. Cancelling leaves the workspace and, only if that works,
 * hands the part back to the player. While a part is loaded, Update requests its info window every
 * frame.
 */
using UnityEngine;
using static Extensions;
using UserInterface;
using I2.Loc;
using CyriLin;

namespace Workspaces
{
    //Now worksapce clones parts instead of supplying actual part, that's why most references to parts are InfoOnParts
    //everywhere with care some parts can be referenced in non workspace classes - tools etc.
    public class WorkOnPart : WorkWithPart
    {
        /// <summary>
        /// Set when the part came from inventory, and cleared when a cancel hands the part back.
        /// </summary>
        protected bool partWasPickedFromInventory;
        //Debug
        public bool BlockInteractions;
        private bool clonerPresented = false;
        
        /// <summary>
        /// When set, PutDownPart restores this real part to the table instead of storing the info
        /// in inventory.
        /// </summary>
        Part CurrentPart { get; set; }
        
        protected override void Awake()
        {
            // Without a clone the workspace disables itself and skips base setup.
            if (!mIPC)
            {
                Debug.LogError($"{this} doesn't have dependancies!");
                enabled = false;
                return;
            }
            base.Awake();
        }

        protected override void Update()
        {
            base.Update();
            if (CurrentIOP != null)
            {
                ManageEvents.RequestPartInfoWindowEvent.Invoke(CurrentIOP);
            }
        }

        public override bool OnUserCancel()
        {
            // If leaving fails, the part stays loaded and the cancel is reported as not handled.
            if (!Leave())
            {
                Debug.LogWarning("Couldn't leave " + name);
                return false;
            }

            if (CurrentIOP != null)
            {
                partWasPickedFromInventory = false;
                // The part goes to the player before the info is cleared and the clone
                // deinitialized.
                Player.INSTANCE.PickItem(Container.GET_AND_INIT(CurrentIOP), false);
                CurrentIOP = null;
                mIPC.Deinit();
            }
            
            return true;
        }

        public virtual bool IsPartEligible(InfoOnPart i)
        {
            // Accepts every part; subclasses narrow this, and GetEligibleParts uses it to filter
            // the inventory.
            return true;
        }

        protected AvailableParts GetEligibleParts()
        {
            return Inventory.GET_AVAILABLE_PARTS(true, IsPartEligible);
        }

        protected virtual void PickFromInventory(InfoOnPart i, Part p)
        {
            // Order matters: the flag is set and the part removed from inventory before it is
            // loaded.
            partWasPickedFromInventory = true;
            Inventory.INSTANCE.DiscardPart(i);
            PartPicked(i);
        }

        protected void PartPicked(InfoOnPart i)
        {
            PickUpPart(i);
            PickPartEvent.Invoke(mIPC);
        }

        protected virtual void PickUpPart(InfoOnPart i, bool reserveCancel = true)
        {
            if (BlockInteractions) { Debug.LogWarning(name + " has blocked interactions!"); return; }

            // Picking the part already held does nothing; a different part first puts the held one
            // down, then loads the new one into the clone.
            if (CurrentIOP != i)
            {
                if (CurrentIOP != null)
                {
                    PutDownPart(CurrentIOP);
                }
                CurrentIOP = i;
                mIPC.Init(i, true);
            }
        }

        protected void PutDownPart(InfoOnPart i)
        {
            if (BlockInteractions) { Debug.LogWarning(name + " has blocked interactions!"); return; }

            // Does nothing when no part is loaded; the argument is used only on the inventory
            // path.
            if (CurrentIOP != null)
            {
                if (CurrentPart)
                {
                    Debug.Log($"Returning part: {CurrentPart}");
                    CurrentPart.SetToInfo();
                    CurrentPart.mMesh.mRenderer.enabled = true;
                    CurrentPart.mMesh.mCollider.enabled = true;
                    // The real part is shown again and moved over 2 s to its disassembled locator,
                    // ending as OnTable.
                    CurrentPart.Move(CurrentPart.locatorDisassembled, 2f, LeanTweenType.easeInOutSine, StatusOfPart.OnTable);
                    CurrentPart = null;
                }
                else
                {
                    Inventory.STORE(i);
                }
                CurrentIOP = null;
                mIPC.Deinit();
                PutDownPartEvent.Invoke(mIPC);
            }
        }

        protected virtual void PutDownOnDisable()
        {
            PutDownPart(CurrentIOP);
        }
        
    }
}
