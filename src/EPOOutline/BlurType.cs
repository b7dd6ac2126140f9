/*
 * Lists the blur kinds: a box blur and three Gaussian kernel sizes.
 */
namespace EPOOutline;

public enum BlurType
{
	BoxBlur,
	Gaussian5x5,
	Gaussian9x9,
	Gaussian13x13
}
