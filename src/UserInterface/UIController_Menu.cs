/*
 * Runs the key-rebinding controls of the settings screen and the game's main and pause menus. An
 * InputsGroup holds a default and an alternative InputKeySelector for one action, and each slot
 * edits a shared InputAxis.InputMethod. When a slot is chosen, its callback can open
 * InputKeyChangeWindow with that slot. The window then polls input every frame and writes the
 * pressed key or scroll direction back through the slot, asking ControlSettingsWindow whether
 * another entry already uses it. MainMenu is a singleton driven by ManageEvents and button
 * handlers: OpenMenu sets CurrentType, toggles buttons by menu type and build flags, activates one
 * window, and reserves the player's cancel action while a menu is open.
 */
using Loggly;
using Shooting;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    /// <summary>
    /// Modal prompt that captures the next key or scroll input for one InputKeySelector;
    /// ShowChangeWindow must run first so the selector and close callback are set before Update
    /// polls.
    /// </summary>
    public class InputKeyChangeWindow : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI changeInfo;

        [SerializeField]
        private I2.Loc.Localize infoLocalize = null;
        [SerializeField]
        private I2.Loc.LocalizationParamsManager infoLocalizeParams = null;

        // parents
        private ControlSettingsWindow controlSettings;
        // entries related
        private InputKeySelector inputKeySelector;

        private Action onCloseWindow;

        /// <summary>
        /// Every KeyCode value is cached once per instance so Update can scan them on frames where
        /// a key goes down.
        /// </summary>
        private KeyCode[] keys = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>().ToArray();

        private void Awake()
        {
            // The parent ControlSettingsWindow is looked up once here, and Update relies on it for
            // the used-key checks, so this window must sit under one in the hierarchy.
            controlSettings = GetComponentInParent<ControlSettingsWindow>();
        }

        public void ShowChangeWindow(InputKeySelector keySelector, Action onClose)
        {
            // Resets the prompt to the plain change-key message, replacing any used-key warning
            // left from an earlier capture.
            SetInfo(new LocalizeConfig("MAIN_MENU_UI/L_CONTROLS_CHANGE_KEY"));
            inputKeySelector = keySelector;
            onCloseWindow = onClose;
            // Activating the object starts Update polling; any later deactivation runs OnDisable
            // and so the close callback.
            gameObject.SetActive(true);
        }

        private void Update()
        {
            // only registers key change on keydown
            if (Input.GetKey(KeyCode.Escape))
            {
                gameObject.SetActive(false);
                return;
            }
            // Scroll is checked before keys, and the sign of the delta picks the direction: y = 1
            // binds the positive direction of the axis and y = -1 the negative one.
            if (Input.mouseScrollDelta.y != 0)
            {
                // When another entry already uses this axis direction, the window stays open and
                // names that entry; otherwise it closes at once.
                if (controlSettings.IsAxisUsed("Mouse ScrollWheel", Input.mouseScrollDelta.y, out InputAxis.InputMethod usedExisitng))
                {
                    ShowSelectedKeyWarning(usedExisitng);
                }
                else
                    gameObject.SetActive(false);

                // This runs in both branches, so the selector takes the scroll even while the used
                // warning is shown.
                inputKeySelector.ChangeMethodAxis("Mouse ScrollWheel", Input.mouseScrollDelta.y > 0);
                return;
            }
            // anyKeyDown limits the full KeyCode scan to frames where something was pressed; every
            // key held on that frame is written in turn, so with several held the last one in enum
            // order stays bound.
            if (Input.anyKeyDown)
                foreach (KeyCode key in keys)
                    if (Input.GetKey(key))
                    {
                        // Same rule as for scroll: a key bound elsewhere shows the warning and
                        // keeps the window open, while a free key closes it.
                        if (controlSettings.IsKeyUsed(key, out InputAxis.InputMethod usedExisitng))
                        {
                            ShowSelectedKeyWarning(usedExisitng);
                        }
                        else
                            gameObject.SetActive(false);

                        inputKeySelector.ChangeMethodKey(key);
                    }
        }

        /// <summary>
        /// Builds the used-key message with a PRESSED_KEY parameter filled from the existing
        /// method's UI string.
        /// </summary>
        private void ShowSelectedKeyWarning(InputAxis.InputMethod method)
        {
            LocalizeConfig config = new LocalizeConfig("MAIN_MENU_UI/L_CONTROLS_CHANGE_KEY_USED");

            config.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue()
            {
                Name = "PRESSED_KEY",
                Value = method.GetUIString()
            });

            SetInfo(config);
        }

        /// <summary>
        /// Sets the localization term first, then pushes each parameter into the params manager; a
        /// null config leaves the text as it was.
        /// </summary>
        private void SetInfo(LocalizeConfig config)
        {
            if (config != null)
            {
                infoLocalize.SetTerm(config.messageLocalizationKey);

                for (int i = 0; i < config.localizationParams.Count; i++)
                {
                    infoLocalizeParams.SetParameterValue(
                        config.localizationParams[i].Name,
                        config.localizationParams[i].Value, true);
                }
            }
        }

        /// <summary>
        /// Fires on every path that deactivates the window (Escape, a free key, a scroll, or a
        /// parent being hidden), using the callback from the last ShowChangeWindow.
        /// </summary>
        private void OnDisable()
        {
            onCloseWindow?.Invoke();
        }
    }

    /// <summary>
    /// One clickable slot that shows and edits a single InputAxis.InputMethod; IsSelected follows
    /// focus and hover, and IsChoosen marks the slot as picked for rebinding until ResetChosenInput
    /// clears it.
    /// </summary>
    public class InputKeySelector : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        public bool IsSelected { get; private set; }
        public bool IsChoosen { get; private set; }

        [SerializeField]
        private TMPro.TextMeshProUGUI inputKey = null;
        [SerializeField]
        private Image keySelectorMark = null;

        [SerializeField]
        private Color selectorMarkColorNormal;
        [SerializeField]
        private Color selectorMarkColorHoovered;
        [SerializeField]
        private Color selectorMarkColorSelected;
        [SerializeField]
        private Color selectorMarkColorChoosen;

        /// <summary>
        /// Delay before IsSelected clears after a deselect; it is waited in real time, so
        /// Time.timeScale does not affect it.
        /// </summary>
        private float deselectDelay = 0.15f;
        /// <summary>
        /// Mouse-button and scroll bindings use the fixed 78 size with autosizing off, and other
        /// keys use 48 with autosizing on.
        /// </summary>
        private int mouseKeyFontSize = 78;
        private int standardKeyFontSize = 48;

        // parent
        SettingsSelection selection;
        InputsGroup inputGroup;

        // entry related
        private InputAxis.InputMethod method;
        private Action<InputKeySelector> onInputKeySelected;

        private Selectable initialSelectable;
        /// <summary>
        /// Both parents are looked up once, and the select, move and pointer handlers read them, so
        /// every selector must sit under a SettingsSelection and an InputsGroup.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            selection = GetComponentInParent<SettingsSelection>();
            inputGroup = GetComponentInParent<InputsGroup>();
        }

        /// <summary>
        /// Binds the slot to a method and callback; previousSelectable is where Cancel sends focus,
        /// and selectableTo with direction adds one explicit navigation link to the sibling slot.
        /// </summary>
        public void SetKeySelector(InputAxis.InputMethod input, Action<InputKeySelector> onKeySelected, Selectable prevoiusSelectable, Selectable selectableTo, MoveDirection direction)
        {
            method = input;

            inputKey.text = "";
            onInputKeySelected = onKeySelected;
            initialSelectable = prevoiusSelectable;

            SetKeyName();
            SetSelectorNavigation(selectableTo, direction);
            ChangeEntryColor(false, false, false);
        }

        private void SetSelectorNavigation(Selectable selectableTo, MoveDirection direction)
        {
            // Navigation is a struct, so the copy is edited and assigned back; Explicit mode means
            // only links set on the struct are followed.
            var temp = navigation;
            temp.mode = Navigation.Mode.Explicit;

            switch (direction)
            {
                case MoveDirection.Right:
                    temp.selectOnRight = selectableTo;
                    break;
                case MoveDirection.Left:
                    temp.selectOnLeft = selectableTo;
                    break;
                case MoveDirection.Up:
                    temp.selectOnUp = selectableTo;
                    break;
                case MoveDirection.Down:
                    temp.selectOnDown = selectableTo;
                    break;
                default:
                    break;
            }

            navigation = temp;
        }

        private void SetKeyName()
        {
            // Mouse0 to Mouse2 or a scroll binding count as mouse input; for example Mouse1 turns
            // autosizing off and sets size 78.
            bool isMouseKey = (method.IsKey && (method.Key == KeyCode.Mouse0 || method.Key == KeyCode.Mouse1 || method.Key == KeyCode.Mouse2) || method.IsMouseScroll);
            inputKey.enableAutoSizing = !isMouseKey;
            inputKey.fontSize = isMouseKey ? mouseKeyFontSize : standardKeyFontSize;

            // Text is shown only for a real key (not KeyCode.None) or an axis; a method reset to
            // None shows an empty label.
            inputKey.text = ((method.IsKey && method.Key != KeyCode.None) || method.IsAxis) ? method.GetUIString() : "";
        }

        public void ResetKey()
        {
            method.ResetKey();
            SetKeyName();
        }

        /// <summary>
        /// Ignored while either slot of the group is chosen, so focus cannot move to this slot
        /// during a rebind; otherwise it paints the selected colour and plays the click sound.
        /// </summary>
        public override void OnSelect(BaseEventData eventData)
        {
            if (!inputGroup.IsChoosen)
            {
                base.OnSelect(eventData);
                ChangeEntryColor(true, true, false);
                IsSelected = true;
                FMODUnity.RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onClick]);
            }
        }

        /// <summary>
        /// Submit paints the chosen colour and hands the slot to the callback, which runs before
        /// IsChoosen becomes true.
        /// </summary>
        public void OnSubmit(BaseEventData eventData)
        {
            ChangeEntryColor(true, false, true);
            onInputKeySelected?.Invoke(this);
            IsChoosen = true;
            FMODUnity.RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onClick]);
        }

        /// <summary>
        /// Cancel returns focus to the element given in SetKeySelector and also calls its OnSelect
        /// directly.
        /// </summary>
        public void OnCancel(BaseEventData eventData)
        {
            if (initialSelectable != null)
            {
                initialSelectable.Select();
                initialSelectable.OnSelect(eventData);
            }
        }

        /// <summary>
        /// While the group is chosen, deselect is ignored so the chosen slot keeps its colour;
        /// otherwise IsSelected clears after deselectDelay.
        /// </summary>
        public override void OnDeselect(BaseEventData eventData)
        {
            if (!inputGroup.IsChoosen)
            {
                base.OnDeselect(eventData);
                ChangeEntryColor(true, false, false);
                StartCoroutine(DelayedDeselectInputGroup());
            }
        }

        /// <summary>
        /// Moves are blocked while the group is chosen; a left or right move plays a sound only
        /// when that link exists, which for paired slots is the single link set in
        /// SetSelectorNavigation.
        /// </summary>
        public override void OnMove(AxisEventData eventData)
        {
            if (!inputGroup.IsChoosen)
            {
                base.OnMove(eventData);

                switch (eventData.moveDir)
                {
                    case MoveDirection.Left:
                        if (navigation.selectOnLeft)
                        {
                            FMODUnity.RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onEnter]);
                        }
                        break;
                    case MoveDirection.Right:
                        if (navigation.selectOnRight)
                        {
                            FMODUnity.RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onEnter]);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        IEnumerator DelayedDeselectInputGroup()
        {
            yield return new WaitForSecondsRealtime(deselectDelay);
            IsSelected = false;
        }

        /// <summary>
        /// Priority runs: not hovered gives normal, then selected, then chosen, then hovered; for
        /// example (true, true, true) gives the selected colour and (false, true, true) gives
        /// normal.
        /// </summary>
        public void ChangeEntryColor(bool isHoovered, bool isSelected, bool isChoosen)
        {
            if (isHoovered)
            {
                if (isSelected)
                {
                    keySelectorMark.color = selectorMarkColorSelected;
                }
                else if (isChoosen)
                {
                    keySelectorMark.color = selectorMarkColorChoosen;
                }
                else
                {
                    keySelectorMark.color = selectorMarkColorHoovered;
                }
            }
            else
            {
                keySelectorMark.color = selectorMarkColorNormal;
            }
        }

        /// <summary>
        /// A click acts like submit and also sets IsSelected; the sound depends on the group
        /// already being chosen when checked, because this slot's IsChoosen is set only afterwards.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            ChangeEntryColor(true, false, true);
            onInputKeySelected?.Invoke(this);
            if (inputGroup.IsChoosen)
                FMODUnity.RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onClick]);
            IsSelected = true;
            IsChoosen = true;
        }

        /// <summary>
        /// Hover highlights only when the parent SettingsSelection is selected and neither slot of
        /// the group is.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (selection.IsSelected && !inputGroup.IsSelected)
            {
                base.OnPointerEnter(eventData);
                ChangeEntryColor(true, true, false);
            }
        }

        /// <summary>
        /// Exit restores the hovered colour only when this slot is not selected, under the same
        /// parent conditions.
        /// </summary>
        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!IsSelected && selection.IsSelected && !inputGroup.IsSelected)
            {
                base.OnPointerExit(eventData);
                ChangeEntryColor(true, false, false);
            }
        }

        /// <summary>
        /// Until this runs, the group stays chosen and OnSelect, OnDeselect and OnMove on both
        /// slots are ignored.
        /// </summary>
        public void ResetChosenInput()
        {
            IsChoosen = false;
            IsSelected = false;
            ChangeEntryColor(true, false, false);
        }

        /// <summary>
        /// Writes through to the InputMethod object passed in SetKeySelector, then refreshes the
        /// label and font settings.
        /// </summary>
        public void ChangeMethodKey(KeyCode key)
        {
            method.SetKey(key);
            SetKeyName();
        }
        public void ChangeMethodAxis(string axisName, bool positive)
        {
            method.SetAxis(axisName, positive);
            SetKeyName();
        }

        /// <summary>
        /// inputMethod is always set to this slot's method, even when the result is false; true
        /// only when a method is bound and its Key equals key.
        /// </summary>
        public bool IsKeyInUse(KeyCode key, out InputAxis.InputMethod inputMethod)
        {
            inputMethod = method;
            return method != null && method.Key == key;
        }
        /// <summary>
        /// Matches name and direction: axisValue 0.1 matches a positive binding, -0.1 a negative
        /// one, and 0 matches neither.
        /// </summary>
        public bool IsAxisInUse(string axisName, float axisValue, out InputAxis.InputMethod inputMethod)
        {
            inputMethod = method;
            return method != null && method.Axis == axisName && ((axisValue > 0 && method.IsAxisPositive) || (axisValue < 0 && !method.IsAxisPositive));
        }
    }

    /// <summary>
    /// Pairs a default and an alternative slot for one action; the group counts as selected or
    /// chosen when either slot is.
    /// </summary>
    public class InputsGroup : Selectable
    {
        public InputKeySelector defaultKeyInput;
        public InputKeySelector alternativeKeyInput;

        private Selectable initialSelectable;

        public bool IsSelected => defaultKeyInput.IsSelected || alternativeKeyInput.IsSelected;

        public bool IsChoosen => defaultKeyInput.IsChoosen || alternativeKeyInput.IsChoosen;

        /// <summary>
        /// Links the slots to each other (default goes right to alternative, alternative goes left
        /// to default), and both cancel back to previousSelectable.
        /// </summary>
        public void SetInputs(InputAxis.InputMethod defaultInputMethod, InputAxis.InputMethod alternativeInputMethod, Action<InputKeySelector> onInputKeySelected, Selectable previousSelectable)
        {
            defaultKeyInput.SetKeySelector(defaultInputMethod, onInputKeySelected, previousSelectable, alternativeKeyInput, MoveDirection.Right);
            alternativeKeyInput.SetKeySelector(alternativeInputMethod, onInputKeySelected, previousSelectable, defaultKeyInput, MoveDirection.Left);

            initialSelectable = previousSelectable;
        }

        /// <summary>
        /// The default slot is checked first; when it misses, method ends up holding the
        /// alternative slot's method whether or not that one matches, so a false result still
        /// returns a method.
        /// </summary>
        public bool IsKeyUsed(KeyCode key, out InputAxis.InputMethod method)
        {
            bool used = false;
            if (defaultKeyInput.IsKeyInUse(key, out method))
            {
                used = true;
            }
            else if (alternativeKeyInput.IsKeyInUse(key, out method))
            {
                used = true;
            }

            return used;
        }

        /// <summary>
        /// Same order as IsKeyUsed: default slot first, then alternative, with method set by the
        /// last slot checked.
        /// </summary>
        public bool IsAxisUsed(string axisName, float axisValue, out InputAxis.InputMethod method)
        {
            bool used = false;
            if (defaultKeyInput.IsAxisInUse(axisName, axisValue, out method))
            {
                used = true;
            }
            else if (alternativeKeyInput.IsAxisInUse(axisName, axisValue, out method))
            {
                used = true;
            }

            return used;
        }

        /// <summary>
        /// Selecting the group forwards focus to the default slot and paints the alternative as
        /// hovered.
        /// </summary>
        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            defaultKeyInput.Select();
            alternativeKeyInput.ChangeEntryColor(true, false, false);
        }

        /// <summary>
        /// Leaving the group sends focus back to the element passed to SetInputs.
        /// </summary>
        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            if (initialSelectable != null)
            {
                initialSelectable.Select();
                initialSelectable.OnSelect(eventData);
            }
        }

        /// <summary>
        /// false paints both slots in the normal colour, and true paints both as hovered.
        /// </summary>
        public void SetInputHighlighted(bool highlighted)
        {
            defaultKeyInput.ChangeEntryColor(highlighted, false, false);
            alternativeKeyInput.ChangeEntryColor(highlighted, false, false);
        }

        /// <summary>
        /// Resets both slots' methods and refreshes their labels.
        /// </summary>
        public void ResetInputs()
        {
            defaultKeyInput.ResetKey();
            alternativeKeyInput.ResetKey();
        }
    }

    /// <summary>
    /// Singleton that controls the main and pause menus: which buttons show, which single window is
    /// open, and the camera, save and scene calls behind each button.
    /// </summary>
    public class MainMenu : MonoBehaviour
    {
        /// <summary>
        /// Only the first instance to wake sets INSTANCE; later instances still register the event
        /// listeners in Awake.
        /// </summary>
        public static MainMenu INSTANCE;

        // menus
        [SerializeField]
        private GameObject background = null;
        [SerializeField]
        private GameObject mainWindow = null;
        [SerializeField]
        private GameObject loadGameWindow = null;
        [SerializeField]
        private GameObject profilesWindow = null;
        [SerializeField]
        private GameObject settingsWindow = null;
        [SerializeField]
        private GameObject creditsWindow = null;
        [SerializeField]
        private ExitWindow exitWindow = null;
        [SerializeField]
        private ProfileSelectCreateWindow selectCreateProfileWindow = null;
        [SerializeField]
        private ConfirmWindow confirmWindow = null;
        [SerializeField]
        private GameObject btnContinue = null;
        [SerializeField]
        private GameObject btnNewGame = null;
        [SerializeField]
        private GameObject btnLoadGame = null;
        [SerializeField]
        private GameObject btnSaveGame = null;
        [SerializeField]
        private GameObject btnCancelTutorial = null;
        [SerializeField]
        private GameObject btnEndShooting = null;
        [SerializeField]
        private GameObject btnReturnToWorkshop = null;
        [SerializeField]
        private GameObject btnCredits = null;
        [SerializeField]
        private GameObject btnProfiles = null;
        [SerializeField]
        private GameObject btnNews = null;
        [SerializeField]
        private GameObject newsWindow = null;
        [SerializeField]
        private GameObject playtestFeedback = null;
        [SerializeField]
        private GameObject playtestQuestionnaire = null;
        [SerializeField]
        private Selectable btnExit = null;
        [SerializeField]
        private Selectable btnMail = null;
        [SerializeField]
        private Selectable btnTwitter = null;
        [SerializeField]
        private Selectable btnWishlistMenu = null;
        [SerializeField]
        private Selectable btnWishlistGame = null;

        [SerializeField]
        private UIInteractiveEmentsNavigationPanel menuNavigationPanel = null;

        /// <summary>
        /// When off, the developer progress tool stays hidden even on the main menu.
        /// </summary>
        [SerializeField]
        private bool AreDevToolsAllowed = true;

        [SerializeField]
        private CanvasGroup visibility = null;

        [SerializeField]
        private CanvasGroup mainMenuVisibility = null;

        [Header("Developer tools")]
        [SerializeField]
        private GameObject devSetProgress = null;
        [SerializeField]
        private GameObject prologueFinishedWindow;


        /// <summary>
        /// none means no menu is open, so InMenu is false, the background is hidden and no window
        /// is active.
        /// </summary>
        public MenuType CurrentType { get; private set; }
        public bool InMenu => CurrentType != MenuType.none;

        /// <summary>
        /// Mirrors whether a menu type other than none is open; Update raises the per-frame UI
        /// events only while it is true.
        /// </summary>
        private bool menuEnabled;
        /// <summary>
        /// Only ever set to true in this class, so once it is set the questionnaire stays eligible.
        /// </summary>
        private bool showQuestionaire;

        /// <summary>
        /// Registers the event handlers and hides the menu canvas; confirmWindow must be assigned
        /// here because its methods are bound as listeners.
        /// </summary>
        private void Awake()
        {
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            ManageEvents.OpenMenu.AddListener(OpenMainMenu);

            ManageEvents.ShowMenuConfirmWindow.AddListener(confirmWindow.ShowConfirmMessage);
            ManageEvents.ShowMenuInformationWindow.AddListener(confirmWindow.ShowInformationMessage);
            ManageEvents.PrologueFinished.AddListener(OpenPrologueFinishedWindow);
            EnableMenu(false);
            Settings.SET_SETTINGS();
        }

        /// <summary>
        /// Forcing none at start hides the background and every window and removes the cancel
        /// reservation.
        /// </summary>
        void Start()
        {
            OpenMenu(MenuType.none);
        }


        // BUTTON FUNCTIONS

        private void OpenMainMenu(MenuType type)
        {
            // A request through the event is accepted only when it closes the menu, when the main
            // window is already active, when no menu is open, or when it asks for mainMenu; for
            // example a workshopESC request while settings are open is ignored.
            if (MenuType.none == type || mainWindow.activeSelf || CurrentType == MenuType.none || type == MenuType.mainMenu)
            {
                OpenMenu(type);
            }
        }
        /// <summary>
        /// Sets the menu state and then rebuilds visibility of every button and window from it, so
        /// each call fully redraws the menu.
        /// </summary>
        private void OpenMenu(MenuType type)
        {
            // The questionnaire becomes eligible after 900 seconds of real time, or when the
            // previous menu was workshopESC (checked before CurrentType changes).
            if (Time.realtimeSinceStartup > 900)
            {
                showQuestionaire = true;
            }
            if (CurrentType == MenuType.workshopESC)
            {
                showQuestionaire = true;
            }

            // Type, enable backround
            if (CurrentType != type)
                CurrentType = type;
            else if (CurrentType == MenuType.workshopESC || CurrentType == MenuType.shootingESC)
            {
                // Requesting the same pause type again toggles it closed; repeating mainMenu or
                // none leaves the type unchanged.
                CurrentType = MenuType.none;
            }
            background.SetActive(CurrentType != MenuType.none);

            // BUTTON ENABLES
            btnNewGame.SetActive(CurrentType == MenuType.mainMenu);
            btnSaveGame.SetActive(CurrentType == MenuType.workshopESC);
            // Playtest builds show feedback outside the main menu and the in-game wishlist button;
            // prologue builds show the menu or in-game wishlist button by type; other builds hide
            // all four.
            if (Player.IS_PLAYTEST)
            {
                playtestFeedback.SetActive(CurrentType != MenuType.mainMenu);
                playtestQuestionnaire.SetActive(CurrentType == MenuType.mainMenu && showQuestionaire);
                btnWishlistMenu.gameObject.SetActive(false);
                btnWishlistGame.gameObject.SetActive(true);
            }
            else
            if (Player.IS_PROLOGUE)
            {
                playtestFeedback.SetActive(false);
                playtestQuestionnaire.SetActive(false);
                btnWishlistMenu.gameObject.SetActive(CurrentType == MenuType.mainMenu);
                btnWishlistGame.gameObject.SetActive(CurrentType != MenuType.mainMenu);
            }
            else
            {
                playtestFeedback.SetActive(false);
                playtestQuestionnaire.SetActive(false);
                btnWishlistMenu.gameObject.SetActive(false);
                btnWishlistGame.gameObject.SetActive(false);
            }
            // Return to the workshop is offered only in the shooting pause and never in the
            // prologue.
            btnReturnToWorkshop.SetActive(!Player.IS_PROLOGUE && CurrentType == MenuType.shootingESC);

            btnCancelTutorial.SetActive(false);
            btnCredits.SetActive(true);
            btnNews.SetActive(false);
            newsWindow.SetActive(CurrentType == MenuType.mainMenu);
            devSetProgress.SetActive(CurrentType == MenuType.mainMenu && AreDevToolsAllowed);
            btnEndShooting.SetActive(false);

            // The profiles button needs the main menu and an existing profile.
            btnProfiles.SetActive(CurrentType == MenuType.mainMenu && SaveLoadManager.INSTANCE.IsProfile);

            // check if game exists
            if (CurrentType == MenuType.mainMenu)
            {
                // On the main menu, Continue depends on SavedGameExists(true) and Load on
                // SavedGameExists(false); in pause menus Continue only closes the menu, so it is
                // always shown.
                btnContinue.SetActive(SaveLoadManager.INSTANCE.SavedGameExists(true));
                btnLoadGame.SetActive(SaveLoadManager.INSTANCE.SavedGameExists(false));
            }
            else if (CurrentType == MenuType.workshopESC)
            {
                btnContinue.SetActive(true);
                btnLoadGame.SetActive(SaveLoadManager.INSTANCE.SavedGameExists(false));
            }
            else if (CurrentType == MenuType.shootingESC)
            {
                btnContinue.SetActive(true);
                btnLoadGame.SetActive(false);
                // End shooting appears only in the shooting pause during a mini game; it was
                // hidden above for every other type.
                btnEndShooting.SetActive(ShootingRange.IS_IN_MINI_GAME);
            }

            // Workshop - menu open/close
            OpenWindow(CurrentType == MenuType.none ? null : mainWindow);
            menuEnabled = CurrentType != MenuType.none;

            // Pause menus make the canvas visible here; for mainMenu the canvas alpha is left as
            // it is.
            if (CurrentType == MenuType.workshopESC || CurrentType == MenuType.shootingESC)
            {
                EnableMenu(true);
            }

            // Workshop - handle cursor locking and reload ui
            if (CurrentType != MenuType.none)
            {
                // While any menu is open, focus goes back to the last selected element and the
                // social buttons get their links, since the wishlist target differs between main
                // menu and pause.
                UIPanelsWithInteractiveElements.INSTANCE.SelectLastSelected();

                // dynamic social buttons
                menuNavigationPanel.SetNavigation(null);
                UIInteractiveEmentsNavigationPanel.SetNavigation(btnExit, btnMail, MoveDirection.Down);
                UIInteractiveEmentsNavigationPanel.SetNavigation(btnTwitter, CurrentType == MenuType.mainMenu ? btnWishlistMenu : btnWishlistGame, MoveDirection.Right);
                // Cancel stays reserved with BlockCancel while a menu is open and is released once
                // the type returns to none.
                Player.RESERVE_CANCEL(BlockCancel);
            }
            else
            {
                Player.REMOVE_RESERVATION_FOR_CANCEL(BlockCancel);
            }


            // set cursor to be usable in menu only when it is enabled
            ManageEvents.EnableUiVisibility.Invoke(CurrentType == MenuType.none, CurrentType != MenuType.none);
        }

        /// <summary>
        /// Re-registers itself each time it runs, so the reservation holds while the menu stays
        /// open.
        /// </summary>
        private void BlockCancel()
        {
            Player.RESERVE_CANCEL(BlockCancel);
        }

        /// <summary>
        /// Changes only alpha and interactable; raycast blocking on the group is left unchanged.
        /// </summary>
        public void EnableMenu(bool enable)
        {
            visibility.alpha = enable ? 1 : 0;
            visibility.interactable = enable;
        }

        /// <summary>
        /// From the main menu it loads the last save and switches to the workshop scene, or shows a
        /// localized failure message; from a pause menu it just closes the menu.
        /// </summary>
        public void ContinueGame()
        {
            if (CurrentType == MenuType.mainMenu)
            {
                Debug.Log("Main Menu: Continue");
                if (SaveLoadManager.INSTANCE.LoadLastSave())
                {
                    LoadWorkshop();
                }
                else
                {
                    ManageEvents.ShowMenuInformationWindow.Invoke(new LocalizeConfig("MAIN_MENU_UI/L_FAILED_TO_LOAD_SAVE"), null);
                }
            }
            else
            {
                OpenMenu(MenuType.none);
            }
        }

        public void NewGame()
        {
            Debug.Log("Main Menu: New Game");
            Debug.LogWarning("New Game not tested sufficiently!");
            // Resets the player, then opens the profile window with StartNewGame and
            // EnableWindowVisibility passed as callbacks.
            Player.INSTANCE.ResetPlayer(false);
            selectCreateProfileWindow.ShowProfilesWindow(StartNewGame, EnableWindowVisibility);
        }

        /// <summary>
        /// Shows or hides the main menu group and raises MenuCameraDoFRequest with the opposite
        /// flag.
        /// </summary>
        private void EnableWindowVisibility(bool enable)
        {
            mainMenuVisibility.alpha = enable ? 1 : 0;
            mainMenuVisibility.interactable = enable;
            ManageEvents.MenuCameraDoFRequest.Invoke(!enable);
        }

        /// <summary>
        /// Hides the canvas, then loads the workshop after the camera move; without a MenuCamera it
        /// loads the workshop at once.
        /// </summary>
        private void StartNewGame()
        {
            EnableMenu(false);
            if (MenuCamera.INSTANCE)
            {
                MenuCamera.INSTANCE.MoveToNewGame(LoadWorkshop);
            }
            else
            {
                Debug.LogError("Failed to get menu camera when trying to start new game!");
                LoadWorkshop();
            }
        }

        /// <summary>
        /// Saves, then closes the menu through the none state.
        /// </summary>
        public void SaveGame()
        {
            SaveLoadManager.INSTANCE.ManualSave();
            OpenMenu(MenuType.none);
        }

        /// <summary>
        /// The camera moves only when opened from the main menu; in pause menus only the window
        /// changes.
        /// </summary>
        public void LoadGame()
        {
            OpenWindow(loadGameWindow);
            if (CurrentType == MenuType.mainMenu)
            {
                MenuCamera.INSTANCE.MoveToNewLoad();
            }
        }

        /// <summary>
        /// Confirming closes the menu; the declining callback is null.
        /// </summary>
        public void CancelTutorial()
        {
            confirmWindow.ShowConfirmMessage(new LocalizeConfig("MAIN_MENU_UI/L_CANCEL_TUTORIAL"), delegate
            {
                OpenMenu(MenuType.none);
            }, null);
        }

        public void ReturnToWorkshop()
        {
            confirmWindow.ShowConfirmMessage(new LocalizeConfig("MAIN_MENU_UI/L_BACK_TO_WORKSHOP"), ShootingRangePickup.INSTANCE.FastGoToWorkshop, null);
        }

        /// <summary>
        /// Ends the mini game if a shooting range exists, then closes the menu either way.
        /// </summary>
        public void EndShooting()
        {
            if (ShootingRange.INSTANCE != null)
            {
                ShootingRange.INSTANCE.EndMiniGame();
            }

            OpenMenu(MenuType.none);
        }

        private void LoadWorkshop()
        {
            PersistingSceneSwitcher.INSTANCE.LoadWorkshop();
        }

        /// <summary>
        /// After this call at most one of the seven windows is active: the one passed in, or none
        /// for null.
        /// </summary>
        private void OpenWindow(GameObject windowToOpen)
        {
            mainWindow.SetActive(mainWindow == windowToOpen);
            loadGameWindow.SetActive(loadGameWindow == windowToOpen);
            profilesWindow.SetActive(profilesWindow == windowToOpen);
            settingsWindow.SetActive(settingsWindow == windowToOpen);
            creditsWindow.SetActive(creditsWindow == windowToOpen);
            exitWindow.gameObject.SetActive(exitWindow == windowToOpen);
            confirmWindow.gameObject.SetActive(confirmWindow == windowToOpen);
        }

        /// <summary>
        /// From the main menu it reopens through OpenMainMenu and moves the camera back; from a
        /// pause it only swaps the window.
        /// </summary>
        public void OpenMainWindow()
        {
            UIPanelsWithInteractiveElements.INSTANCE.SelectLastSelected();
            if (CurrentType == MenuType.mainMenu)
            {
                OpenMainMenu(MenuType.mainMenu);
                MenuCamera.INSTANCE.MoveToMain(null, false);
            }
            else
            {
                OpenWindow(mainWindow);
            }
        }

        /// <summary>
        /// The settings camera move happens only on the main menu.
        /// </summary>
        public void OpenSettingsWindow()
        {
            OpenWindow(settingsWindow);
            if (CurrentType == MenuType.mainMenu)
            {
                MenuCamera.INSTANCE.MoveToSettings();
            }
        }

        public void OpenProfilesWindow()
        {
            OpenWindow(profilesWindow);
        }

        public void OpenCreditsWindow()
        {
            OpenWindow(creditsWindow);
        }

        /// <summary>
        /// On the main menu it opens the exit window; in a pause it asks to confirm, then returns
        /// to the main menu scene.
        /// </summary>
        public void OpenExitWindow()
        {
            if (CurrentType == MenuType.mainMenu)
            {
                exitWindow.ShowExitWindw(EnableWindowVisibility);
            }
            else
            {
                confirmWindow.ShowConfirmMessage(new LocalizeConfig("MAIN_MENU_UI/L_EXIT_WINDOW_QUIT_WITHOUT_SAVE"), delegate
                {
                    PersistingSceneSwitcher.INSTANCE.ExitToMainMenu();
                }, null);
            }
        }

        /// <summary>
        /// Pops the window in with a 0.2 second scale tween from zero and forces the canvas visible
        /// and interactable, so it can be used even while the menu is hidden.
        /// </summary>
        public void OpenPrologueFinishedWindow()
        {
            LogOutputHandler.TRY_SEND_PROLOGUE_FINISHED();
            prologueFinishedWindow.SetActive(true);
            prologueFinishedWindow.transform.localScale = Vector3.zero;
            prologueFinishedWindow.transform.LeanScale(Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutSine);
            visibility.alpha = 1f;
            visibility.interactable = true;
        }

        /// <summary>
        /// Hides the prologue window, then switches back to the main menu scene.
        /// </summary>
        public void OpenExitWindowAfterPrologueMM()
        {
            prologueFinishedWindow.SetActive(false);
            PersistingSceneSwitcher.INSTANCE.ExitToMainMenu();
        }
        /// <summary>
        /// Sends the exit log when a log handler exists, then quits the application.
        /// </summary>
        public void OpenExitWindowAfterPrologueDesktop()
        {
            prologueFinishedWindow.SetActive(false);
            LogOutputHandler.INSTANCE?.SendExitLog();
            Application.Quit();
        }

        /// <summary>
        /// While a menu is open, both per-frame UI events are raised on every frame.
        /// </summary>
        void Update()
        {
            if (menuEnabled)
            {
                ManageEvents.UIFeatureUpdatesEvent.Invoke();
                ManageEvents.DoFRequestEvent.Invoke();
            }
        }

        /// <summary>
        /// Only logs the social action through the log handler.
        /// </summary>
        public void OpenMail()
        {
            LogOutputHandler.INSTANCE.SendSocial("Mailing");
        }
        /// <summary>
        /// Each social handler opens its page with Application.OpenURL, then logs the network name.
        /// </summary>
        public void OpenInstagram()
        {
            Application.OpenURL("https://www.instagram.com/example_studio/");
            LogOutputHandler.INSTANCE.SendSocial("Instagram");
        }
        public void OpenFacebook()
        {
            Application.OpenURL("https://www.facebook.com/example-studio-page");
            LogOutputHandler.INSTANCE.SendSocial("Facebook");
        }
        public void OpenDiscord()
        {
            Application.OpenURL("https://discord.gg/EXAMPLE");
            LogOutputHandler.INSTANCE.SendSocial("Discord");
        }
        public void OpenTwitter()
        {
            Application.OpenURL("https://twitter.com/ExampleStudioDev");
            LogOutputHandler.INSTANCE.SendSocial("Twitter");
        }
        public void ShowNews()
        {
        }
        public void SendFeedback(string s)
        {
            LogOutputHandler.INSTANCE.SendFeedback(s);
        }
        public void SendQuestionnaire()
        {
            LogOutputHandler.INSTANCE.SendQuestionnaire();
        }
        /// <summary>
        /// Uses the Steam overlay when Steam is initialized and its overlay is enabled; otherwise
        /// it opens the same store page in the system browser.
        /// </summary>
        public void AddToWishlist()
        {
            if (SteamManager.INITIALIZED && SteamUtils.IsOverlayEnabled())
            {
                SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/STEAM_APP_ID/Gunsmith_Simulator#game_area_purchase", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            }
            else
            {
                Application.OpenURL("https://store.steampowered.com/app/STEAM_APP_ID/Gunsmith_Simulator#game_area_purchase");
            }
        }
        /// <summary>
        /// Opens the game's web page with Application.OpenURL and logs nothing.
        /// </summary>
        public void OpenWebPage()
        {
            Application.OpenURL("https://studio.example/gunsmith-simulator/");
        }
    }


}
