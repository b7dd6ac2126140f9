/*
 * Base for step-based help tutorials. Subclasses override GetStep to supply step data.
 * TryFirstOpen opens the tutorial through the ShowTutorial event only when its per-name
 * PlayerPrefs flag is not 1.
 */
using UnityEngine;

namespace UserInterface
{
	public class UITutorial : MonoBehaviour
	{
		public void TryFirstOpen()
		{
			// The flag is saved before opening, so each tutorial name opens at most once per saved
			// preferences.
			if (PlayerPrefs.GetInt("tut_" + base.name, -1) != 1)
			{
				PlayerPrefs.SetInt("tut_" + base.name, 1);
				this.Open();
			}
		}

		public void Open()
		{
			Debug.Log("Opening tutorial: " + base.name + ".");
			ManageEvents.ShowTutorial.Invoke(this);
		}

		public virtual bool GetStep(int step, out TutorialData stepData, TutorialWindow tutorialWindow)
		{
			this.window = tutorialWindow;
			this.currentStep = step;
			stepData = default(TutorialData);
			return false;
		}

		public virtual void Close()
		{
			this.currentStep = -1;
		}

		public virtual bool BlockTutorialOutOfWorkspace()
		{
			return false;
		}

		public virtual int SkipStepTo(int step)
		{
			return step;
		}

		protected TutorialWindow window { get; set; }

		protected int currentStep = -1;
	}
}
