/*
 * A settings panel that rebuilds its rows from settingsToGenerate on every enable unless
 * ignoreAutomaticSettingsCreation is set. Rows come from pools and are placed under
 * settingsContent. Entries with no selection type and no setting type become labels. The others
 * become SettingsSelection rows, are bound to a Settings key by SetOnValueChange, and are chained
 * to their neighbours for up and down navigation. The first row then becomes firstSelected, the
 * last row is linked to buttonAfterOptions, and the scroll returns to the top. MoveScroll scrolls
 * using the row the cursor is moving to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using I2.Loc;
using Controllers;
using FMODUnity;

namespace UserInterface
{
    /// <summary>
    /// Black magic to fix problems with standard cursor navigation using keyboard and mouse in UI. 
    /// The buttons and UI elements would not highlight and select correctly
    /// </summary>
    public class SettingsSection : UIInteractiveEmentsNavigationPanel
    {
        /// <summary>
        /// Rows in navigation order; labels are never added. With automatic creation off, this
        /// holds the rows assigned in the inspector.
        /// </summary>
        public List<SettingsSelection> settingsSelections = new List<SettingsSelection>();

        public List<SettingData> settingsToGenerate;

        public Localize selectionInfo;

        public MoveScroll scroll;

        public RectTransform settingsContent;

        public GameObject selectionPrefab;
        public GameObject labelPrefab;

        /// <summary>
        /// Both pools are built in Awake, so GenerateSettings and ClearSettingsPool depend on Awake
        /// having run first.
        /// </summary>
        private ComponentPool<SettingsSelection> selectionsPool;
        private ComponentPool<SettingsSelectionLabel> labelsPool;

        public Selectable buttonAfterOptions;

        public bool ignoreAutomaticSettingsCreation;

        /// <summary>
        /// Found among the parent objects in Awake. BackToSettings uses it.
        /// </summary>
        protected SettingsWindow settingsWindow;

        public override void Awake()
        {
            selectionsPool = new ComponentPool<SettingsSelection>(selectionPrefab);
            labelsPool = new ComponentPool<SettingsSelectionLabel>(labelPrefab);

            settingsWindow = GetComponentInParent<SettingsWindow>();

            for (int i = 0; i < settingsSelections.Count; i++)
            {
                // Binds the rows assigned in the inspector to this section. Generated rows are
                // bound in GenerateSettings instead.
                settingsSelections[i].SetSelection(this);
            }

            base.Awake();
        }

        protected override void OnEnable()
        {
            // Generation happens before base.OnEnable, so firstSelected is already taken from the
            // fresh list when the base runs.
            if (!ignoreAutomaticSettingsCreation)
            {
                GenerateSettings();
            }

            if (settingsSelections.Count > 0)
            {
                firstSelected = settingsSelections[0];
                // Links the last row and buttonAfterOptions both ways: down from the row reaches
                // the button, and up from the button returns to the row.
                settingsSelections[settingsSelections.Count - 1].SetNavigation(settingsSelections[settingsSelections.Count - 1], buttonAfterOptions, MoveDirection.Down);
                settingsSelections[settingsSelections.Count - 1].SetNavigation(buttonAfterOptions, settingsSelections[settingsSelections.Count - 1], MoveDirection.Up);
            }

            base.OnEnable();
        }

        private void GenerateSettings()
        {
            // Deactivates every pooled row and label and then empties the list, so each enable
            // rebuilds from scratch instead of appending.
            ClearSettingsPool();
            settingsSelections.Clear();

            for (int i = 0; i < settingsToGenerate.Count; i++)
            {
                // An entry with both types set to none becomes a translated heading label. It
                // never enters settingsSelections, so navigation skips it.
                if (settingsToGenerate[i].selectionType == SettingsSelection.SelectionType.none && settingsToGenerate[i].settingType == SettingType.none)
                {
                    labelsPool.GetObj(settingsContent).SetLabel(LocalizationManager.GetTranslation(settingsToGenerate[i].nameLocKey));
                    continue;
                }

                SettingsSelection setting = GenerateSettingSelection();

                // The row first gets the callback for showing the info text and then its data.
                setting.SetSelection(this, ShowSelectionInfo);
                setting.SetSelection(this, settingsToGenerate[i]);

                SetOnValueChange(setting, settingsToGenerate[i]);

                // Each new row is chained below the previous row. The first row gets no up link
                // here.
                if (settingsSelections.Count > 0)
                {
                    settingsSelections[settingsSelections.Count - 1].SetNavigation(settingsSelections[settingsSelections.Count - 1], setting, MoveDirection.Down);
                    setting.SetNavigation(setting, settingsSelections[settingsSelections.Count - 1], MoveDirection.Up);
                }

                settingsSelections.Add(setting);
            }

            // The default argument of 0 puts the content back at the top.
            scroll.SetScrollPosition();
        }

        private void SetOnValueChange(SettingsSelection setting, SettingData data)
        {
            // Maps each setting type to its Settings key and control kind: slider, horizontal
            // selection or dropdown. languages and any unlisted type get no binding here.
            switch (data.settingType)
            {
                case SettingType.mouseSensitivity:
                    setting.SetSlider(Settings.MOUSE_SENSITIVITY_);
                    break;
                case SettingType.zoomSpeed:
                    setting.SetSlider(Settings.ZOOM_SPEED_);
                    break;
                case SettingType.cameraEasing:
                    setting.SetHorizontalSelection(Settings.CAMERA_EASING_);
                    break;
                case SettingType.usageData:
                    setting.SetHorizontalSelection(Settings.SEND_DATA_);
                    break;
                case SettingType.invertMouseX:
                    setting.SetHorizontalSelection(Settings.INVERT_MOUSE_X_);
                    break;
                case SettingType.invertMouseY:
                    setting.SetHorizontalSelection(Settings.INVERT_MOUSE_Y_);
                    break;
                case SettingType.cursorSize:
                    setting.SetSlider(Settings.CURSOR_SIZE_);
                    break;
                case SettingType.headBob:
                    setting.SetHorizontalSelection(Settings.HEAD_BOB_);
                    break;
                case SettingType.removeSafety:
                    setting.SetHorizontalSelection(Settings.REMOVE_SAFETY_);
                    break;
                case SettingType.resolution:
                    setting.SetDropdown(Settings.RESOLUTION_);
                    break;
                case SettingType.forceAR:
                    setting.SetHorizontalSelection(Settings.FORCE_UI_AR_);
                    break;
                case SettingType.screenSelection:
                    setting.SetHorizontalSelection(Settings.SCREEN_);
                    break;
                case SettingType.fullscreen:
                    setting.SetHorizontalSelection(Settings.DISPLAY_MODE_);
                    break;
                case SettingType.vSync:
                    setting.SetHorizontalSelection(Settings.V_SYNC_);
                    break;
                case SettingType.maxFPS:
                    setting.SetHorizontalSelection(Settings.MAX_FPS_);
                    break;
                case SettingType.bloom:
                    setting.SetHorizontalSelection(Settings.BLOOM_);
                    break;
                case SettingType.motionBlur:
                    setting.SetHorizontalSelection(Settings.MOTION_BLUR_);
                    break;
                case SettingType.chromaticAberration:
                    setting.SetHorizontalSelection(Settings.CHROMATIC_ABERRATION_);
                    break;
                case SettingType.filmGrain:
                    setting.SetHorizontalSelection(Settings.FILM_GRAIN_);
                    break;
                case SettingType.vignette:
                    setting.SetHorizontalSelection(Settings.VIGNETTE_);
                    break;
                case SettingType.depthOfField:
                    setting.SetHorizontalSelection(Settings.DEPTH_OF_FIELD_);
                    break;
                case SettingType.fieldOfView:
                    setting.SetSlider(Settings.FIELD_OF_VIEW_);
                    break;
                case SettingType.paintingQuality:
                    setting.SetHorizontalSelection(Settings.PAINTING_QUALITY_);
                    break;
                case SettingType.quality:
                    setting.SetHorizontalSelection(Settings.QUALITY_);
                    break;
                case SettingType.textureQuality:
                    setting.SetHorizontalSelection(Settings.TEXTURE_QUALITY_);
                    break;
                case SettingType.antiAliasingSampling:
                    setting.SetHorizontalSelection(Settings.ANTI_ALIASING_SAMPLING_);
                    break;
                case SettingType.antiAliasing:
                    setting.SetHorizontalSelection(Settings.ANTI_ALIASING_);
                    break;
                case SettingType.shadows:
                    setting.SetHorizontalSelection(Settings.SHADOWS_);
                    break;
                case SettingType.lodBias:
                    setting.SetHorizontalSelection(Settings.LOD_BIAS_);
                    break;
                case SettingType.masterVolume:
                    setting.SetSlider(Settings.MASTER_VOLUME_);
                    break;
                case SettingType.soundsVolume:
                    setting.SetSlider(Settings.SOUNDS_VOLUME_);
                    break;
                case SettingType.musicVolume:
                    setting.SetSlider(Settings.MUSIC_VOLUME_);
                    break;
                case SettingType.footstepsVolume:
                    setting.SetSlider(Settings.FOOTSTEPS_VOLUME_);
                    break;
                case SettingType.environmentVolume:
                    setting.SetSlider(Settings.ENVIRONMENT_VOLUME_);
                    break;
                case SettingType.speakerSetup:
                    setting.SetHorizontalSelection(Settings.SPEAKER_SETUP_);
                    break;
                case SettingType.languages:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the first row that matches, or null when no row does.
        /// </summary>
        public SettingsSelection GetSelectionOfType(SettingType type)
        {
            for (int i = 0; i < settingsSelections.Count; i++)
            {
                if (settingsSelections[i].IsSettingType(type))
                {
                    return settingsSelections[i];
                }
            }

            return null;
        }

        public virtual void ResetSettings()
        {
            for (int i = 0; i < settingsSelections.Count; i++)
            {
                settingsSelections[i].ResetSetting();
            }
        }

        public void ClearSettingsPool()
        {
            selectionsPool.SetPooledActive(false);
            labelsPool.SetPooledActive(false);
        }

        public SettingsSelection GenerateSettingSelection()
        {
            return selectionsPool.GetObj(settingsContent);
        }

        /// <summary>
        /// The empty default hides the info label. Any other term is set on the label and shown.
        /// </summary>
        public void ShowSelectionInfo(string info = "")
        {
            if (selectionInfo != null)
            {
                selectionInfo.SetTerm(info);
                selectionInfo.gameObject.SetActive(info != "");
            }
        }

        /// <summary>
        /// True as soon as any row reports that its entry is selected.
        /// </summary>
        public bool IsSettingSelected
        {
            get
            {
                for (int i = 0; i < settingsSelections.Count; i++)
                {
                    if (settingsSelections[i].IsEntrySelected)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void MoveScroll(SettingsSelection selection, bool moveDown)
        {
            // If the row is not in the list, IndexOf gives -1. Moving down then targets the first
            // row, and moving up does nothing.
            int selectionIndex = settingsSelections.IndexOf(selection);
            SettingsSelection selectonToScroll = null;

            // Example: moving down from index 2 of 5 scrolls against row 3. Moving down from the
            // last row, or up from the first, leaves the scroll alone.
            if (moveDown && selectionIndex < settingsSelections.Count - 1)
            {
                selectonToScroll = settingsSelections[selectionIndex + 1];
            }
            else if (!moveDown && selectionIndex > 0) 
            {
                selectonToScroll = settingsSelections[selectionIndex - 1];
            }

            if (selectonToScroll != null)
            {
                // The scroll is computed against the row that is about to be highlighted, not the
                // one being left.
                scroll.MoveScrollVerically(selectonToScroll.SelectionRect, moveDown);
            }
        }

        public void BackToSettings()
        {
            settingsWindow.OpenMainSettingsWindow();
        }
    }

    /// <summary>
    /// A serializable description of one settings entry, edited in the inspector and read by
    /// SettingsSection when it builds rows.
    /// </summary>
    [Serializable]
    public class SettingData
    {
        public string nameLocKey;
        public string descriptionLocKey;

        public SettingsSelection.SelectionType selectionType;
        public SettingType settingType;

        public float sliderMinValue;
        public float sliderMaxValue;
        public float offset;
        public float valueDisplayMultiplier = 1;

        public List<string> dropdownOptionsLocKeys;

        /// <summary>
        /// Replaces the contents in place rather than swapping in a new list, so any holder of this
        /// same list sees the new options.
        /// </summary>
        public void UpdateDropdownOptions(List<string> newOptions)
        {
            dropdownOptionsLocKeys.Clear();
            dropdownOptionsLocKeys.AddRange(newOptions);
        }
    }
}
