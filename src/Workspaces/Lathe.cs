/*
 * Marked obsolete: an Interactive subclass that adds no behaviour of its own.
 */
namespace Workspaces
{
    [System.Obsolete]
    public class Lathe : Interactive
    {

    }
}
