/*
 * Sizes the rect to the screen plus a margin on each axis once in Awake or when Resize is called,
 * for example 1920 by 1080 with margin 50 gives 1970 by 1130.
 */
using UnityEngine;

namespace Workspaces
{
    [System.Obsolete]
    [RequireComponent(typeof(RectTransform))]
    class ResizePC : MonoBehaviour
    {
        public float Margin = 50f;
        RectTransform mRect;

        private void Awake()
        {
            mRect = GetComponent<RectTransform>();
            Resize();
        }

        public void Resize() => mRect.sizeDelta = new Vector2(Screen.width + Margin, Screen.height + Margin);
    }
}
