/*
 * Lists config states, from Current at zero through Required and Available to Blocked.
 */
namespace UserInterface;

public enum ConfigState
{
	Current,
	Required,
	Available,
	Blocked
}
