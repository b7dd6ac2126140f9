/*
 * Component whose Start is empty, so it performs no action.
 */
using UnityEngine;
using LordaDex.Screenshot;

namespace LordaDex.Examples
{
	public class RequestAuthAtStartup : MonoBehaviour
	{
		void Start ()
		{
		}
	}
}
