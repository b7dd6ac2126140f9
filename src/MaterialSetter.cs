/*
 * Holds a footsteps material value for other components to read.
 */
using UnityEngine;

public class MaterialSetter : MonoBehaviour
{
    public FootstepsMaterials materialValue;
}
