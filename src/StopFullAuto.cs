/*
 * Clears FireFullAuto whenever this animator state is left, so full-auto firing does not carry on
 * past the state.
 */
using UnityEngine;

using Controllers;

public class StopFullAuto : StateMachineBehaviour {
    int hashFireFullAuto;

    void Awake() {
        hashFireFullAuto = Animator.StringToHash("FireFullAuto");
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetBool(hashFireFullAuto, false);
    }
}
