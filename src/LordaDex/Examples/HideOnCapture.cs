/*
 * Hides its object during each screenshot capture, using the manager's static begin and end
 * delegates.
 */
using UnityEngine;
using LordaDex.Screenshot;

namespace LordaDex.Examples
{
	public class HideOnCapture : MonoBehaviour
	{
		void Start ()
		{
			ScreenshotManager.onCaptureBeginDelegate += Hide;
			ScreenshotManager.onCaptureEndDelegate += Show;
		}

		void OnDestroy ()
		{
			// Without this, the static delegates would keep calling a destroyed object.
			ScreenshotManager.onCaptureBeginDelegate -= Hide;
			ScreenshotManager.onCaptureEndDelegate -= Show;
		}

		void Hide ()
		{
			gameObject.SetActive (false);
		}

		void Show ()
		{
			gameObject.SetActive (true);
		}
	}
}
