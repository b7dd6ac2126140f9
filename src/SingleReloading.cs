/*
 * On entering its state, sets SingleReload to whether the animator's Ammo count is below the
 * current gun's clip size. For example, Ammo 5 with a clip of 6 gives true, and Ammo 6 gives
 * false.
 */
using UnityEngine;

using Controllers;

public class SingleReloading : StateMachineBehaviour {
    int hashAmmo;
    int hashSingleReload;

    void Awake() {
        hashAmmo = Animator.StringToHash("Ammo");
        hashSingleReload = Animator.StringToHash("SingleReload");
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The clip size comes from CombatPlayer's current gun, not from the animator's own
        // components.
        if (animator.GetInteger(hashAmmo) < CombatPlayer.INSTANCE.CurrentGun.GetStatValue(GunStatisticsType.ClipSize))
            animator.SetBool(hashSingleReload, true);
        else
            animator.SetBool(hashSingleReload, false);
    }
}
