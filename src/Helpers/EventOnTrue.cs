/*
 * Forwards a bool to InvokeIfTrue, firing it only for true; false does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Helpers
{
	class EventOnTrue : MonoBehaviour
	{
		public UnityEvent InvokeIfTrue = new UnityEvent();

		public void TryInvoke(bool b)
		{
			if (b)
			{
				InvokeIfTrue.Invoke();
			}
		}
	}
}
