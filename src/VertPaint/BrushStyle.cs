/*
 * Lists brush styles; None is the zero default, then Circle, Disc and Sphere.
 */
namespace VertPaint;

public enum BrushStyle
{
	None,
	Circle,
	Disc,
	Sphere
}
