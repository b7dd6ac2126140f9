/*
 * Passes the player's trigger entry and exit to the parent machine's EnterMachine, so the parent
 * must have MachineOperations and a layer named Player must exist.
 */
using UnityEngine;

namespace Workspaces {
    public class MachineReactionArea : MonoBehaviour {
        private int playerLayer = -1;
        private MachineOperations machine;

        private void Awake() {
            machine = GetComponentInParent<MachineOperations>();
            playerLayer = LayerMask.NameToLayer("Player");
        }

        private void OnTriggerEnter(Collider other) {
            if (other.gameObject.layer == playerLayer)
                machine.EnterMachine(true);
        }

        private void OnTriggerExit(Collider other) {
            if (other.gameObject.layer == playerLayer)
                machine.EnterMachine(false);
        }
    }
}
