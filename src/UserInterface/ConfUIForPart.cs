/*
 * Empty MonoBehaviour with no members of its own.
 */
using UnityEngine;

namespace UserInterface
{
    public class ConfUIForPart : MonoBehaviour
    {
    }
}
