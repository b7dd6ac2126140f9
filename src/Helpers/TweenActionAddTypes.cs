/*
 * Lists how tween actions are added; NONE is zero, append is one.
 */
namespace Helpers;

public enum TweenActionAddTypes
{
	NONE,
	append
}
