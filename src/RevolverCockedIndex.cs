/*
 * Animator state behaviour that runs when its state exits. It writes NextCockedStateIndex to both
 * the ActualCockedIndex parameter and GunAnimator.revolverCockedIndex, which keeps the two in step
 * for RevolverGetCockedIndex to read back.
 */
using Controllers;
using UnityEngine;

public class RevolverCockedIndex : StateMachineBehaviour
{
    public int NextCockedStateIndex;
    int hashActualCockedIndex;

    private void Awake()
    {
        hashActualCockedIndex = Animator.StringToHash("ActualCockedIndex");
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger(hashActualCockedIndex, NextCockedStateIndex);
        // Requires a GunAnimator on the animator's GameObject; otherwise this line throws.
        animator.GetComponent<GunAnimator>().revolverCockedIndex = NextCockedStateIndex;
    }
}
