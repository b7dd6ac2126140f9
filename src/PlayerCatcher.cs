/*
 * Holds one inspector-assigned teleportPosition and has no behaviour of its own.
 */
using UnityEngine;

public class PlayerCatcher : MonoBehaviour
{
    public Transform teleportPosition;
}
