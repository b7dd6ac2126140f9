/*
 * Keeps Player's transitions blocked while this component is enabled. It registers itself with
 * Player on enable and removes itself on disable.
 */
using UnityEngine;

namespace Helpers
{
class BlockPlayerFromTransitions : MonoBehaviour
{
    private void OnEnable() => Player.BLOCK_TRANSITIONS(this);
    private void OnDisable() => Player.UNBLOCK_TRANSITIONS(this);
}
}
