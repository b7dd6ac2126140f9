/*
 * Lists work statuses in order, from None at zero to Finished at five.
 */
namespace Workspaces;

public enum WorkStatus
{
	None,
	Transition,
	Marking,
	Milling,
	Shaping,
	Finished
}
