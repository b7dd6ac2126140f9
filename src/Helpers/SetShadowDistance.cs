/*
 * An obsolete component that stores a shadow distance set in the inspector.
 */
using UnityEngine;

namespace Helpers
{
    [System.Obsolete]
    class SetShadowDistance : MonoBehaviour
    {
        [SerializeField] float ShadowDistance = 400;

       void OnEnable()
        {
        }
    }
}
