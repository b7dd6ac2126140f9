/*
 * Declares inspector flash settings, with frequency 6 and duration 1 by default, plus a next-flash
 * time and a visibility flag.
 */
using UnityEngine;

using UnityEngine;

namespace UserInterface
{
    internal class FlashActiveParts : MonoBehaviour
    {
        public float FlashFrequency = 6f;
        public float FlashDuration = 1f;

        private float TimeNextFlash = 0f;
        private bool managerVisible = false;
    }
}
