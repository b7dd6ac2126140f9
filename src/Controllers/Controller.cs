/*
 * Empty controller base component, plus a UnityEvent type that carries one.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Controllers
{
	public class Controller : MonoBehaviour
	{
		
	}

	public class ControllerEvent : UnityEvent<Controller>{}
}
