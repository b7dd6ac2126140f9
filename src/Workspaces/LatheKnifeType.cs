/*
 * Lists lathe knife types; barrelCrowning is zero, so it is the default.
 */
namespace Workspaces;

public enum LatheKnifeType
{
	barrelCrowning,
	barrelThreading,
	boltFacing,
	drill,
	mediumThreaddingBit,
	smallThreaddingBit,
	grip,
	gauge12ThreaddingBit,
	gauge12Reamer
}
