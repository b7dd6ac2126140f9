/*
 * Lists plural categories, numbered from Zero = 0 up to Plural = 5.
 */
namespace I2.Loc;

public enum ePluralType
{
	Zero,
	One,
	Two,
	Few,
	Many,
	Plural
}
