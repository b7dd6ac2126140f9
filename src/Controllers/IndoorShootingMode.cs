/*
 * Lists the indoor shooting modes; NONE is the default zero value.
 */
namespace Controllers;

public enum IndoorShootingMode
{
	NONE,
	OneMinute,
	ShootAllTargets
}
