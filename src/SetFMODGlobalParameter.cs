/*
 * Sets the global FMOD parameter "CQB Location" to the configured value whenever any collider
 * enters this trigger.
 */
using FMODUnity;
using UnityEngine;

public class SetFMODGlobalParameter : MonoBehaviour
{
    [SerializeField] private float parameterValue;

    private void OnTriggerEnter(Collider other)
    {
        RuntimeManager.StudioSystem.setParameterByName("CQB Location", parameterValue);
    }
}
