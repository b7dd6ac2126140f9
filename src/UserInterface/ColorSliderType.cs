/*
 * Lists color slider kinds; hue is zero, which is the default, and alpha is one.
 */
namespace UserInterface;

public enum ColorSliderType
{
	hue,
	alpha
}
