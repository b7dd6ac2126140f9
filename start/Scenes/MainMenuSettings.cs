// The main menu's settings window in the Player scene's menu canvas: the main page opens the graphics, game, controls
// and audio pages and restores the defaults; a page lists its settings as rows copied from one row prefab. And the
// player's redefinable keys (RedefinableKeys with an InputAxis for each RedefinableID that the code asks for), which
// the controls page rebinds.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Controllers;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;
using Kind = UserInterface.SettingsSelection.SelectionType;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>Each axis with its default keys: positive, alternative positive, negative, alternative negative
        /// (Wheel: the mouse wheel's axis, None: unbound).</summary>
        private const string DefaultKeys = "Use Mouse0|Grab Mouse1|Horizontal D RightArrow A LeftArrow|Vertical W UpArrow S DownArrow|ESC Escape|"
            + "LeftCtrl LeftControl|Cancel Mouse1|Help H|Undo Z|Range Wheel None Wheel|Jump Space|FireMode B|Reload R|Aim Mouse1|Scope V|"
            + "Gun1 Alpha1|Gun2 Alpha2|Gun3 Alpha3|Gun4 Alpha4|ThrowDisc E|Run LeftShift|Fire Mouse0|OrbitCamera Mouse2";

        /// <summary>
        /// Index 0 is "Off" and index 1 is "On", so these rows list their options in that order.
        /// </summary>
        private static readonly string[] OffOn = { "Off", "On" };

        /// <summary>The redefinable keys; a key's name on the controls page is the term INPUT/L_INPUT_KEY_&lt;ID&gt;_POSITIVE_NAME
        /// (or _NEGATIVE_NAME).</summary>
        static partial void BuildPlayerKeys()
        {
            RedefinableKeys keys = Make.Go<RedefinableKeys>("RedefinableKeys");
            // Each '|'-separated entry builds one axis; its first word must name a RedefinableID
            // member, because Enum.Parse throws otherwise.
            foreach (string line in DefaultKeys.Split('|'))
            {
                // Words 1 to 4 feed Positive1, Positive2, Negative1 and Negative2. A word that is
                // missing becomes KeyCode.None, so "Use Mouse0" binds only Positive1.
                string[] k = line.Split(' ');
                InputAxis axis = ScriptableObject.CreateInstance<InputAxis>();
                axis.name = k[0];
                axis.ID = Enum.Parse<RedefinableID>(k[0]);
                // The regex puts an underscore before a capital that follows a lower-case letter
                // or digit: "ThrowDisc" gives INPUT/L_INPUT_KEY_THROW_DISC, "LeftCtrl" gives
                // ..._LEFT_CTRL, and "Gun1" stays ..._GUN1.
                string term = "INPUT/L_INPUT_KEY_" + Regex.Replace(k[0], "(?<=[a-z0-9])(?=[A-Z])", "_").ToUpperInvariant();
                InputAxis.InputMethod Method(int i, bool positive)
                {
                    // The word "Wheel" turns a method into the mouse-wheel axis instead of a key,
                    // and "None" parses to KeyCode.None. For "Range Wheel None Wheel": Positive1
                    // and Negative1 use the wheel, Positive2 is unbound, and Negative2 (past the
                    // end) is unbound.
                    bool wheel = i < k.Length && k[i] == "Wheel";
                    KeyCode key = i < k.Length && !wheel ? Enum.Parse<KeyCode>(k[i]) : KeyCode.None;
                    string axisName = wheel ? InputAxis.mouseScrollWheel : "";
                    // The default and the current binding start equal, and IsAxisPositive tells
                    // apart the wheel's two directions on the same axis.
                    return new InputAxis.InputMethod { IsKey = !wheel, defaultKey = key, Key = key, IsAxis = wheel, defaultAxis = axisName, Axis = axisName,
                        IsAxisPositive = positive, LocKeyUIName = term + (positive ? "_POSITIVE_NAME" : "_NEGATIVE_NAME"), LocKeyUIDesc = "" };
                }
                axis.Positive1 = Method(1, true);
                axis.Positive2 = Method(2, true);
                axis.Negative1 = Method(3, false);
                axis.Negative2 = Method(4, false);
                // The axis shows under its positive binding's term.
                axis.LocKeyUIName = axis.Positive1.LocKeyUIName;
                keys.KeyboardAxes.Add(axis);
            }
        }

        /// <summary>The settings window: the main page (Graphics, Game, Controls, Audio, RestoreDefault, Back) and the pages,
        /// each with its rows, the hovered row's description, and Default (its own defaults) and Back.</summary>
        static partial void BuildMainMenuSettings(GameObject window)
        {
            // One row prefab and one label prefab are built once and handed to every page.
            SettingsWindow settings = window.AddComponent<SettingsWindow>();
            GameObject row = SettingsRow(), label = Make.Prefab("SettingsLabel", typeof(SettingsSelectionLabel));
            label.GetComponent<SettingsSelectionLabel>().label = Make.Text("Label", label.transform);
            // Each page is created hidden and also carries SettingsRowNames. The list's single
            // RectTransform serves as the ScrollRect's content and viewport and as the page's
            // settingsContent.
            T Page<T>(string name, params SettingData[] data) where T : SettingsSection
            {
                T page = Make.Hidden(name, window.transform, typeof(T), typeof(SettingsRowNames)).GetComponent<T>();
                Make.Text("Title", page.transform, "MAIN_MENU_UI/L_SETTINGS_" + name.ToUpperInvariant());
                GameObject list = Make.UI("List", page.transform, typeof(ScrollRect), typeof(VerticalLayoutGroup), typeof(MoveScroll));
                page.scroll = list.GetComponent<MoveScroll>();
                page.scroll.scroll = list.GetComponent<ScrollRect>();
                page.scroll.scroll.content = page.scroll.scroll.viewport = page.settingsContent = (RectTransform)list.transform;
                page.scroll.layoutGroup = list.GetComponent<VerticalLayoutGroup>();
                page.selectionInfo = Make.Text("Info", page.transform, "").GetComponent<Localize>();
                Transform bar = Make.UI("BottomBar", page.transform).transform;
                // Default and Back both go into selectables. Back is also the first selected
                // button and the buttonAfterOptions.
                page.selectables.Add(Make.Button<ButtonNavigation>("Default", bar, "MAIN_MENU_UI/B_RESTORE_DEFAULT", page.ResetSettings));
                page.selectables.Add(page.firstSelected = page.buttonAfterOptions = Make.Button<ButtonNavigation>("Back", bar, "MAIN_MENU_UI/B_BACK", page.BackToSettings));
                page.selectionPrefab = row;
                page.labelPrefab = label;
                // Only the data is stored on the page; no rows are created here.
                page.settingsToGenerate = data.ToList();
                return page;
            }
            // The dropdown rows and SCREEN get no option terms here. QUALITY takes Unity's own
            // quality level names, and LOD_BIAS formats each bias value with one decimal in the
            // invariant culture, so 1 appears as "1.0" in every locale.
            settings.graphicSettingsWindow = Page<GraphicSettingsWindow>("Graphics",
                Setting(SettingType.resolution, Kind.dropdown, "RESOLUTION"),
                Setting(SettingType.fullscreen, Kind.horizontal, "DISPLAY_MODE", "Exclusive fullscreen", "Fullscreen window", "Windowed"),
                Setting(SettingType.screenSelection, Kind.horizontal, "SCREEN"),
                Setting(SettingType.vSync, Kind.horizontal, "V_SYNC", OffOn),
                Setting(SettingType.maxFPS, Kind.horizontal, "MAX_FPS", "Unlimited", "30", "60", "90", "120"),
                Setting(SettingType.quality, Kind.horizontal, "QUALITY", QualitySettings.names),
                Setting(SettingType.textureQuality, Kind.horizontal, "TEXTURE_QUALITY", "Low", "Medium", "High", "Full"),
                Setting(SettingType.shadows, Kind.horizontal, "SHADOWS", "Off", "Low", "Medium", "High", "Very high"),
                Setting(SettingType.lodBias, Kind.horizontal, "LOD_BIAS", Settings.biasValues.Select(v => v.ToString("0.0", CultureInfo.InvariantCulture)).ToArray()),
                Setting(SettingType.antiAliasing, Kind.horizontal, "ANTI_ALIASING", "Off", "FXAA", "SMAA", "TAA"),
                Setting(SettingType.antiAliasingSampling, Kind.horizontal, "ANTI_ALIASING_SAMPLING", "Off", "2x", "4x", "8x"),
                Setting(SettingType.paintingQuality, Kind.horizontal, "PAINTING_QUALITY", "Low", "Medium", "High"),
                Slider(SettingType.fieldOfView, "FIELD_OF_VIEW", 50f, 90f, 1f),
                Setting(SettingType.forceAR, Kind.horizontal, "FORCE_UI_AR", OffOn),
                Setting(SettingType.none, Kind.none, "EFFECTS"),
                Setting(SettingType.bloom, Kind.horizontal, "BLOOM", OffOn),
                Setting(SettingType.motionBlur, Kind.horizontal, "MOTION_BLUR", OffOn),
                Setting(SettingType.chromaticAberration, Kind.horizontal, "CHROMATIC_ABERRATION", OffOn),
                Setting(SettingType.filmGrain, Kind.horizontal, "FILM_GRAIN", OffOn),
                Setting(SettingType.vignette, Kind.horizontal, "VIGNETTE", OffOn),
                Setting(SettingType.depthOfField, Kind.horizontal, "DEPTH_OF_FIELD", OffOn)).gameObject;
            // The sensitivity and zoom sliders run from 0.1 to 1 with a display multiplier of 100;
            // cursor size runs from 0.5 to 2 with a multiplier of 1.
            settings.gameSettingsWindow = Page<GameSettingsWindow>("Game",
                Setting(SettingType.languages, Kind.dropdown, "LANGUAGE"),
                Slider(SettingType.mouseSensitivity, "MOUSE_SENSITIVITY", 0.1f, 1f, 100f),
                Setting(SettingType.invertMouseX, Kind.horizontal, "INVERT_MOUSE_X", OffOn),
                Setting(SettingType.invertMouseY, Kind.horizontal, "INVERT_MOUSE_Y", OffOn),
                Slider(SettingType.zoomSpeed, "ZOOM_SPEED", 0.1f, 1f, 100f),
                Setting(SettingType.cameraEasing, Kind.horizontal, "CAMERA_EASING", OffOn),
                Slider(SettingType.cursorSize, "CURSOR_SIZE", 0.5f, 2f, 1f),
                Setting(SettingType.headBob, Kind.horizontal, "HEAD_BOB", OffOn),
                Setting(SettingType.removeSafety, Kind.horizontal, "REMOVE_SAFETY", OffOn),
                Setting(SettingType.usageData, Kind.horizontal, "USAGE_DATA", OffOn)).gameObject;
            // The Controls page gets no setting data, and ignoreAutomaticSettingsCreation is set
            // on it.
            ControlSettingsWindow controls = Page<ControlSettingsWindow>("Controls");
            controls.ignoreAutomaticSettingsCreation = true;
            // The key-change window is a hidden child of the Controls page. Its info text gets a
            // LocalizationParamsManager next to its Localize component.
            InputKeyChangeWindow change = controls.changeWindow = Make.Hidden("KeyChangeWindow", controls.transform, typeof(InputKeyChangeWindow)).GetComponent<InputKeyChangeWindow>();
            change.changeInfo = Make.Text("Info", change.transform, "MAIN_MENU_UI/L_CONTROLS_CHANGE_KEY");
            Make.Set(change, "infoLocalize", change.changeInfo.GetComponent<Localize>(), "infoLocalizeParams", change.changeInfo.gameObject.AddComponent<LocalizationParamsManager>());
            // This Find depends on Page naming its bar "BottomBar"; renaming it there makes Find
            // return null.
            controls.bottomBar = controls.transform.Find("BottomBar").gameObject;
            settings.controlSettingsWindow = controls.gameObject;
            // Every volume runs from 0 to 1 with a display multiplier of 100.
            settings.audioSettingsWindow = Page<SettingsSection>("Audio",
                Slider(SettingType.masterVolume, "MASTER_VOLUME", 0f, 1f, 100f),
                Slider(SettingType.soundsVolume, "SOUNDS_VOLUME", 0f, 1f, 100f),
                Slider(SettingType.musicVolume, "MUSIC_VOLUME", 0f, 1f, 100f),
                Slider(SettingType.footstepsVolume, "FOOTSTEPS_VOLUME", 0f, 1f, 100f),
                Slider(SettingType.environmentVolume, "ENVIRONMENT_VOLUME", 0f, 1f, 100f),
                Setting(SettingType.speakerSetup, Kind.horizontal, "SPEAKER_SETUP", "Stereo", "Surround 5.1", "Surround 7.1")).gameObject;

            // The main page is assigned to mainWindow, and its transform parents the buttons
            // below.
            Transform main = (settings.mainWindow = Make.UI("MainSettings", window.transform)).transform;
            Make.Text("Title", main, "MAIN_MENU_UI/B_SETTINGS");
            Make.Button<ButtonNavigation>("Graphics", main, "MAIN_MENU_UI/L_SETTINGS_GRAPHICS", settings.OpenGraphicSettingsWindow);
            Make.Button<ButtonNavigation>("Game", main, "MAIN_MENU_UI/L_SETTINGS_GAME", settings.OpenGameSettingsWindow);
            Make.Button<ButtonNavigation>("Controls", main, "MAIN_MENU_UI/L_SETTINGS_CONTROLS", settings.OpenControlSettingsWindow);
            Make.Button<ButtonNavigation>("Audio", main, "MAIN_MENU_UI/L_SETTINGS_AUDIO", settings.OpenAudioSettingsWindow);
            Make.Button<ButtonNavigation>("RestoreDefault", main, "MAIN_MENU_UI/B_RESTORE_DEFAULT", settings.RestoreDefault);
            Make.Button<ButtonNavigation>("Back", main, "MAIN_MENU_UI/B_BACK", settings.Back);
        }

        /// <summary>A row's data: the setting, the kind of control, the name's term MAIN_MENU_UI/L_SETTINGS_&lt;name&gt; and
        /// the options (none for a heading).</summary>
        private static SettingData Setting(SettingType type, Kind kind, string name, params string[] options)
        {
            // Every row gets an empty description term. With no options given, params yields an
            // empty array, so the options list is empty.
            return new SettingData { settingType = type, selectionType = kind, nameLocKey = "MAIN_MENU_UI/L_SETTINGS_" + name, descriptionLocKey = "", dropdownOptionsLocKeys = options.ToList() };
        }

        private static SettingData Slider(SettingType type, string name, float min, float max, float shownMultiplier)
        {
            // A slider is a plain setting of kind slider, with no options, plus its range and
            // multiplier.
            SettingData data = Setting(type, Kind.slider, name);
            data.sliderMinValue = min;
            data.sliderMaxValue = max;
            data.valueDisplayMultiplier = shownMultiplier;
            return data;
        }

        /// <summary>The row that every page copies: the name, then one of a dropdown, a slider, a pair of key slots, or a
        /// left/right choice with a bar per option and the Previous and Next arrows (each calls its own copy).</summary>
        private static GameObject SettingsRow()
        {
            // Every copy of this prefab holds all four control groups, and the SettingsSelection
            // fields point at each of them.
            GameObject go = Make.Prefab("SettingsSelection", typeof(RectTransform), typeof(SettingsSelection));
            SettingsSelection row = go.GetComponent<SettingsSelection>();
            // The same background Image is both the row's targetGraphic and its
            // selectionBackground.
            row.targetGraphic = row.selectionBackground = Make.UI<Image>("Background", go.transform);
            row.selectionName = Make.Text("Name", go.transform, "");
            row.selectionNameLocalize = row.selectionName.GetComponent<Localize>();

            row.selectionDropdown = Make.UI("Dropdown", go.transform);
            TMPDropdownNavigation dropdown = row.dropdownNavigation = Make.UI<TMPDropdownNavigation>("Options", row.selectionDropdown.transform);
            dropdown.captionText = row.dropdownValue = Make.Text("Value", dropdown.transform);
            dropdown.template = (RectTransform)Make.UI("Template", dropdown.transform).transform;
            dropdown.dropdownArrow = (RectTransform)Make.UI("Arrow", dropdown.transform).transform;
            // The dropdown gets empty events of its own for selecting and deselecting.
            dropdown.onSelect = new UnityEvent();
            dropdown.onDeselect = new UnityEvent();

            row.selectionsSlider = Make.UI("Slider", go.transform);
            SliderNavigation slider = row.sliderNavigation = Make.UI<SliderNavigation>("Value", row.selectionsSlider.transform);
            slider.valueDisplay = row.sliderValue = Make.Text("Amount", slider.transform);
            slider.background = Make.UI<Image>("Background", slider.transform);
            slider.fill = Make.UI<Image>("Fill", slider.transform);

            row.selectionInput = Make.UI("Keys", go.transform);
            InputsGroup keys = row.inputsGroup = Make.UI<InputsGroup>("Inputs", row.selectionInput.transform);
            // Each key slot is referenced twice: by the InputsGroup and by the row.
            keys.defaultKeyInput = row.defaultInput = KeySlot("Key1", keys.transform);
            keys.alternativeKeyInput = row.alternativeInput = KeySlot("Key2", keys.transform);

            row.selectionHorizontal = Make.UI("Choice", go.transform);
            HorizontalSelection choice = row.horizontalSelection = Make.UI<HorizontalSelection>("Selection", row.selectionHorizontal.transform);
            TextMeshProUGUI value = row.horizontalSelectionLabel = Make.Text("Value", choice.transform, "");
            // The option bar is a prefab of its own, and its button is wired to
            // HorizontalSelectionBar.Select on the same object.
            GameObject bar = Make.Prefab("Option", typeof(RectTransform), typeof(Image), typeof(Button), typeof(HorizontalSelectionBar));
            Make.Set(bar.GetComponent<HorizontalSelectionBar>(), "barImage", bar.GetComponent<Image>());
            Call(bar.GetComponent<Button>(), bar.GetComponent<HorizontalSelectionBar>(), nameof(HorizontalSelectionBar.Select));
            // Each arrow's button is wired to a HorizontalSelection method whose name comes from
            // nameof, so renaming that method breaks the build instead of the call.
            HorizontalButtonArea Arrow(string name, string method)
            {
                HorizontalButtonArea area = Make.UI<HorizontalButtonArea>(name + "Area", choice.transform);
                Button button = Make.Button(name, area.transform, null);
                area.button = button.gameObject;
                Call(button, choice, method);
                return area;
            }
            // Make.Set takes alternating field names and values; here it gives the choice its
            // label, the bar prefab, the bars' parent and both arrow areas.
            Make.Set(choice, "selectionNameLocalize", value.GetComponent<Localize>(), "selectionName", value, "colorBarPrefab", bar,
                "colorBarsParent", (RectTransform)Make.UI("Bars", choice.transform).transform,
                "btnPrev", Arrow("Previous", nameof(HorizontalSelection.GetPreviousSettingValue)), "btnNext", Arrow("Next", nameof(HorizontalSelection.GetNextSettingValue)));
            return go;
        }

        private static InputKeySelector KeySlot(string name, Transform parent)
        {
            // The slot's Image is both its targetGraphic and its keySelectorMark.
            InputKeySelector key = Make.UI(name, parent, typeof(Image), typeof(InputKeySelector)).GetComponent<InputKeySelector>();
            key.targetGraphic = key.GetComponent<Image>();
            Make.Set(key, "inputKey", Make.Text("Key", key.transform), "keySelectorMark", key.GetComponent<Image>());
            return key;
        }

        /// <summary>A prefab's button calling a method of a component in the same prefab.</summary>
        private static void Call(Button button, MonoBehaviour target, string method)
        {
            // The call is stored as data on a PersistentCall component next to the button: the
            // button, the target component and the method name.
            PersistentCall call = button.gameObject.AddComponent<PersistentCall>();
            call.button = button;
            call.target = target;
            call.method = method;
        }
    }

    /// <summary>Names each row of a settings page after the setting that it shows, and its option bars and key slots
    /// after the row with their number ("Bloom 1", "Jump 2"): the rows are copies of one prefab, and the start's click
    /// reaches an element by its name (the host's part; nothing in the game reads these names).</summary>
    public class SettingsRowNames : MonoBehaviour
    {
        /// <summary>
        /// Runs every frame, so the names follow the rows' current text, including after the text
        /// changes or the rows are rebuilt.
        /// </summary>
        private void LateUpdate()
        {
            foreach (SettingsSelection row in GetComponent<SettingsSection>().settingsSelections)
            {
                // Bars are numbered from 1 in child order, and every row gets " 1" and " 2"
                // key-slot names because every row holds both slots. A row showing "Jump" gives
                // "Jump 1" and "Jump 2".
                row.name = row.selectionName.text;
                HorizontalSelectionBar[] bars = row.GetComponentsInChildren<HorizontalSelectionBar>();
                for (int i = 0; i < bars.Length; i++)
                    bars[i].name = row.name + " " + (i + 1);
                row.defaultInput.name = row.name + " 1";
                row.alternativeInput.name = row.name + " 2";
            }
        }
    }
}
