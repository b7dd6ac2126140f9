/*
 * Places a localized tutorial message next to a highlighted rect and shows the one arrow that
 * points toward it. On each axis the rect's center is compared with the middle of the screen,
 * which picks the side the message sits on, its pivot and an arrow index. With no rect, the
 * message is centered and no arrow is shown.
 */
using UnityEngine;
using TMPro;

namespace UserInterface
{
    public class TutorialMessageWindow : LocalizedMessage
    {
        [SerializeField] private RectTransform messageRect = null;
        /// <summary>
        /// SetToRect indexes this array from 0 to 3, so it needs four entries: +2 when the rect's
        /// center is on the right half, +1 when its y is at least half the screen height.
        /// </summary>
        [SerializeField] private GameObject[] arrows = new GameObject[4];
        [SerializeField] private Vector2 positionOffset = new Vector2(50f, 0f);
        [SerializeField] private bool DEBUG = false;

        private Coroutine setToRectRoutine = null;
        private Vector2 half = new Vector2(0.5f, 0.5f);

        //set with already set up conf
        public void SetMessageAndRect(LocalizeConfig message, RectTransform rect)
        {
            SetMessage(message);
            gameObject.SetActive(true);
            SetToRect(rect);
        }

        private void SetToRect(RectTransform rect)
        {
            // All arrows are hidden first, so at most one stays on.
            for (int i = 0; i < arrows.Length; i++)
            {
                arrows[i].SetActive(false);
            }
            if (rect == null)
            {
                if (DEBUG)
                {
                    Debug.Log($"{this} set to center.");
                }
                messageRect.pivot = half;
                messageRect.localPosition = Vector3.zero;
                return;
            }
            float xMult = 1f;
            float yMult = 1f;

            var worldRect = rect.GetWorldRect();
            if (DEBUG)
            {
                Debug.Log($"{this} set to: {worldRect.center}.");
            }
            var pivot = Vector2.one;
            var target = Vector2.one;

            int arrowIdx = 0;

            // Example with the default offset (50, 0): a rect centered left of the middle gets
            // pivot.x 0 and x = xMax - 50, so the message's left edge starts 50 units inside the
            // rect's right edge.
            if (worldRect.center.x < Screen.width / 2)
            {
                xMult = -1f;
                target.x = worldRect.xMax;
                pivot.x = 0f;
            }
            else
            {
                target.x = worldRect.xMin;
                pivot.x = 1f;
                arrowIdx += 2;
            }
            if (worldRect.center.y < Screen.height / 2)
            {
                yMult = -1f;
                target.y = worldRect.yMax;
                pivot.y = 0f;
            }
            else
            {
                target.y = worldRect.yMin;
                pivot.y = 1f;
                arrowIdx += 1;
            }
            messageRect.pivot = pivot;
            messageRect.transform.position = target + new Vector2(positionOffset.x * xMult, positionOffset.y * yMult);
            arrows[arrowIdx].SetActive(true);
            if (DEBUG)
            {
                Debug.Log($"{this} direction: {xMult} : {yMult}.");
            }
        }

        private void OnDisable()
        {
            if (setToRectRoutine != null)
            {
                StopCoroutine(setToRectRoutine);
                setToRectRoutine = null;
            }
        }
    }
}
