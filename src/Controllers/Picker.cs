/*
 * Runs a press, drag and release gesture: PickingRoutine, run as a coroutine, reserves a cursor,
 * keeps the camera blocked and shows a picker cursor at the press point while Use is held, then
 * calls onPick only if the mouse ended far enough away and higher on screen. RequestGrabCursor
 * calls made during a frame let Update reserve the same cursor once when a run of requests starts;
 * KeepCursor keeps that reservation alive while requests keep arriving each frame.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Controllers
{
    [Serializable]
    public class Picker
    {
        /// <summary>
        /// Both sprites are passed to every cursor reservation this picker makes.
        /// </summary>
        [SerializeField]
        private Sprite s1, s2;

        [SerializeField] 
        private float minimumCursorDistance = 100;

        [SerializeField] 
        private int cursorPriority = 5000;

        /// <summary>
        /// picking stops a second routine from starting while one is running; the two grab flags
        /// track requests in this frame and the last one.
        /// </summary>
        private bool picking, isGrabCursorRequested, wasGrabCursorRequestedLastFrame;

        public IEnumerator PickingRoutine(Transform target, Action onPick)
        {
            if (picking)
            {
                yield break;
            }

            Debug.Log($"{this} starts picking {target}.");

            // IsPicking is passed as the reservation's callback and returns false once the routine
            // ends.
            ManageEvents.ReseveCursor2.Invoke(new CursorReservation(
                s1, s2,
                Vector2.one,
                IsPicking,
                this.cursorPriority));

            picking = true;

            Vector3 pos = Input.mousePosition;

            while (InputAxis.GET(RedefinableID.Use))
            {
                ManageEvents.ShowCursorPicker.Invoke(pos);
                // Raised every held frame because PanableCamera resets its block flag in each
                // LateUpdate.
                ManageEvents.BlockCameraMove.Invoke();


                yield return null;
            }

            float distFromDeparture = Vector3.Distance(pos, Input.mousePosition);

            // Pressing at y 200 and releasing at y 350 straight up gives a distance of 150, which
            // passes the default 100; releasing below the press point cancels the pick whatever
            // the distance.
            if (distFromDeparture > this.minimumCursorDistance &&
                pos.y < Input.mousePosition.y)
            {
                // Picked, show window

                onPick.Invoke();
            }
            else
            {
                Debug.Log($"Pick cancelled, dist: {distFromDeparture}, pos.y {pos.y} vs {Input.mousePosition.y}.");
            }

            this.picking = false;
        }

        public void RequestGrabCursor(bool b)
        {
            if (b) RequestGrabCursor();
        }

        public void RequestGrabCursor()
        {
            this.isGrabCursorRequested = true;
        }

        /// <summary>
        /// Requests made before this call count for the current frame; the reservation is raised
        /// only on the first frame of a run of requests.
        /// </summary>
        public void Update()
        {
            
            if (isGrabCursorRequested)
            {
                if (!wasGrabCursorRequestedLastFrame)
                {
                    ManageEvents.ReseveCursor2.Invoke(new CursorReservation(
                        s1, s2,
                        Vector2.one,
                        KeepCursor,
                        this.cursorPriority));
                }

                wasGrabCursorRequestedLastFrame = true;
            }
            else
            {
                wasGrabCursorRequestedLastFrame = false;
            }

            isGrabCursorRequested = false;
        }

        private bool KeepCursor()
        {
            return wasGrabCursorRequestedLastFrame;
        }

        private bool IsPicking()
        {
            return picking;
        }
    }
}
