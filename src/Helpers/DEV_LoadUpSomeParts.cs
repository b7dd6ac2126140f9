/*
 * On start, stores every listed part and attachment in the Inventory. It also exposes
 * TEMP_UnlockInteractions, which clears the interaction lock.
 */
using UnityEngine;

namespace Helpers
{
class DEV_LoadUpSomeParts : MonoBehaviour
{
    public InfoOnPart[] LoadTheseParts;
    public AtTemplate[] LoadTheseAttachments;

    void Start()
    {
        foreach (InfoOnPart item in LoadTheseParts)
        {
            Inventory.STORE(item);
        }

        foreach(AtTemplate item in LoadTheseAttachments)
        {
            Inventory.STORE(item);
        }
    }

    public void DEV_ShowInventory()
    {

    }

    public void TEMP_SkipMaintenance()
    {
    }

    [System.Obsolete]
    public void TEMP_SkipAttachments()
    {
        Object.FindObjectOfType<Workspaces.AssemblyTable>();
    }


    public void TEMP_CheckAttInventory()
    {
    }

    public void TEMP_UnlockInteractions()
    {
        Debug.Log("Unlocking interactions.");

        // Sending null is also how BlockInteractions releases its lock.
        ManageEvents.InteractionLockEvent.Invoke(null);
    }
}
}
