/*
 * Switches the painting table between its modes: paint patterns, stickers, weathering, paint
 * removal and sticker removal. Each switch hides the three sub-windows, records the mode in
 * currentSelectorType and recolors every mode button. The paint, sticker and removal modes also
 * reserve a mode cursor, and the removal and weathering modes set up the painting table directly.
 * A reserved cursor is kept only while its mode is still current, so changing mode, disabling the
 * window or the player leaving the table ends it.
 */
using UnityEngine;
using Workspaces;

namespace UserInterface
{
    public class PaintingWindow : MonoBehaviour
    {
        [SerializeField] private PatternsWindow patternsWindow = null;
        [SerializeField] private WeatheringWindow weatheringWindow = null;
        [SerializeField] private StickersWindow stickersWindow = null;
        [SerializeField] private PaintingTypeButton[] paintingButtons = null;
        [SerializeField] private Sprite paint = null;
        [SerializeField] private Sprite stickers = null;
        [SerializeField] private Sprite removePaint = null;
        [SerializeField] private Sprite removeStickers = null;

        /// <summary>
        /// Shared by the cursor keep-alive delegates; none means that no cursor reservation is
        /// kept.
        /// </summary>
        private PaintingSelectorType currentSelectorType = PaintingSelectorType.none;
        private Vector2 cursorHotSpot = new Vector2(-10, 10);

        private void Start()
        {
            // Reset when the player leaves, which ends any cursor reservation.
            PaintingTable.INSTANCE.PlayerLeftEvent.AddListener(() =>
            {
                currentSelectorType = PaintingSelectorType.none;
            });
        }

        public void ShowPaintingWindow()
        {
            gameObject.SetActive(true);

            // Opening always starts in pattern mode.
            ShowPatternSelection();
        }

        private void DisableWindows()
        {
            patternsWindow.gameObject.SetActive(false);
            weatheringWindow.gameObject.SetActive(false);
            stickersWindow.gameObject.SetActive(false);
        }

        public void ShowPatternSelection()
        {
            DisableWindows();
            currentSelectorType = PaintingSelectorType.paint;
            SetButtonSelected(PaintingSelectorType.paint);
            // Priority 20 with hotspot (-10, 10); the delegate keeps the cursor only while paint
            // stays selected.
            ManageEvents.ReseveCursor2.Invoke(new CursorReservation(null, paint, cursorHotSpot, delegate () { return KeepCursor(PaintingSelectorType.paint); }, 20));

            patternsWindow.ShowPatternWindow();
        }

        public void ShowStickersSelection()
        {
            DisableWindows();

            stickersWindow.ShowStickers();
            currentSelectorType = PaintingSelectorType.sticker;

            ManageEvents.ReseveCursor2.Invoke(new CursorReservation(null, stickers, cursorHotSpot, delegate () { return KeepCursor(PaintingSelectorType.sticker); }, 20));

            SetButtonSelected(PaintingSelectorType.sticker);
        }

        public void ShowWeathering()
        {
            DisableWindows();
            // Weathering reserves no cursor, so the previous mode's reservation lapses once
            // currentSelectorType changes here.
            currentSelectorType = PaintingSelectorType.weathering;
            SetButtonSelected(PaintingSelectorType.weathering);

            weatheringWindow.ShowWeatheringWindow();
            // disable projector 
            PaintingTable.INSTANCE.Setup(PaintingType.None, 0, null, null);
        }

        public void RemovePaint()
        {
            DisableWindows();
            currentSelectorType = PaintingSelectorType.removePaint;
            SetButtonSelected(PaintingSelectorType.removePaint);

            ManageEvents.ReseveCursor2.Invoke(new CursorReservation(null, removePaint, cursorHotSpot, delegate () { return KeepCursor(PaintingSelectorType.removePaint); }, 20));

            // The removal modes configure the table here, since no sub-window is shown for them.
            PaintingTable.INSTANCE.Setup(PaintingType.Removal, 0, null, null);
        }

        public void RemoveStickers()
        {
            DisableWindows();
            currentSelectorType = PaintingSelectorType.removeSticker;
            SetButtonSelected(PaintingSelectorType.removeSticker);

            ManageEvents.ReseveCursor2.Invoke(new CursorReservation(null, removeStickers, cursorHotSpot, delegate () { return KeepCursor(PaintingSelectorType.removeSticker); }, 20));

            PaintingTable.INSTANCE.Setup(PaintingType.StickerRemoval, -1, null, null);
        }

        /// <summary>
        /// Polled through the cursor reservations; returns true only while the given mode is
        /// current.
        /// </summary>
        private bool KeepCursor(PaintingSelectorType selection)
        {
            return currentSelectorType == selection;
        }

        private void SetButtonSelected(PaintingSelectorType type)
        {
            for(int i = 0; i < paintingButtons.Length; ++i)
            {
                paintingButtons[i].SetButtonColor(type);
            }
        }

        /// <summary>
        /// Same reset as leaving the table, so closing the window drops any mode cursor.
        /// </summary>
        private void OnDisable()
        {
            currentSelectorType = PaintingSelectorType.none;
        }
    }
}
