/*
 * Clickable element whose click listeners are replaced by a single collect callback when enabled,
 * and cleared when reset.
 */
using UnityEngine.Events;

namespace Workspaces
{
    public class CNCPartsCollector : MachineInteractableElement
    {
        public void EnableCollectingParts(UnityAction onCollect)
        {
            EnableElement(true);
            ClickEvent.RemoveAllListeners();
            ClickEvent.AddListener(onCollect);
        }

        public void ResetCollector()
        {
            EnableElement(false);
            ClickEvent.RemoveAllListeners();
        }
    }
}
