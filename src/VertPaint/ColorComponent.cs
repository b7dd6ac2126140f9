/*
 * Names the four color channels in order, R = 0 through A = 3.
 */
namespace VertPaint;

public enum ColorComponent
{
	R,
	G,
	B,
	A
}
