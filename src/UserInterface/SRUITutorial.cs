/*
 * Shooting-range UI help. One second after Start it offers the tutorial once via TryFirstOpen.
 * GetStep maps steps 0 to 4 to a text key and the UI area to highlight. Step 0 highlights nothing,
 * step 4 is the only one with the boolean set to true, and any other index returns default data
 * and false.
 */
using UnityEngine;

namespace UserInterface
{
	internal class SRUITutorial : UITutorial
	{
		private void Start()
		{
			LeanTween.delayedCall(1f, delegate()
			{
				this.TryFirstOpen();
			});
		}

		/// <summary>
		/// Stores the window and step for the base class before choosing the data, as the base
		/// version does.
		/// </summary>
		public override bool GetStep(int step, out TutorialData stepData, TutorialWindow tutorialWindow)
		{
			this.window = tutorialWindow;
			this.currentStep = step;
			if (step == 0)
			{
				stepData = new TutorialData(this.initialKey, null, false, 1);
				return true;
			}
			if (step == 1)
			{
				stepData = new TutorialData(this.gunSelKey, this.gunSelectArea, false, 1);
				return true;
			}
			if (step == 2)
			{
				stepData = new TutorialData(this.setRangeKey, this.rangeArea, false, 1);
				return true;
			}
			if (step == 3)
			{
				stepData = new TutorialData(this.ammoKey, this.ammoArea, false, 1);
				return true;
			}
			if (step != 4)
			{
				stepData = default(TutorialData);
				return false;
			}
			stepData = new TutorialData(this.navKey, this.navArea, true, 1);
			return true;
		}

		[SerializeField]
		private RectTransform gunSelectArea;

		[SerializeField]
		private RectTransform rangeArea;

		[SerializeField]
		private RectTransform ammoArea;

		[SerializeField]
		private RectTransform navArea;

		private string initialKey = "Help/SRInitial";

		private string gunSelKey = "Help/SRGunSelect";

		private string setRangeKey = "Help/SRSetRange";

		private string ammoKey = "Help/SRAmmo";

		private string navKey = "Help/SRNav";
	}
}
