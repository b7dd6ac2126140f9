/*
 * Attachment whose Activated flag turns on when enabled on the combat player's current gun and off
 * when disabled.
 */
using UnityEngine;

public class ActivatableAttachment : Attachment
{
    public bool Activated = true;
    void OnEnable()
    {
        Gun currentGun = Controllers.CombatPlayer.INSTANCE.CurrentGun;
        if (currentGun && currentGun == GetComponentInParent<Gun>())
        {
            Activated = true;
        }
    }

    void OnDisable()
    {
        Activated = false;
    }
}
