/*
 * Keeps Player's FPP blocked while this component is enabled. It registers itself with Player on
 * enable and removes itself on disable.
 */
using UnityEngine;

namespace Helpers
{
class BlockFPPWhileEnabled : MonoBehaviour
{
    private void OnEnable() => Player.BLOCK_FPP(this);
    private void OnDisable() => Player.UNBLOCK_FPP(this);
}
}
