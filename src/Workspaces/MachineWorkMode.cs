/*
 * Lists machine work modes; none is zero, then create, modify and fix.
 */
namespace Workspaces;

public enum MachineWorkMode
{
	none,
	create,
	modify,
	fix
}
