/*
 * Trigger zone for the indoor shooting game, and its areaPhase sets its role. While a game is
 * playing, entering a LeavingArea zone clears the leaving warning and exiting it raises the
 * warning. Exiting a LeaveArea zone reports the exit, clears the warning and resets the game. No
 * collider filtering is done, so any collider that triggers counts.
 */
using Controllers;
using UnityEngine;

public class IndoorShootingArea : MonoBehaviour
{
    [SerializeField] private IndoorShootingPhase areaPhase;

    private IndoorShootingGameController indoorShootingGameController;

    private void Start()
    {
        // The singleton is read once in Start, so the controller's INSTANCE must already be set by
        // then.
        indoorShootingGameController = IndoorShootingGameController.INSTANCE;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (indoorShootingGameController.isIndoorShootingPlaying && areaPhase == IndoorShootingPhase.LeavingArea)
        {
            indoorShootingGameController.AreaNotification(IndoorShootingPhase.LeavingArea, false);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (indoorShootingGameController.isIndoorShootingPlaying)
        {
            if (areaPhase == IndoorShootingPhase.LeaveArea)
            {
                // The exit is reported before the warning is cleared and the game is reset.
                indoorShootingGameController.AreaNotification(IndoorShootingPhase.LeaveArea, true);
                indoorShootingGameController.AreaNotification(IndoorShootingPhase.LeavingArea, false);

                indoorShootingGameController.ResetGame();
            }

            if (areaPhase == IndoorShootingPhase.LeavingArea)
            {
                indoorShootingGameController.AreaNotification(IndoorShootingPhase.LeavingArea, true);
            }
        }
    }
}
