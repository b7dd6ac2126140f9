/*
 * Trigger zone for the target shooting game, active only for colliders named "Player" while a game
 * is playing. Exiting a LeavingArea zone raises the leaving warning. Exiting a LeaveArea zone
 * reports it, clears the warning and ends the game. Entering any such zone sends GoToPosition with
 * false.
 */
using Controllers;
using UnityEngine;

public class TargetShootingArea : MonoBehaviour
{
    [SerializeField] private TargetShootingPhase areaPhase;
    
    private TargetShootingGameController targetShootingGameController;
    private void Start()
    {
        // Cached once in Start, so TargetShootingGameController.INSTANCE must already be set by
        // then.
        targetShootingGameController = TargetShootingGameController.INSTANCE;
    }
    
    private void OnTriggerExit(Collider other)
    {
        if (other.name == "Player")
        {
            if (targetShootingGameController.isTargetGamePlaying)
            {
                if (areaPhase == TargetShootingPhase.LeavingArea)
                {
                    targetShootingGameController.AreaNotification(TargetShootingPhase.LeavingArea, true);
                }
                else if (areaPhase == TargetShootingPhase.LeaveArea)
                {
                    // The exit is reported and the warning cleared before EndGame runs.
                    targetShootingGameController.AreaNotification(TargetShootingPhase.LeaveArea, true);
                    targetShootingGameController.AreaNotification(TargetShootingPhase.LeavingArea, false);
                
                    targetShootingGameController.EndGame();
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "Player")
        {
            if (targetShootingGameController.isTargetGamePlaying)
            {
                // This runs on entry whatever areaPhase the zone has, and it clears the
                // GoToPosition notice.
                targetShootingGameController.AreaNotification(TargetShootingPhase.GoToPosition, false);
            }            
        }
    }
}
