/*
 * While enabled, registers BlockEscape as an escape reservation on Player, and re-registers it
 * each time it is invoked.
 */
using UnityEngine;

public class BlockUserEscape : MonoBehaviour
{
    private void OnEnable()
    {
        Player.RESERVE_ESCAPE(BlockEscape);
    }
    private void OnDisable()
    {
        Player.REMOVE_RESERVATION_FOR_ESCAPE(BlockEscape);
    }

    private void BlockEscape()
    {
        Player.RESERVE_ESCAPE(BlockEscape);
    }
}
