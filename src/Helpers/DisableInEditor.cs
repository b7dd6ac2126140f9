/*
 * On Awake, activates every GameObject listed in Targets; this component deactivates nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Helpers
{
    public class DisableInEditor : MonoBehaviour
    {
        [Header("Playing in Unity Editor - targets will be disable, else - enabled.")]
        [SerializeField]
        private List<GameObject> Targets;

        void Awake()
        {
            foreach (var g in Targets)
            {
                g.SetActive(true);
            }
        }
    }
}
