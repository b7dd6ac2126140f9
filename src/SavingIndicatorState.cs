using UnityEngine;

/// <summary>
/// StateMachineBehavior to be used in the Save & Quit game option. Waits until the animation ended to 
/// disable the indicator.
/// </summary>
public class SavingIndicatorState : StateMachineBehaviour
{
    /// <summary>
    /// Hides the indicator when its animation state exits.
    /// </summary>
    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SetActive(false);
    }
}
