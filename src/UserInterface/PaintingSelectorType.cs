/*
 * Lists painting selector kinds; paint is zero, so none is not the default.
 */
namespace UserInterface;

public enum PaintingSelectorType
{
	paint,
	sticker,
	weathering,
	removePaint,
	removeSticker,
	none
}
