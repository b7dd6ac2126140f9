/*
 * Keeps the player camera disabled until the menu button is pressed, then enables it and hides the
 * menu.
 */
using UnityEngine;

using LordaDex;
using LordaDex.Screenshot;
using UnityEngine.Events;


namespace LordaDex.Examples
{
	public class MenuController : MonoBehaviour
	{
		public CameraController m_Player;

		void Awake ()
		{
			m_Player.enabled = false;
		}

		public void OnButtonClickCallback ()
		{
			m_Player.enabled = true;
			this.gameObject.SetActive (false);
		}
	}
}
