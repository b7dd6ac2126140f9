/*
 * Lists decal kinds; Basic is the zero default and Shotgun is one.
 */
namespace Shooting;

public enum DecalType
{
	Basic,
	Shotgun
}
