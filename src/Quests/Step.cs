/*
 * An asset for one story step. It logs and sends a tracking log when the step is reached, and
 * delivers its mail if one is set. It also reports whether enough quests have passed for the step
 * to end by waiting alone.
 */
using UnityEngine;

namespace Quests
{
    [CreateAssetMenu(menuName = "Gunsmith/Step")]
    public class Step : ScriptableObject
    {
        [SerializeField][TextArea]string DeveloperComment;

        public string ID = "Step";
        [SerializeField]
        Mail ReceiveMailOnThisStep;

        [Tooltip("Set to -1 if player has to do something to advance. Set > 0 if this will advance automatically after some quests.")]
        public int WaitForANumberOfQuests = -1;

        public void OnAdvance()
        {
            Debug.Log($"Player advanced to: {this}.");

            Loggly.LogOutputHandler.TRY_SEND_MAFIA_LOG(this.name + " ID");

            if (ReceiveMailOnThisStep)
                Player.INSTANCE.ReceiveLetter(new PlayerLetter(ReceiveMailOnThisStep));
        }

        /// <summary>
        /// A negative count never finishes by waiting. With WaitForANumberOfQuests = 2, one quest
        /// gives false and two or more give true.
        /// </summary>
        public bool IsWaitingDone(int questsElapsed) { if (WaitForANumberOfQuests < 0) return false; else return questsElapsed >= WaitForANumberOfQuests;}
    }
}
