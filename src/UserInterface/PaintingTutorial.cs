/*
 * Runs the painting-table help walkthrough. When the player enters the painting table, it offers
 * the tutorial after a short delay, and only once. GetStep maps each step index to a localization
 * key and the UI area to highlight. Steps 7 to 9 also switch the painting UI to the panel that the
 * step describes. Close resets the step, returns the UI to the main painting window and hides the
 * pattern creation panel that step 7 opened.
 */
using Controllers;
using UnityEngine;
using UnityEngine.Events;

namespace UserInterface
{
	internal class PaintingTutorial : UITutorial
	{
		private void Start()
		{
			// The listener is added in Start, so only entries into the painting table after this
			// object starts can trigger the tutorial.
			Workspaces.PaintingTable.INSTANCE.PlayerEnteredEvent.AddListener(delegate()
			{
				this.TryFirstOpenIfStillInPainting();
			});
		}

		private void TryFirstOpenIfStillInPainting()
		{
			// Waits 0.1 s and opens only if the player is still at the painting table, so passing
			// straight through the workspace does not open it. TryFirstOpen then limits it to one
			// showing per saved preference.
			LeanTween.delayedCall(0.1f, delegate()
			{
				if (Player.CURRENT_WORKSPACE == Workspaces.PaintingTable.INSTANCE)
				{
					this.TryFirstOpen();
				}
			});
		}

		/// <summary>
		/// Stores the window and step for the base class, then returns true with that step's data.
		/// Any index outside 0 to 9 gives default data and false. The last argument is 1 for steps
		/// 0 to 6 and 3 for the panel steps 7 to 9. The boolean is true only on step 9.
		/// </summary>
		public override bool GetStep(int step, out TutorialData stepData, TutorialWindow tutorialWindow)
		{
			this.window = tutorialWindow;
			this.currentStep = step;
			switch (step)
			{
			case 0:
				stepData = new TutorialData(this.initialKey, null, false, 1);
				return true;
			case 1:
				stepData = new TutorialData(this.toolbarKey, this.PaintingButtonsWindow, false, 1);
				return true;
			case 2:
				stepData = new TutorialData(this.pickPaintKey, this.PatternsArea, false, 1);
				return true;
			case 3:
				stepData = new TutorialData(this.colorKey, this.PatternColorsArea, false, 1);
				return true;
			case 4:
				stepData = new TutorialData(this.pickerKey, this.ColorPickerArea, false, 1);
				return true;
			case 5:
				stepData = new TutorialData(this.slidersKey, this.SlidersArea, false, 1);
				return true;
			case 6:
				stepData = new TutorialData(this.addPaintKey, this.ButtonsArea, false, 1);
				return true;
			case 7:
				// Opens the new pattern window before returning its container as the highlight
				// target, so the highlighted area is on screen.
				this.patternsWindow.ShowNewPatternCreationWindow();
				stepData = new TutorialData(this.newPaintKey, this.NewPatternWindowContainer, false, 3);
				return true;
			case 8:
				// Hides the pattern creation panel opened at step 7 before switching to sticker
				// selection.
				this.patternsCreationWindow.gameObject.SetActive(false);
				this.paintingWindow.ShowStickersSelection();
				stepData = new TutorialData(this.addStickerKey, this.StickersWindow, false, 3);
				return true;
			case 9:
				this.paintingWindow.ShowWeathering();
				stepData = new TutorialData(this.addWeatheringKey, this.WeatheringWindow, true, 3);
				return true;
			}
			stepData = default(TutorialData);
			return false;
		}

		public override bool BlockTutorialOutOfWorkspace()
		{
			// True whenever the current workspace is anything other than the painting table,
			// including null.
			return Player.CURRENT_WORKSPACE == null || Player.CURRENT_WORKSPACE != Workspaces.PaintingTable.INSTANCE;
		}

		public override void Close()
		{
			// After the base class resets currentStep to -1, this puts the painting UI back on its
			// main window and hides the creation panel, undoing the panel switches from steps 7 to
			// 9.
			base.Close();
			this.paintingWindow.ShowPaintingWindow();
			this.patternsCreationWindow.gameObject.SetActive(false);
		}

		[SerializeField]
		private RectTransform PaintingButtonsWindow;

		[SerializeField]
		private RectTransform ColorPickerArea;

		[SerializeField]
		private RectTransform PatternColorsArea;

		[SerializeField]
		private RectTransform SlidersArea;

		[SerializeField]
		private RectTransform PatternsArea;

		[SerializeField]
		private RectTransform ButtonsArea;

		[SerializeField]
		private RectTransform NewPatternWindowContainer;

		[SerializeField]
		private RectTransform StickersWindow;

		[SerializeField]
		private RectTransform WeatheringWindow;

		[SerializeField]
		private PaintingWindow paintingWindow;

		[SerializeField]
		private PatternsWindow patternsWindow;

		[SerializeField]
		private PatternsWindowCreation patternsCreationWindow;

		private string initialKey = "Help/PaintingInitial";

		private string toolbarKey = "Help/PaintingToolbar";

		private string pickPaintKey = "Help/PaintingPickPaint";

		private string colorKey = "Help/PaintingColors";

		private string pickerKey = "Help/PaintingPicker";

		private string slidersKey = "Help/PaintingValues";

		private string addPaintKey = "Help/PaintingAddPaint";

		private string newPaintKey = "Help/PaintingNewPaint";

		private string addStickerKey = "Help/PaintingAddSticker";

		private string addWeatheringKey = "Help/PaintingAddWeathering";
	}
}
