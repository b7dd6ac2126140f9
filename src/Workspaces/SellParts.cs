/*
 * A workspace that can be used only while the inventory holds stored parts or attachments. On
 * entry it opens the sell window and passes it a callback that leaves the workspace.
 */
using UnityEngine;

namespace Workspaces {
    class SellParts : Workspace {

        protected override void Awake() {
            base.Awake();

            PlayerEnteredEvent.AddListener(OnEnter);
        }

        public override bool InteractiveWithNothing() {
            return Inventory.COUNT_STORED_PARTS() > 0 || Inventory.COUNT_STORED_ATTACHMENTS() > 0;
        }

        public override bool CanBeUsed() {
            return InteractiveWithNothing();
        }

        public void OnEnter() {
            ManageEvents.ShowSellParts.Invoke(delegate {
                Leave();
            });
        }
    }
}
