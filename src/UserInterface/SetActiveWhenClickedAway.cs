/*
 * Sets its GameObject's active state to SetTo when the Use input is released with the mouse
 * outside the rect.
 */
using UnityEngine;

namespace UserInterface
{
    [RequireComponent(typeof(RectTransform))]
    internal class SetActiveWhenClickedAway : MonoBehaviour
    {
        [Header("In most cases also add Reserve Cancel to this object!")]
        public RectTransform mRect;
        public bool SetTo;

        private void Awake()
        {
            if (mRect == null)
            {
                mRect = GetComponent<RectTransform>();
            }
        }

        private void Update()
        {
            if (InputAxis.GET(RedefinableID.Use).Up)
            {
                if (!mRect.ContainsWorldSpace(Input.mousePosition))
                {
                    // With SetTo false this deactivates the object, which then stops running
                    // Update.
                    gameObject.SetActive(SetTo);
                }
            }
        }
    }
}
