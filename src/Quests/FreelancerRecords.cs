/*
 * Collects the diary of each quest the player takes by listening to the quest-taken event. Records
 * exposes that same live list, and Internetz.INSTANCE must exist before Awake runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quests
{
    public class FreelancerRecords : MonoBehaviour
    {
        private List<Diary> records = new List<Diary>();

        public List<Diary> Records { get { return records; } }

        private void Awake()
        {
            Internetz.INSTANCE.OnQuestTaken.AddListener(OnQuestTaken);
            Internetz.INSTANCE.OnQuestFinished.AddListener(OnQuestFinished);
        }

        private void OnQuestTaken(Quest q)
        {
            records.Add(q.mDiary);
        }

        private void OnQuestFinished(Quest q)
        {
            
        }
    }
}
