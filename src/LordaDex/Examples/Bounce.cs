/*
 * Bounces the object between its start position and one unit above it.
 */
using UnityEngine;

using LordaDex;
using LordaDex.Screenshot;
using UnityEngine.Events;

namespace LordaDex.Examples
{
	public class Bounce : MonoBehaviour
	{
		private Vector3 m_Origin;
		private float m_Offset;

		void Start ()
		{
			m_Origin = transform.position;
			m_Offset = Mathf.PI * Random.value;
		}

		void Update ()
		{
			// Abs of sine repeats every pi/3 seconds, and the random offset puts copies out of
			// step.
			transform.position = m_Origin + new Vector3 (0f, Mathf.Abs (Mathf.Sin (m_Offset + 3 * Time.time)), 0f);
		}
	}
}
