/*
 * Lists the indoor shooting phases, with NONE as the default zero value.
 */
namespace Controllers;

public enum IndoorShootingPhase
{
	NONE,
	GoToPosition,
	AttachedToPosition,
	Game,
	EndGame,
	LeaveArea,
	LeavingArea,
	WarmUp
}
