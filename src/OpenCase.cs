/*
 * Animator behaviour for the case-opening state. On entry it fetches the gun case and marks it as
 * waiting for the animation skip. On exit it tells the case that opening finished and stops its
 * sound.
 */
using UnityEngine;

public class OpenCase : StateMachineBehaviour {
    ItemGunCase gunCase;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        gunCase = animator.GetComponent<ItemGunCase>();
        gunCase.IsWaitingForSkipAnim = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Relies on the case stored in OnStateEnter.
        gunCase.OnAnimCaseOpen();
        gunCase.StopCaseSound();
    }
}
