/*
 * A tab that, when opened, points a shared scroll view at its own content before running the base
 * open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    internal class ScrollRequestTab : Tab
    {
        public ScrollRect RequestScroll;
        public RectTransform UseRectTransform;

        public override void Open()
        {
            RequestScroll.content = UseRectTransform;
            base.Open();
        }
    }
}
