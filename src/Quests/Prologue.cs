/*
 * Sends the prologue welcome mail on Start, but only while the player has no letters, so it does
 * not arrive a second time once any letter exists.
 */
using UnityEngine;

namespace Quests
{
    class Prologue : MonoBehaviour
    {
        [SerializeField] private Mail welcomeToPrologueMail;
        void Start()
        {
            if (Player.INSTANCE.letters.Count == 0)
                Player.INSTANCE.ReceiveLetter(new PlayerLetter(welcomeToPrologueMail));
        }

    }
}
