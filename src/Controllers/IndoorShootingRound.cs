/*
 * Lists the indoor shooting rounds; NONE is zero, Round1_20m is one.
 */
namespace Controllers;

public enum IndoorShootingRound
{
	NONE,
	Round1_20m,
	Round2_30m,
	Round3_40m
}
