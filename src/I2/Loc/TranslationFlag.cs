/*
 * Byte-backed flags where Normal is 1 and AutoTranslated is 2; zero has no name.
 */
namespace I2.Loc;

public enum TranslationFlag : byte
{
	Normal = 1,
	AutoTranslated
}
