/*
 * On entering its state it stores the animator's gun case, and on leaving it tells that case the
 * closing animation finished.
 */
using UnityEngine;

public class PackCase : StateMachineBehaviour {
    ItemGunCase gunCase;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        gunCase = animator.GetComponent<ItemGunCase>();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        gunCase.OnAnimCaseClose();
    }
}
