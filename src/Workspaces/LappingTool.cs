/*
 * A hand tool with no behaviour beyond what HandTool provides.
 */
using UnityEngine;

namespace Workspaces
{
    public class LappingTool : HandTool
    {
    }
}
