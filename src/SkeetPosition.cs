/*
 * Wraps the waypoint of one skeet shooting position. SetWaypoint requests the waypoint with an
 * optional callback for when it is reached, and DisableWaypoint turns it off.
 */
using Shooting;
using UnityEngine;

public class SkeetPosition : MonoBehaviour
{
    [SerializeField] private int phaseIndex;
    [SerializeField] private UserInterface.Waypoint positionWaypoint;

    public void SetWaypoint(System.Action waypointReachedAction = null)
    {
        positionWaypoint.Request(waypointReachedAction);
    }
    
    public void DisableWaypoint()
    {
        positionWaypoint.DisableWaypoint();
    }
}
