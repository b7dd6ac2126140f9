/*
 * Lists the main skeet phases; NONE is the zero default value.
 */
namespace Controllers;

public enum SkeetMainPhase
{
	NONE,
	GoToPosition,
	SetPlayerAtPosition,
	LeavingSkeetArea,
	LeaveSkeetArea
}
