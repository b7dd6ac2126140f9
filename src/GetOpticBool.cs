/*
 * Animator state behaviour that, on entering its state, sets GunHasOptic to whether the gun's
 * current configuration index equals OpticConfiguration.
 */
using Controllers;
using UnityEngine;

public class GetOpticBool : StateMachineBehaviour {
    public int OpticConfiguration;

    int GunHasOpticHash;

    void Awake() {
        // The parameter hash is computed once so that state entry does no string hashing.
        GunHasOpticHash = Animator.StringToHash("GunHasOptic");
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetBool(GunHasOpticHash, animator.GetComponent<GunAnimator>().mGun.CurrentConfig == OpticConfiguration);
    }
}
