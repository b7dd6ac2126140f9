/*
 * Sets the RectTransform's height to fit its children laid out in rows, and recomputes only when
 * the child count changes.
 */
using UnityEngine;

namespace UserInterface
{
    [RequireComponent(typeof(RectTransform))]
    internal class HeightByChildCount : MonoBehaviour
    {
        public int RowMaxCount;
        public float RowHeight;

        private int lastChildCount = 0;
        private RectTransform mRect;

        private void Awake()
        {
            mRect = GetComponent<RectTransform>();
        }

        private void Update()
        {
            int currentChildCount = transform.childCount;

            if (currentChildCount != lastChildCount)
            {
                lastChildCount = currentChildCount;

                // Rows round up: 7 children with RowMaxCount 3 and RowHeight 50 give ceil(2.33) =
                // 3 rows, so the height is 150.
                float newRectHeight = Mathf.CeilToInt((float)currentChildCount / RowMaxCount) * RowHeight;
                mRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newRectHeight);
            }
        }
    }
}
