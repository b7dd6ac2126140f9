/*
 * Lists the killhouse modes; NONE is the zero default, then random and static.
 */
namespace Controllers;

public enum KillhouseMode
{
	NONE,
	RandomCivilsAndTargets,
	StaticCivilsAndTargets
}
