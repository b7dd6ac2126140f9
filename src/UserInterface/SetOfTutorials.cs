/*
 * Runs a tour over a list of clickable areas. Awake builds one task entry per area and disables
 * the component. Init activates the areas, hooks each one's pre-click event, locks interaction to
 * them and publishes the task list. Each click removes that area from the list. The last click
 * clears the lock and the task window, and Update then disables the component and runs the deinit
 * callback once enough quiet frames have passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UserInterface
{
	public class SetOfTutorials : MonoBehaviour
	{
		private void Awake()
		{
			ManageEvents.UIFeatureUpdatesEvent.AddListener(this.OnUIFeatureUpdates);
			foreach (TutInteractive tutInteractive in this.TutorialAreas)
			{
				string workspace;
				if (tutInteractive.mWorkspace)
				{
					// The task label is the workspace's localization key when a workspace is
					// assigned, otherwise the area's GameObject name.
					workspace = tutInteractive.mWorkspace.workspaceNameLocalizationKey;
				}
				else
				{
					workspace = tutInteractive.name;
				}
				this.tasks.Add(tutInteractive, new TaskDisplayData(workspace));
			}
			// Keeps Update idle until Init enables the component.
			base.enabled = false;
		}

		private void OnUIFeatureUpdates()
		{
			this.uiUpdating = true;
		}

		private void OnDestroy()
		{
			ManageEvents.UIFeatureUpdatesEvent.RemoveListener(this.OnUIFeatureUpdates);
		}

		private void Update()
		{
			if (this.DEBUG)
			{
				Debug.Log(string.Format("Tut count: {0}, UI: {1}", this.TutorialAreas.Count, this.uiUpdating));
			}
			// uiUpdating is cleared at the end of every frame, so wait counts only frames with no
			// UI update. The last click sets the flag, so its frame is not counted, and the
			// callback runs on the sixth counted frame.
			if (this.TutorialAreas.Count == 0 && !this.uiUpdating)
			{
				this.wait++;
				if (this.wait > 5)
				{
					base.enabled = false;
					this.onDeinitAction();
				}
			}
			this.uiUpdating = false;
		}

		public void Init(Action onDeinit)
		{
			Debug.Log(string.Format("Starting tutorial set for: {0} areas", this.TutorialAreas.Count));
			this.onDeinitAction = onDeinit;
			using (List<TutInteractive>.Enumerator enumerator = this.TutorialAreas.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TutInteractive tutInteractive = enumerator.Current;
					tutInteractive.gameObject.SetActive(true);
					TutInteractive uniqueRef = tutInteractive;
					tutInteractive.BeforeClickEvent.AddListener(delegate()
					{
						// Each listener reports the specific area it was added to.
						this.OnTutAreaVisited(uniqueRef);
					});
				}
			}
			ManageEvents.InteractionLockEvent.Invoke(this.TutorialAreas.ToArray());
			ManageEvents.OverrideQuestTasksWindow.Invoke(new QuestTaskDisplayData(this.LocalizationKeyTask, this.LocalizationKeyDescription), this.tasks.Values.ToList<TaskDisplayData>());
			ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Tutorials/FIRST_TUT_INSPECT_WORKSPACES", null), new LocalizeConfig("Tutorials/FIRST_TUT_INSPECT_WORKSPACES_DESCRIPTION", null)));
			base.enabled = true;
		}

		public void OnTutAreaVisited(TutInteractive i)
		{
			this.TutorialAreas.Remove(i);
			if (this.TutorialAreas.Count > 0)
			{
				// While other areas remain, unlocks only this area and crosses out its task. After
				// the last one, it invokes the lock event with null, marks the frame as a UI
				// update and clears the task window.
				ManageEvents.InteractionUnlockEvent.Invoke(i);
				this.tasks[i].Task.CrossOut(null);
			}
			else
			{
				ManageEvents.InteractionLockEvent.Invoke(null);
				this.uiUpdating = true;
				ManageEvents.OverrideQuestTasksWindow.Invoke(null, null);
			}
			if (this.DEBUG)
			{
				foreach (UnityEngine.Object area in this.TutorialAreas)
				{
					Debug.Log(string.Format("Tutorial: area Left: {0}", area));
				}
			}
		}

		/// <summary>
		/// Overload whose deinit action activates the given GameObject.
		/// </summary>
		public void Init(GameObject objectToEnable)
		{
			this.Init(delegate()
			{
				objectToEnable.SetActive(true);
			});
		}

		public List<TutInteractive> TutorialAreas;

		public string LocalizationKeyTask = "Take a tour";

		public string LocalizationKeyDescription = "Let's see what you've got here!";

		private Dictionary<TutInteractive, TaskDisplayData> tasks = new Dictionary<TutInteractive, TaskDisplayData>();

		public bool DEBUG;

		private bool uiUpdating;

		private int wait;

		private Action onDeinitAction;
	}
}
