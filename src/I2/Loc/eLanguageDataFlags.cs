/*
 * Values 1, 2 and 4 are distinct bits, so they combine with bitwise OR.
 */
namespace I2.Loc;

public enum eLanguageDataFlags
{
	DISABLED = 1,
	KEEP_LOADED = 2,
	NOT_LOADED = 4
}
