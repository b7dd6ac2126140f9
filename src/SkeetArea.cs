/*
 * Trigger zone for the skeet game, active only for colliders named "Player" while a game is
 * playing. Exiting a LeavingSkeetArea zone raises the leaving warning. Exiting a LeaveSkeetArea
 * zone reports it, clears the warning and ends the game. Entering any such zone sends GoToPosition
 * with false.
 */
using Controllers;
using UnityEngine;

public class SkeetArea : MonoBehaviour
{
    [SerializeField] private SkeetMainPhase areaPhase;

    private SkeetGameController skeetGameController;
    private void Start()
    {
        // Cached once in Start, so SkeetGameController.INSTANCE must already be set by then.
        skeetGameController = SkeetGameController.INSTANCE;
    }
    
    private void OnTriggerExit(Collider other)
    {
        if (other.name == "Player" && skeetGameController.isSkeetPlaying)
        {
            if (areaPhase == SkeetMainPhase.LeavingSkeetArea)
            {
                skeetGameController.AreaNotification(SkeetMainPhase.LeavingSkeetArea, true);
            }
            else if (areaPhase == SkeetMainPhase.LeaveSkeetArea)
            {
                skeetGameController.AreaNotification(SkeetMainPhase.LeaveSkeetArea, true);
                skeetGameController.AreaNotification(SkeetMainPhase.LeavingSkeetArea, false);
                
                skeetGameController.EndGame();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "Player" && skeetGameController.isSkeetPlaying)
        {
            // This runs on entry whatever areaPhase the zone has.
            skeetGameController.AreaNotification(SkeetMainPhase.GoToPosition, false);
        }
    }
}
