/*
 * Swaps the image to a highlight colour while a hover component reports the pointer over it. The
 * colour captured in Awake comes back on exit or when the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    [RequireComponent(typeof(Image))]
    internal class ImageColorSwap : MonoBehaviour
    {
        public ActionOnPointerHover mHover;
        public Color ColorHighlighted;

        private Color colorNormal;
        private Image mImage;

        private void Awake()
        {
            mImage = GetComponent<Image>();
            colorNormal = mImage.color;

            mHover.SetActions(new System.Action(OnHoverEnter), new System.Action(OnHoverExit));
        }

        private void OnHoverEnter()
        {
            mImage.color = ColorHighlighted;
        }

        private void OnHoverExit()
        {
            mImage.color = colorNormal;
        }

        /// <summary>
        /// Restoring the colour here keeps the image from staying highlighted if it is turned off
        /// during a hover.
        /// </summary>
        private void OnDisable()
        {
            mImage.color = colorNormal;
        }
    }
}
