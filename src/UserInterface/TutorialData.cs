/*
 * Serializable description of one tutorial step: the message, an optional rect to point at,
 * whether it is the final step, and for how many frames the highlight is re-fitted to that rect.
 */
using System;
using UnityEngine;

namespace UserInterface
{
	[Serializable]
	public struct TutorialData
	{
		public RectTransform windowRect;
		public LocalizeConfig message;
		public bool isLast;
		public int repeatSetRect; //sometimes rect to highlight is not set at beginning

		public TutorialData(LocalizeConfig conf, RectTransform rect = null, bool last = false, int repeat = 1)
		{
			windowRect = rect;
			message = conf;
			isLast = last;
			repeatSetRect = repeat;
		}
		/// <summary>
		/// Wraps the raw string in a LocalizeConfig; the other fields are set as in the first
		/// constructor.
		/// </summary>
		public TutorialData(string msg, RectTransform rect = null, bool last = false, int repeat = 1)
		{
			windowRect = rect;
			message = new LocalizeConfig(msg);
			isLast = last;
			repeatSetRect = repeat;
		}

		public override string ToString()
		{
			return $"Tutorial data for: {message}, {windowRect}, is last: {isLast}";
		}
	}
}
