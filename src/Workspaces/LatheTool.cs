/*
 * Lists lathe hand tools; none is zero, then file, sandPaper and lappingTool.
 */
namespace Workspaces;

public enum LatheTool
{
	none,
	file,
	sandPaper,
	lappingTool
}
