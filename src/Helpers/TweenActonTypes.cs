/*
 * Lists the TweenActonTypes actions; NONE is zero, waitTime is four.
 */
namespace Helpers;

public enum TweenActonTypes
{
	NONE,
	moveLocal,
	rotateLocal,
	moveAndRotateLocal,
	waitTime
}
