/*
 * Turns this object every frame to face the player camera, whose transform is cached once in
 * Start.
 */
using UnityEngine;

namespace Helpers
{
    public class LookAtCamera : MonoBehaviour
    {
        private Transform lookAt;

        private void Start()
        {
            lookAt = Player.PLAYER_CAMERA.transform;
        }

        // Update is called once per frame
        private void Update()
        {
            transform.LookAt(lookAt);
        }
    }
}
