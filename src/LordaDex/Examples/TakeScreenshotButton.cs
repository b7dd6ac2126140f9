/*
 * Makes a UI button capture a screenshot, using the first ScreenshotManager found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

using LordaDex.Screenshot;

namespace LordaDex.Examples
{
	[RequireComponent (typeof(Button))]
	public class TakeScreenshotButton : MonoBehaviour
	{
		private Button m_Button;
		private ScreenshotManager m_ScreenshotManager;

		void Start ()
		{
			m_ScreenshotManager = FindObjectOfType<ScreenshotManager> ();
			m_Button = GetComponent<Button> ();
			m_Button.onClick.AddListener (OnClickCallback);
		}

		void OnClickCallback ()
		{
			// Save a screenshot
			if (m_ScreenshotManager) {
				m_ScreenshotManager.Capture ();
			}
		}
	}
}
