/*
 * Keeps the work log for one quest. The constructor that takes a quest adds a startup entry, and
 * each Gun... method records one phase through Put. Put drops an earlier entry of the same phase
 * and keeps the list sorted by phase. ToChecklist turns the saved entries into matching text and
 * status lists and adds a line for the quest's current phase, while DiaryContent returns the
 * distinct phase names. The class and PhaseToInfo are Serializable, so the entries, the names, the
 * comments and Progress go into saved games.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Text;

namespace Quests
{
    [Serializable]
    public class Diary
    {
        /// <summary>
        /// Static, so it is not saved with a diary. While it is false, every debug log in this
        /// class stays silent, including the content dump after each Put.
        /// </summary>
        private static bool DEBUG = false;

        /// <summary>
        /// Progress starts at InProgress. In this class only Finished changes it, and only to
        /// FinishedOK.
        /// </summary>
        public enum RecordType
        {
            Unfinished,
            InProgress,
            FinishedOK,
            FinishedLiked,
            FinishedLoved
        }

        /// <summary>
        /// One diary line: the phase it belongs to, the text shown to the player and the checklist
        /// status that ToChecklist hands out.
        /// </summary>
        [Serializable]
        public class PhaseToInfo
        {
            public Phase mPhase;
            public string mContent;
            public CheckStatus mStatus;

            public PhaseToInfo()
            {

            }

            /// <summary>
            /// mStatus is not set here, so entries made through this constructor keep the default
            /// CheckStatus value.
            /// </summary>
            public PhaseToInfo(Phase p, string cont)
            {
                mPhase = p;
                mContent = cont;
            }
        }

        public string QuestGiverName;
        public string QuestTitle;
        public string QuestGiverComments;
        public RecordType Progress = RecordType.InProgress;

        /// <summary>
        /// Put replaces this field with a newly sorted list on every call, so a reference taken
        /// earlier keeps the old contents.
        /// </summary>
        public List<PhaseToInfo> diaryContents = new List<PhaseToInfo>();

        /// <summary>
        /// WARNING. NEVER use this to create more from code. It's required only for opening save games.
        /// </summary>
        public Diary()
        {

        }

        /// <summary>
        /// Adds the Startup entry, so every diary built this way starts with it. For a gun the
        /// player owns, the player's own name is used as the quest giver and the text speaks of an
        /// auction purchase rather than a contract.
        /// </summary>
        public Diary(Quest CreatedForQuest)
        {
            string content;

            // If player is the owner of the gun, switch the message and the quest giver's name.
            if (CreatedForQuest.IsOwnedGun)
            {
                content = "I've bought this gun on an auction.";
                QuestGiverName = Player.INSTANCE.Name;
            }
            else
            {
                content = "I've take a contract to fix it.";
                QuestGiverName = CreatedForQuest.QuestClient.ToString();
            }

            QuestTitle = CreatedForQuest.Title;

            Put(new PhaseToInfo(Phase.Startup, content));
            if (DEBUG) Debug.Log(string.Format("Diary. Created for: {0}", CreatedForQuest));
        }

        public void GunTestedOperations(Quest q)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("All tests completed successfuly, this gun seems to now be in a good condition.");

            Put(new PhaseToInfo(Phase.TestOperation, sb.ToString()));
        }

        public void GunDisassembled()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("I've disassembled it completely.");

            Put(new PhaseToInfo(Phase.Disassembly, sb.ToString()));
        }

        public void GunReConfigured(TemplGun.ConfigForGun newVariant, TemplGun.ConfigForGun oldVariant)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("I've switched gun configuration from: " + oldVariant.Name + " to: " + newVariant.Name + ".");

            Put(new PhaseToInfo(Phase.Configuration, sb.ToString()));
        }

        public void GunPartsProcured()
        {
            Put(new PhaseToInfo(Phase.Procurement, "I've fixed or bought all necessary parts."));
        }

        public void GunMaintenanceDone()
        {
            Put(new PhaseToInfo(Phase.Maintenance, "I've oiled the parts before assembling."));
        }

        public void GunAssembled()
        {
            Put(new PhaseToInfo(Phase.Assembly, "I've assembled the gun fully."));
        }

        public void GunCustomized(List<AttachmentFeature> features)
        {
            if(features.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (CustomFeature f in features)
                {
                    sb.Append(" " + f.ChecklistString + ",");
                }
                sb.Remove(sb.Length - 1, 1);
                sb.Append('.');
                sb.Insert(0, "I've added custom features: ");
                Put(new PhaseToInfo(Phase.Customization, sb.ToString()));
            }
        }

        public void GunPainted()
        {
            Put(new PhaseToInfo(Phase.CustomPainting, "I've painted the gun."));
        }

        public void GunFieldTested()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("I took the gun to the range and field tested it.");

            Put(new PhaseToInfo(Phase.FieldTestCompleted, sb.ToString()));
        }

        /// <summary>
        /// Removes the last earlier entry that has the same phase, appends the new one, then sorts
        /// by mPhase with OrderBy. Calling GunPainted twice therefore leaves only the second entry,
        /// in its phase position rather than at the end of the list.
        /// </summary>
        private void Put(PhaseToInfo p)
        {
            PhaseToInfo toRemove = null;
            foreach (PhaseToInfo ph in diaryContents)
            {
                if (ph.mPhase == p.mPhase) toRemove = ph;
            }

            if(toRemove != null)
            {
                if (DEBUG) Debug.Log(string.Format("Diary. Double entry on phase {0}", toRemove.mPhase));
                diaryContents.Remove(toRemove);
            }

            diaryContents.Add(p);
            diaryContents = diaryContents.OrderBy(i => i.mPhase).ToList();

            if (DEBUG) LogContent();
        }

        /// <summary>
        /// Always rates the work FinishedOK with the same client comment; nothing in this method
        /// looks at how the quest went.
        /// </summary>
        public void Finished()
        {
            Progress = RecordType.FinishedOK;
            QuestGiverComments = "Work done well and on time. I approve of this gunsmith.";
        }

        /// <summary>
        /// Fills two lists by position: one text and one status for each saved entry, in phase
        /// order. Then it adds a prompt when the quest's current phase is one of the seven listed
        /// cases. Last comes one highlighted status, which is added whatever the phase is.
        /// </summary>
        public void ToChecklist(Quest q, out List<string> contents, out List<CheckStatus> statuses)
        {
            contents = new List<string>();
            statuses = new List<CheckStatus>();
            foreach(PhaseToInfo entry in diaryContents)
            {
                contents.Add(entry.mContent);
                statuses.Add(entry.mStatus);
            }

            switch (q.CurrentPhase)
            {
                case Phase.TestOperation:
                    contents.Add("I'm now going to test its operations.");
                    break;
                case Phase.Disassembly:
                    contents.Add("I'm goint to disassemble it.");
                    break;
                case Phase.Inspection:
                    contents.Add("Let's inspect the parts in detail to see what is wrong.");
                    break;
                case Phase.Procurement:
                    contents.Add("I need to make sure I have all the parts in tip top shape before assembling.");
                    break;
                case Phase.Assembly:
                    contents.Add("It's time to assemble the gun back to working order.");
                    break;
                case Phase.Customization:
                    contents.Add("I'm customizing the gun right now.");
                    break;
                case Phase.Carryback:
                    contents.Add("Gun is ready to test it out, or to ship it.");
                    break;
            }

            statuses.Add(CheckStatus.highlighted);
        }

        /// <summary>
        /// Writes the diary title and then one phase: text line per entry. Callers only reach it
        /// when DEBUG is set.
        /// </summary>
        private void LogContent()
        {
            StringBuilder sb = new StringBuilder("Diary. Logging contents for diary: " + QuestTitle);
            foreach (PhaseToInfo info in diaryContents)
            {
                sb.AppendLine(string.Format("{0}: {1}", info.mPhase, info.mContent));
            }
            if (DEBUG) Debug.Log(sb.ToString());
        }

        /// <summary>
        /// Maps each entry's phase to a display name through Quest.PhaseName, skipping empty names
        /// and names already added. Phases that share a name appear once, in the sorted order of
        /// the entries.
        /// </summary>
        public List<string> DiaryContent()
        {
            List<string> descriptions = new List<string>();
            for (int i = 0; i < diaryContents.Count; i++)
            {
                string diaryPhaseName = Quest.PhaseName(diaryContents[i].mPhase);
                if (diaryPhaseName != "" && !descriptions.Contains(diaryPhaseName)) descriptions.Add(diaryPhaseName);
            }

            return descriptions;
        }
    }
}
