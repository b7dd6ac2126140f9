/*
 * Runs caller-supplied callbacks on pointer hover over this UI object. SetActions installs enter,
 * exit and optional stay callbacks, the event system's enter and exit events run them, and Update
 * runs the stay callback once per frame in between.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UserInterface
{
    public class ActionOnPointerHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Action ActionPointerEnter;
        private Action ActionPointerExit;
        private Action ActionPointerStay;
        private bool pointerStaying;

        public void SetActions(Action enter, Action exit, Action stay = null)
        {
            ActionPointerEnter = enter;
            ActionPointerExit = exit;
            ActionPointerStay = stay;
        }

        public void ResetActions()
        {
            ActionPointerEnter = null;
            ActionPointerExit = null;
            ActionPointerStay = null;
        }

        private void Update()
        {
            // The flag survives SetActions and ResetActions, so a stay callback set while the
            // pointer is already inside starts running at once.
            if (pointerStaying)
            {
                ActionPointerStay?.Invoke();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ActionPointerEnter?.Invoke();
            pointerStaying = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            ActionPointerExit?.Invoke();
            pointerStaying = false;
        }
    }
}
