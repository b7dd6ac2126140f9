/*
 * When Mafia says trash is being spawned, sends the trash mail once on Awake and schedules 100 log
 * messages.
 */
using System.Collections;
using UnityEngine;

namespace Quests
{
    class TrashSpawner : MonoBehaviour
    {
        [SerializeField] Mail TrashMail;

        void Awake()
        {
            if (Mafia.IS_SPAWNING_TRASH())
            {
                Player.INSTANCE.ReceiveLetter(new PlayerLetter(TrashMail));

                // The delays are i × 0.3 s, so the 100 messages are spread from 0 to 29.7 seconds.
                for (int i = 0; i < 100; i++)
                {
                    StartCoroutine(WaitAndTrashLog(i * 0.3f));
                }
            }
        }

        IEnumerator WaitAndTrashLog(float wait) { yield return new WaitForSeconds(wait); Debug.Log("Mafia trash!"); }
    }
}
