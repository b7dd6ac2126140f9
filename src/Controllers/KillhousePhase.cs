/*
 * Lists the killhouse phases; NONE is the zero default for unset fields.
 */
namespace Controllers;

public enum KillhousePhase
{
	NONE,
	GoToStartPosition,
	AttachedToPosition,
	Game,
	GoToExit,
	EndGame,
	LeaveArea,
	LeavingArea
}
