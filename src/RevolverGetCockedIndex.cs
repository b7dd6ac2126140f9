/*
 * When its state is entered, this copies GunAnimator.revolverCockedIndex back into the
 * ActualCockedIndex animator parameter, restoring the value RevolverCockedIndex stored.
 */
using Controllers;
using UnityEngine;

public class RevolverGetCockedIndex : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger("ActualCockedIndex", animator.GetComponent<GunAnimator>().revolverCockedIndex);
	}
}
