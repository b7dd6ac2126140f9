/*
 * Lists the player's freelancer quest records as pooled RecordUI rows and rebuilds them each time
 * the component is enabled. Awake checks the references and maps each record progress state to an
 * icon sprite. OnEnable hides every pooled row, then fills one row per record that is not
 * Unfinished with a text summary and the matching icon.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class FreelancerRecordsUI : MonoBehaviour
    {
        public GameObject RecordPrefab;
        public Quests.FreelancerRecords PlayerRecords;
        public Transform RecordsParent;

        public Sprite Unfinished;
        public Sprite InProgress;
        public Sprite FinishedOK;
        public Sprite FinishedLiked;
        public Sprite FinishedLoved;

        private ComponentPool<RecordUI> recordsPool;
        private Dictionary<Quests.Diary.RecordType, Sprite> icons = new Dictionary<Quests.Diary.RecordType, Sprite>();

        private void Awake()
        {
            // If any reference is missing, Awake logs and returns before the pool and the icon map
            // are built.
            if(RecordPrefab == null || PlayerRecords == null || RecordsParent == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
                return;
            }

            recordsPool = new ComponentPool<RecordUI>(RecordPrefab);

            icons.Add(Quests.Diary.RecordType.Unfinished, Unfinished);
            icons.Add(Quests.Diary.RecordType.InProgress, InProgress);
            icons.Add(Quests.Diary.RecordType.FinishedOK, FinishedOK);
            icons.Add(Quests.Diary.RecordType.FinishedLiked, FinishedLiked);
            icons.Add(Quests.Diary.RecordType.FinishedLoved, FinishedLoved);
        }

        private void OnEnable()
        {
            // Pooled rows are hidden first so that rows from an earlier listing don't linger.
            recordsPool.SetPooledActive(false);

            foreach (var rec in PlayerRecords.Records)
            {
                if(rec.Progress == Quests.Diary.RecordType.Unfinished)
                {
                    continue;
                }

                RecordUI ui = recordsPool.GetObj(RecordsParent);

                // For title T, giver N and comments C, the text comes out as three lines: T, User:
                // N, Comments: C.
                StringBuilder sb = new StringBuilder();
                sb.Append(rec.QuestTitle + "\n");
                sb.Append("User: " + rec.QuestGiverName + "\n");
                sb.Append("Comments: " + rec.QuestGiverComments);

                ui.TempFullText.text = sb.ToString();
                // The sprite is looked up by the record's progress state in the map filled in
                // Awake.
                ui.ClientSentimentImage.sprite = icons[rec.Progress];
            }
        }

        private void Update()
        {
            
        }
    }
}
