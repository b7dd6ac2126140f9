/*
 * Keeps its GameObject active only while the shadows setting is at or below
 * MininimumShadowValueToEnable; with the default 0 it shows only at 0 or less. It unsubscribes
 * only in OnDestroy, so it can reactivate itself.
 */
using UnityEngine;

namespace Helpers
{
    class EnableOnShadowsDisabled : MonoBehaviour
    {
        [SerializeField]
        private int MininimumShadowValueToEnable;

        void Start()
        {
            Settings.SHADOWS_.Subscribe(OnShadows, true);
        }

        void OnShadows(int i)
        {
            gameObject.SetActive(i <= MininimumShadowValueToEnable);
        }

        private void OnDestroy()
        {
            Settings.SHADOWS_.Unsubscribe(OnShadows);
        }
    }
}
