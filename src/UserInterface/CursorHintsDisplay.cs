/*
 * Shows the list of cursor hints, hiding all pooled entries and filling one per hint on each call.
 * The panel stays visible only while calls with hints keep arriving: after each such call, Update
 * lets one pass through and then sets alpha to 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class CursorHintsDisplay : MonoBehaviour
    {
        [SerializeField] private GameObject cursorHintDisplayDisplay;
        [SerializeField] private RectTransform cursorHintsContainer;
        [SerializeField] private CanvasGroup visibility;
        
        private ComponentPool<CursorHintKeyDisplay> hintDisplaysPool;
        private bool displaying = false;

        public void ShowCursorHints(List<KeyDisplayData> cursorHints)
        {
            if (hintDisplaysPool == null)
                hintDisplaysPool = new ComponentPool<CursorHintKeyDisplay>(cursorHintDisplayDisplay);
            // All entries are hidden first, so a null or empty list leaves none shown and does not
            // set displaying.
            hintDisplaysPool.SetPooledActive(false);

            if (cursorHints != null && cursorHints.Count > 0)
            {
                for(int i = 0; i < cursorHints.Count; i++)
                {
                    hintDisplaysPool.GetObj(cursorHintsContainer).SetCursorHintKey(cursorHints[i]);
                }

                visibility.alpha = 1f;
                displaying = true;
            }
        }

        private void Update()
        {
            if (displaying)
                displaying = false;
            else
                visibility.alpha = 0f;
        }
    }
}
