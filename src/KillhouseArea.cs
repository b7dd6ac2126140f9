/*
 * Trigger zone for the killhouse game, and its areaPhase sets its role. While a game is playing,
 * entering a Game zone moves the controller to GoToExit, and entering a GoToExit zone moves it to
 * EndGame. A LeavingArea zone raises the leaving warning on enter and clears it on exit. Exiting a
 * LeaveArea zone reports it, clears the warning and resets the game. Any collider triggers it.
 */
using Controllers;
using UnityEngine;

public class KillhouseArea : MonoBehaviour
{
    [SerializeField] private KillhousePhase areaPhase;

    private KillhouseGameController killhouseGameController;

    private void Start()
    {
        // Cached once in Start, so KillhouseGameController.INSTANCE must exist by then.
        killhouseGameController = KillhouseGameController.INSTANCE;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (killhouseGameController.isKillhouseGamePlaying)
        {
            // Phase changes are written straight to the controller's field rather than sent as
            // notifications.
            if (areaPhase == KillhousePhase.Game)
            {
                killhouseGameController.currentKillhouseGamePhase = KillhousePhase.GoToExit;
            } else if (areaPhase == KillhousePhase.LeavingArea)
            {
                // Unlike the indoor zone, the warning is raised on entering this zone and cleared
                // on exit.
                killhouseGameController.AreaNotification(KillhousePhase.LeavingArea, true);
            } else if (areaPhase == KillhousePhase.GoToExit)
            {
                killhouseGameController.currentKillhouseGamePhase = KillhousePhase.EndGame;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (killhouseGameController.isKillhouseGamePlaying)
        {
            if (areaPhase == KillhousePhase.LeaveArea)
            {
                killhouseGameController.AreaNotification(KillhousePhase.LeaveArea, true);
                killhouseGameController.AreaNotification(KillhousePhase.LeavingArea, false);

                killhouseGameController.ResetGame();
            }
            
            if (areaPhase == KillhousePhase.LeavingArea)
            {
                killhouseGameController.AreaNotification(KillhousePhase.LeavingArea, false);
            }
        }
    }
}
