/*
 * Marks the revolver as cocked for as long as the animator stays in this state. It sets both the
 * IsGunCocked parameter and the GunAnimator flag on entry and clears them on exit.
 */
using UnityEngine;

using Controllers;

public class RevolverSkipToCockedIdle : StateMachineBehaviour {
    int hashIsGunCocked;

    GunAnimator gunAnimator;

    void Awake() {
        hashIsGunCocked = Animator.StringToHash("IsGunCocked");
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The GunAnimator is looked up once and reused on later entries.
        if (!gunAnimator)
            gunAnimator = animator.GetComponent<GunAnimator>();

        animator.SetBool(hashIsGunCocked, true);

        gunAnimator.isRevolverCocked = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        gunAnimator.isRevolverCocked = false;
        animator.SetBool(hashIsGunCocked, false);
    }
}
