/*
 * Lists actions after a repack; Nothing is zero and ResetAll is three.
 */
namespace VertPaint;

public enum PostRepackAction
{
	Nothing,
	Close,
	ResetInputTextures,
	ResetAll
}
