/*
 * When the Reload input goes down, asks the camera to focus on this transform with the given zoom
 * and time, and logs the request.
 */
using Helpers;
using UnityEngine;

namespace Helpers
{
	class DEV_TestFocus : MonoBehaviour
    {
		public float zoom = 30f;
		public float time = 1f;

		private void Update()
		{
			if (InputAxis.GET(RedefinableID.Reload).Down)
			{
				ManageEvents.CameraFocusEvent.Invoke(transform, zoom, time);
				Debug.Log("Test focus for " + this);
			}
		}
    }
}
