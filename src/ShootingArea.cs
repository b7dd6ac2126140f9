/*
 * Sends ManageEvents.EnableSportShootingTarget true when a collider named "Player" enters and
 * false when it exits, with a second argument of false both times. The null-conditional call makes
 * it do nothing if no handler is subscribed.
 */
using UnityEngine;

public class ShootingArea : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "Player")
        {
            ManageEvents.EnableSportShootingTarget?.Invoke(true, false);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.name == "Player")
        {
            ManageEvents.EnableSportShootingTarget?.Invoke(false, false);
        }
    }
}
