/*
 * Activates the player's GameObject TimeToWait seconds after this component wakes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
class DEV_EnablePlayerDelayed : MonoBehaviour
{
    public float TimeToWait = 0.1f;

    void Awake()
    {
        StartCoroutine(WaitAndEnablePlayer());
    }

    IEnumerator WaitAndEnablePlayer()
    {
        yield return new WaitForSeconds(TimeToWait);

        // The extra yield waits one more frame after the timer before the player is activated.
        yield return null;

        Player.INSTANCE.gameObject.SetActive(true);
    }

}
}
