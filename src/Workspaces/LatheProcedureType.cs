/*
 * Lists lathe procedure steps; none is zero, followed by six named procedures.
 */
namespace Workspaces;

public enum LatheProcedureType
{
	none,
	setPart,
	setMachineControl,
	cutting,
	selectTool,
	rearCutOrReaming,
	selectKnife
}
