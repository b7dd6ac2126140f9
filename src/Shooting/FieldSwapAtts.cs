/*
 * Clicking this object puts every listed attachment's port template into the inventory and, if the
 * combat player holds a gun, announces that the gun picks attachments.
 */
using UnityEngine;

namespace Shooting
{
    class FieldSwapAtts : MonoBehaviour, IClickable
    {
        public Attachment[] attachments;

        public bool OnClick()
        {
            for (int i = 0; i < attachments.Length; i++)
            {
                Inventory.STORE(attachments[i].PortTemplate);
            }

            var e = Controllers.CombatPlayer.INSTANCE.CurrentGun;
            // Templates are stored even without a gun; only the event and the true result depend
            // on one.
            if (e)
            {
                ManageEvents.GunPicksAttachments.Invoke(e);
                return true;
            }
                
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }

        public bool OnPress(int id)
        {
            return false;
        }

        public bool OnScan(bool cursorPointing = true)
        {
            ManageEvents.SetCursorActive.Invoke();
            return true;
        }
    }
}
