/*
 * Keeps its GameObject active only while the shadows setting is at least
 * MininimumShadowValueToEnable (default 1). It subscribes in Start and unsubscribes only in
 * OnDestroy, so it can reactivate itself.
 */
using UnityEngine;

namespace Helpers
{
    class EnableOnShadows : MonoBehaviour
    {
        [SerializeField]
        private int MininimumShadowValueToEnable = 1;

        void Start()
        {
            Settings.SHADOWS_.Subscribe(OnShadows, true);
        }

        void OnShadows(int i)
        {
            gameObject.SetActive(i >= MininimumShadowValueToEnable);
        }

        private void OnDestroy()
        {
            Settings.SHADOWS_.Unsubscribe(OnShadows);
        }
    }
}
