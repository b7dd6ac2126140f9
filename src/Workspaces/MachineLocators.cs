/*
 * Holds two inspector-assigned transforms marking a minimum and a maximum location.
 */
using UnityEngine;

namespace Workspaces
{
    public class MachineLocators : MonoBehaviour
    {
        public Transform minLocator, maxLocator;
    }
}
