/*
 * Drives one animator bool for a pickup's trunk and door. The door opens when a Player-layer
 * collider enters the trigger and closes when it leaves. The trunk opens only through explicit
 * calls.
 */
using UnityEngine;

public class PickupOpener : MonoBehaviour
{
    public Animator anim;

    [SerializeField]
    private bool openTrunk = false;
    [SerializeField]
    private bool openDoor = false;

    public string paramName = "";

    private int playerLayer;

    // Start is called before the first frame update
    void Start()
    {
        playerLayer = LayerMask.NameToLayer("Player");

        if (!anim)
        {
            Debug.LogError(string.Format("{0} doesn't have dependencies!", this));
        }
    }

    public void OpenTrunk(bool open)
    {
        if (openTrunk)
        {
            SetBool(open);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            if (openDoor)
            {
                SetBool(true);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Clears the bool even when openDoor is false, so leaving the trigger also resets a trunk
        // opened through the same parameter.
        if (other.gameObject.layer == playerLayer)
        {
            SetBool(false);
        }
    }

    /// <summary>
    /// Unlike OpenTrunk, this ignores the openTrunk flag.
    /// </summary>
    public void InstantOpenTrunk()
    {
        SetBool(true);
    }

    private void SetBool(bool value)
    {
        if (anim)
        {
            anim.SetBool(paramName, value);
        }
    }
}
