/*
 * One selectable entry in a saved-games list. SetSlot fills in the quest name, the save date and
 * the autosave marker. A pointer press or a submit hands the save to the save manager. On success
 * the workshop scene is loaded, or reloaded when the slot is not in the menu; on failure an
 * information window is shown. Up and down navigation also plays a UI sound and asks the loading
 * window to scroll the list.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Controllers;

namespace UserInterface
{
    public class SavedGameSlot : Selectable, ISubmitHandler
    {
        [SerializeField] private TextMeshProUGUI saveQuestName;
        [SerializeField] private TextMeshProUGUI saveData;
        [SerializeField] private TextMeshProUGUI autosave;
        
        private SaveData currentSavedGameData;
        private bool inMenu;

        private System.Action<SaveData> removeSave;

        /// <summary>
        /// Exposes this slot's RectTransform, which is cached in Awake.
        /// </summary>
        public RectTransform SelectionRect { get; private set; }
        private GameLoadingWindow loadingWindow;

        protected override void Awake()
        {
            base.Awake();
            SelectionRect = GetComponent<RectTransform>();
        }

        public void SetSlot(GameLoadingWindow window, SaveData savedGameData, System.Action<SaveData> remove, bool inMenu)
        {
            loadingWindow = null;
            loadingWindow = window;

            currentSavedGameData = null;

            // With null data only the stored save is cleared. The labels, the remove callback and
            // inMenu keep their earlier values.
            if (savedGameData != null)
            {
                currentSavedGameData = savedGameData;
                saveQuestName.text = currentSavedGameData.saveQuestName;
                // The quest name label is hidden when the name is an empty string.
                saveQuestName.gameObject.SetActive(currentSavedGameData.saveQuestName != "");
                saveData.text = currentSavedGameData.saveDate;
                autosave.gameObject.SetActive(currentSavedGameData.isAutoSave);

                removeSave = null;
                removeSave = remove;

                this.inMenu = inMenu;
            }
        }

        /// <summary>
        /// Loading starts on pointer press, not on a completed click.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            LoadGame();
        }     

        public void OnSubmit(BaseEventData eventData)
        {
            LoadGame();
        }

        public override void OnMove(AxisEventData eventData)
        {
            // The base class performs the navigation first. Only Down and Up then add the sound
            // and the scroll request; left and right get neither.
            base.OnMove(eventData);

            switch (eventData.moveDir)
            {
                case MoveDirection.Down:
                    FMODUnity.RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.onEnterSetting]);
                    loadingWindow.MoveScroll(this, true);
                    break;
                case MoveDirection.Up:
                    FMODUnity.RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.onEnterSetting]);
                    loadingWindow.MoveScroll(this, false);
                    break;
            }
        }

        private void LoadGame()
        {
            // The load result decides the path. inMenu picks between a fresh workshop load and a
            // reload of the workshop already open.
            if (SaveLoadManager.INSTANCE.LoadCurrentProfileGame(currentSavedGameData))
            {
                if (inMenu)
                {
                    PersistingSceneSwitcher.INSTANCE.LoadWorkshop();
                }
                else
                {
                    PersistingSceneSwitcher.INSTANCE.ReloadWorkshop();
                }
            }
            else
            {
                ManageEvents.ShowMenuInformationWindow.Invoke(new LocalizeConfig("MAIN_MENU_UI/L_FAILED_TO_LOAD_SAVE"), null);
            }
        }

        public void RemoveSave()
        {
            // Removal is deferred until the confirm action runs and receives the save stored in
            // this slot.
            ManageEvents.ShowMenuConfirmWindow.Invoke(new LocalizeConfig("MAIN_MENU_UI/L_CONFIRM_REMOVE_SAVE"), () => { removeSave?.Invoke(currentSavedGameData); }, null);                        
        }
    }
}
