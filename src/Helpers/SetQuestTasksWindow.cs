/*
 * Overrides the quest tasks window by raising ManageEvents.OverrideQuestTasksWindow with the task
 * key, description key and subtask keys from the inspector. ResetQuestTasks raises the same event
 * with nulls. When WaitForPlayerToLeaveWorkspace is set, the override waits until
 * Player.CURRENT_WORKSPACE is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UserInterface;

namespace Helpers
{
    class SetQuestTasksWindow : MonoBehaviour {
        public string LocKeyTask = "Task";
        public string LocKeyDescription = "";
        public List<string> LocKeysForSubTasks = new List<string>();
        public bool WaitForPlayerToLeaveWorkspace = true;

        public void SetQuestTasks() {
            if (WaitForPlayerToLeaveWorkspace) {
                // The coroutine runs on this component, so disabling or destroying it before the
                // player leaves means the override is never sent.
                StartCoroutine(WaitToSetQuestTasks());
                return;
            }
            SetTasks();
        }

        IEnumerator WaitToSetQuestTasks() {
            while (Player.CURRENT_WORKSPACE) {
                yield return null;
            }

            // The tasks are sent as soon as the workspace is empty and again one frame later.
            SetTasks();
            yield return null;
            SetTasks();
        }

        void SetTasks() {
            List<TaskDisplayData> tasks = new List<TaskDisplayData>();

            foreach (var task in LocKeysForSubTasks) {
                tasks.Add(new TaskDisplayData(task));
            }

            ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(LocKeyTask, LocKeyDescription), tasks);
        }


        public void ResetQuestTasks() {
            ManageEvents.OverrideQuestTasksWindow.Invoke(null, null);
        }
    }
}
