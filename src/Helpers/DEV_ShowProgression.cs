/*
 * Every frame rewrites the attached UI Text with the player's level and sublevel, the Mafia
 * instance, PC notifications, and the current quest and phase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Helpers
{
    [RequireComponent(typeof(Text))]
    class DEV_ShowProgression : MonoBehaviour
    {
        private Text mText;

        private void Awake()
        {
            mText = GetComponent<Text>();
        }

        private void Update()
        {
            // This line assigns the text and the lines below append to it, so the readout is
            // rebuilt from scratch every frame.
            mText.text = string.Format("Level: {0}.\n", Player.INSTANCE.CurrentLevel);
            mText.text += string.Format("Sublevel: {0}.\n", Player.INSTANCE.ProgressionSubLevel);
            mText.text += string.Format("Mafia: {0};\n", Quests.Mafia.INSTANCE);
            mText.text += "PC notifications: " + Player.INSTANCE.pcNotifications.ToStringElements() + ".";
            mText.text += string.Format("Quest: {0}, phase: {1}.", Quest.CURRENT_QUEST, Quest.CURRENT_PHASE);
        }
    }
}
