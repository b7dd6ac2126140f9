/*
 * Moves the object to the mouse position each frame, or back to its parent's origin while the
 * cursor is locked.
 */
using UnityEngine;

namespace UserInterface
{
    internal class FollowCursor : MonoBehaviour
    {
        private void Update()
        {
            if (Cursor.lockState == CursorLockMode.Locked)
            {
                transform.localPosition = Vector3.zero;
                return;
            }

            transform.position = Input.mousePosition;
        }
    }
}
