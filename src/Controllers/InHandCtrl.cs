/*
 * While the grab input is held, mouse movement spins this object about the world up and right
 * axes, scaled by Speed and frame time.
 */
using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// Control in hand part.
    /// </summary>
    class InHandCtrl : MonoBehaviour
    {
        public float Speed = 100;
        private void Update()
        {
            if (InputAxis.GET(RedefinableID.Grab))
            {
                transform.Rotate(Vector3.up, Input.GetAxis("Mouse X") * Time.deltaTime * Speed, Space.World);
                transform.Rotate(Vector3.right, Input.GetAxis("Mouse Y") * Time.deltaTime * Speed, Space.World);

                // This is raised on every frame the grab is held, not once per grab.
                ManageEvents.ManipulatingAnObjectEvent.Invoke();
            }
        }
    }
}
