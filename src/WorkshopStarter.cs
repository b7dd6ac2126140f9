/*
 * Sets up the workshop scene at start. It either restores a loaded save through a coroutine or
 * starts a new game one frame later. It then teleports the player to the car spot when returning
 * from shooting, and to the workshop spot otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class WorkshopStarter : MonoBehaviour {

    [SerializeField] Transform workshopTeleport = default;
    [SerializeField] Transform carTeleport = default;

    public UnityEvent InitialStartEvent;

    void Start() {
        // Loading happens first so the GameLoaded check below can see the save.
        if (Player.INSTANCE.DEV_LoadLastSave) {
            SaveLoadManager.INSTANCE.LoadLastSave();
        }

        if (SaveLoadManager.INSTANCE.GameLoaded) {
            Player.INSTANCE.IsGameLoading = true;
            StartCoroutine(SaveLoadManager.INSTANCE.RestoreGameState());
        }
        else {
            StartCoroutine(StartNewGame());
        }

        // Runs right after the coroutine is started, without waiting for it to finish. The flag is
        // cleared so the next start uses the workshop spot.
        Player.INSTANCE.Teleport(Player.INSTANCE.BackFromShooting ? carTeleport : workshopTeleport, true);
        Player.INSTANCE.BackFromShooting = false;
    }
    
    IEnumerator StartNewGame()
    {
        Debug.Log("<b>Workshop starter, wait and start new game.</b>");
        // Waiting one frame lets the scene's other Start methods run before the new game is
        // generated.
        yield return null;

        Internetz.INSTANCE.GenerateStartingQuestsAndAuctions();
        Player.INSTANCE.GenerateInitialPaints();
        Player.INSTANCE.SetNameToSteam();
        ManageEvents.QuestRestored.Invoke(null);
        // The ready events fire only after quests, auctions and paints have been generated.
        ManageEvents.GameReadyEvent.Invoke();

        InitialStartEvent.Invoke();

        Player.INSTANCE.WorkshopLoaded();

        StartCoroutine(Player.INSTANCE.GeneratePaintsSprites());
	}
}
