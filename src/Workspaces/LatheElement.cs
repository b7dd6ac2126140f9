/*
 * Lists lathe elements; none is the zero default, and the last is toolPostLock = 8.
 */
namespace Workspaces;

public enum LatheElement
{
	none,
	apron,
	sideFeed,
	upperFeed,
	rear,
	rotControl,
	chuck,
	toolPost,
	toolPostLock
}
