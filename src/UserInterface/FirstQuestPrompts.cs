/*
 * Keeps a reminder timer for the first-quest prompt. SetPrompt stores the text and calls Display,
 * and Display only pushes the next reminder DelayBetweenReminders seconds ahead.
 */
using UnityEngine;

namespace UserInterface
{
    public class FirstQuestPrompts : MonoBehaviour
    {
        public float DelayBetweenReminders = 10f;
        public float PromptStayFor = 10f;
        /// <summary>
        /// Seconds since level load at which Update next calls Display.
        /// </summary>
        float TimeNextReminder = 10f;
        string Current = "";

        private void Awake()
        {
            ManageEvents.ShowProgressBar.AddListener(OnAnyProgress);
        }

        private void OnDestroy()
        {
            ManageEvents.ShowProgressBar.RemoveListener(OnAnyProgress);
        }

        void OnAnyProgress(float f, string reason, System.Func<bool> keep)
        {
            // Any progress bar postpones the reminder, so it comes only after a quiet spell.
            TimeNextReminder = DelayBetweenReminders + Time.timeSinceLevelLoad;
        }

        private void Update()
        {
            if (Time.timeSinceLevelLoad > TimeNextReminder)
            {
                Display();
            }
        }

        public void SetPrompt(string s)
        {
            Current = s;
            Display();
        }

        void Display()
        {
            TimeNextReminder = DelayBetweenReminders + Time.timeSinceLevelLoad;
        }

    }
}
