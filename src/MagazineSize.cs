/*
 * Animator state behaviour that, on entering its state, copies the gun's clip size statistic into
 * the MagazineSize integer parameter.
 */
using UnityEngine;
using Controllers;

public class MagazineSize : StateMachineBehaviour {
    int MagazineSizeHash;

    void Awake() {
        MagazineSizeHash = Animator.StringToHash("MagazineSize");
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // The cast truncates, so a clip size of 7.9 would become 7.
        animator.SetInteger(MagazineSizeHash, (int)(animator.GetComponent<GunAnimator>().mGun.GetStatValue(GunStatisticsType.ClipSize)));
    }
}
