/*
 * Builds the graphics settings page. Resolution and display dropdown options come from the current
 * screen and displays, and each other setting type gets a callback that writes directly into
 * Unity's Screen, QualitySettings or Application. A quality preset sets texture, shadow and LOD
 * values and records them as a baseline. Changing any of those individually away from the baseline
 * marks the quality selection as custom, and opening the page runs the same check against the
 * saved values. VSync and a frame-rate cap are kept mutually exclusive through subscriptions to
 * their saved settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace UserInterface
{
    /// <summary>Graphic settings menu window.</summary>
    public class GraphicSettingsWindow : SettingsSection
    {
        /// <summary>
        /// Baseline from the last applied quality preset; the individual change handlers compare
        /// against it to decide whether to mark quality as custom.
        /// </summary>
        private int currentLevelTextureQuality;
        private int currentLevelShadowsType;
        private int currentLevelShadowsLevel;
        private float currentLevelLodBias;

        private List<Display> currentDisplays = new List<Display>();
        /// <summary>
        /// Kept in the same order as the resolution dropdown options, so a dropdown index or
        /// Settings.RESOLUTION indexes this list.
        /// </summary>
        private List<Resolution> resolutions = new List<Resolution>();

        /// <summary>
        /// Assigned on enable; until then the cross-disabling handlers have nothing to change.
        /// </summary>
        private SettingsSelection vsyncSetting = null;
        private SettingsSelection maxFpsSetting = null;

        /// <summary>Set settings section data </summary>
        public override void Awake()
        {
            base.Awake();
            UpdateSettingsData();

            // Turning either setting on switches the other off. These subscriptions last from
            // Awake until OnDestroy.
            Settings.MAX_FPS_.Subscribe(DisableVsyncIfFPSLimit, false);
            Settings.V_SYNC_.Subscribe(DisableFPSLimitIfVsync, false);
        }
        private void OnDestroy()
        {
            Settings.MAX_FPS_.Unsubscribe(DisableVsyncIfFPSLimit);
            Settings.V_SYNC_.Unsubscribe(DisableFPSLimitIfVsync);
        }
        /// <summary>Reset all settings functionality.</summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // Selections are rebound every time the page opens, before any callbacks are attached.
            for (int i = 0; i < settingsSelections.Count; ++i)
                settingsSelections[i].SetSelection(this, ShowSelectionInfo);
            SetSettingsFunctionality();
            CheckIfQualityIsCustom();
        }
        /// <summary>Set resolution and display arrays</summary>
        private void UpdateSettingsData()
        {
            for (int i = 0; i < settingsToGenerate.Count; ++i)
            {
                List<string> options = new List<string>();
                switch (settingsToGenerate[i].settingType)
                {
                    case SettingType.resolution:
                        resolutions = new List<Resolution>(Screen.resolutions);
                        for (int j = 0; j < resolutions.Count; ++j)
                            options.Add(resolutions[j].width + "x" + resolutions[j].height + " " + resolutions[j].refreshRate + " Hz");
                        settingsToGenerate[i].UpdateDropdownOptions(options);

                        // The default becomes the last listed mode. A saved index past the end of
                        // the list, for example 12 when only 8 modes exist, is pulled back to the
                        // last one, 7.
                        Settings.RESOLUTION_.OverrideDefaultValue(resolutions.Count - 1);
                        if (Settings.RESOLUTION > resolutions.Count - 1)
                            Settings.RESOLUTION = resolutions.Count - 1;
                        break;

                    case SettingType.screenSelection:
                        currentDisplays = new List<Display>(Display.displays);
                        for (int j = 0; j < currentDisplays.Count; j++)
                            options.Add("Display " + (j + 1));
                        settingsToGenerate[i].UpdateDropdownOptions(options);
                        break;
                }
            }
        }
        /// <summary>Check if quality is custom</summary>
        private void CheckIfQualityIsCustom()
        {
            // Compares the saved per-item values with what is actually active, and any difference
            // marks quality as custom. The LOD bias is saved as an index into biasValues and is
            // turned back into a value here.
            currentLevelTextureQuality = Settings.LEVEL_TEXTURE_QUALITY;
            currentLevelShadowsType = Settings.LEVEL_SHADOWS_QUALITY;
            currentLevelShadowsLevel = Settings.LEVEL_SHADOWS_RESOLUTION;
            currentLevelLodBias = Settings.biasValues[Settings.LEVEL_LOD_BIAS];

            if (currentLevelTextureQuality != QualitySettings.masterTextureLimit
                || currentLevelShadowsType != (int)QualitySettings.shadows
                || currentLevelShadowsLevel != (int)QualitySettings.shadowResolution
                || currentLevelLodBias != QualitySettings.lodBias)
                GetSelectionOfType(SettingType.quality).SetHorizontalSelectionAsCustom();
        }
        /// <summary>Set value change callbacks for settings selections.</summary>
        private void SetSettingsFunctionality()
        {
            for (int i = 0; i < settingsToGenerate.Count; ++i)
            {
                switch (settingsToGenerate[i].settingType)
                {
                    // These post-processing types get no callback here.
                    case SettingType.bloom:
                    case SettingType.chromaticAberration:
                    case SettingType.filmGrain:
                    case SettingType.vignette:
                    case SettingType.depthOfField:
                        break;
                    case SettingType.resolution:
                        GetSelectionOfType(SettingType.resolution).SetDropdownValueChange(ChangeResolution, CurrentResolutionIndex());
                        break;
                    case SettingType.fullscreen:
                        GetSelectionOfType(SettingType.fullscreen).SetHorizontalSelectionValueChange(ChangeFullscreenMode);
                        break;
                    case SettingType.screenSelection:
                        GetSelectionOfType(SettingType.screenSelection).SetHorizontalSelectionValueChange(ChangeDisplay);
                        break;
                    case SettingType.vSync:
                        // Cached for the VSync and FPS cross-disabling handlers.
                        vsyncSetting = null;
                        vsyncSetting = GetSelectionOfType(SettingType.vSync);
                        vsyncSetting.SetHorizontalSelectionValueChange(ChangeVSync);
                        break;
                    case SettingType.maxFPS:
                        maxFpsSetting = null;
                        maxFpsSetting = GetSelectionOfType(SettingType.maxFPS);
                        maxFpsSetting.SetHorizontalSelectionValueChange(SetMaxFPS);
                        break;
                    case SettingType.quality:
                        GetSelectionOfType(SettingType.quality).SetHorizontalSelectionValueChange(ChangeQuality);
                        break;
                    case SettingType.textureQuality:
                        GetSelectionOfType(SettingType.textureQuality).SetHorizontalSelectionValueChange(ChangeTextureQuality);
                        break;
                    case SettingType.antiAliasing:
                        GetSelectionOfType(SettingType.antiAliasing).SetHorizontalSelectionValueChange(ChangeAntiAliasing);
                        break;
                    case SettingType.antiAliasingSampling:
                        GetSelectionOfType(SettingType.antiAliasingSampling).SetHorizontalSelectionValueChange(ChangeAntiAliasingSampling);
                        break;
                    case SettingType.shadows:
                        GetSelectionOfType(SettingType.shadows).SetHorizontalSelectionValueChange(ChangeShadows);
                        break;
                    case SettingType.lodBias:
                        GetSelectionOfType(SettingType.lodBias).SetHorizontalSelectionValueChange(ChangeLodBias);
                        break;
                }
            }
        }

        private void DisableFPSLimitIfVsync(int vsync)
        {
            // Unity's bool check skips the change while the cached selection is unset or
            // destroyed. In both handlers, option 0 serves as the off state.
            if (maxFpsSetting && vsync == 1)
                maxFpsSetting.SetToHorizontalSel(0);
        }
        private void DisableVsyncIfFPSLimit(int fps)
        {
            // A positive value of the saved FPS setting counts as a cap and switches VSync to
            // option 0.
            if (vsyncSetting && fps > 0)
                vsyncSetting.SetToHorizontalSel(0);
        }
        /// <summary>Get the current resolution option index</summary>
        /// <returns>Index of current resolution or of the same size option with the closest refresh rate.</returns>
        private int CurrentResolutionIndex()
        {
            // First looks for an exact match on width, height and refresh rate.
            Resolution currentResolution = Screen.currentResolution;
            int index = resolutions.IndexOf(currentResolution);
            if (index < 0)
            {
                // Otherwise picks the listed mode with the same width and height whose refresh
                // rate is nearest, with the later mode winning a tie. Aggregate needs at least one
                // listed mode of that size. Example: current 1920x1080 at 59 Hz, with 60 and 144
                // Hz listed, picks 60 Hz.
                List<Resolution> resolutionsWithSameAspectAsFirst = new List<Resolution>();
                for (int i = 0; i < resolutions.Count; i++)
                    if (resolutions[i].width == currentResolution.width)
                        if (resolutions[i].height == currentResolution.height)
                            resolutionsWithSameAspectAsFirst.Add(resolutions[i]);

                index = resolutions.IndexOf(resolutionsWithSameAspectAsFirst.Aggregate((x, y) => Math.Abs(x.refreshRate - currentResolution.refreshRate) < Math.Abs(y.refreshRate - currentResolution.refreshRate) ? x : y));
            }
            return index;
        }
        /// <summary>Set resolution based on selected option from list.</summary>
        private void ChangeResolution(int index)
        {
            // Keeps the saved display mode while changing the size.
            Screen.SetResolution(resolutions[index].width, resolutions[index].height, (FullScreenMode)Settings.DISPLAY_MODE, resolutions[index].refreshRate);
        }
        /// <summary>Set if fullscreen is in fullscreen or windowed mode.</summary>
        private void ChangeFullscreenMode(int index)
        {
            // Option 2 maps to FullScreenMode value 3, Windowed, so the options are exclusive
            // fullscreen, fullscreen window and windowed; maximized window is skipped. The size
            // comes from the saved resolution index in the same list as the dropdown.
            int mode = index;
            if (mode == 2)
                mode = 3;
            Screen.SetResolution(resolutions[Settings.RESOLUTION].width, resolutions[Settings.RESOLUTION].height, (FullScreenMode)mode, resolutions[Settings.RESOLUTION].refreshRate);
        }
        private void ChangeDisplay(int index)
        {
        }

        private void ChangeVSync(int index)
        {
            // The option index is used directly as vSyncCount: 0 means off, 1 means every vertical
            // blank.
            QualitySettings.vSyncCount = index;
        }

        private void SetMaxFPS(int index)
        {
            // The option index picks a frame rate from the maxFPSValues table.
            Application.targetFrameRate = Settings.maxFPSValues[index];
        }
        /// <summary>Sets quality level of game based on adjusting settings accordingly</summary>
        private void ChangeQuality(int index)
        {
            // Applies Unity's level first, then the project's adjustments, and only then reads the
            // resulting values back as the new baseline.
            QualitySettings.SetQualityLevel(index);
            QualitySettingsManager.INSTANCE.SetQualitySettings(index);
            currentLevelTextureQuality = QualitySettings.masterTextureLimit;
            currentLevelShadowsType = (int)QualitySettings.shadows;
            currentLevelShadowsLevel = (int)QualitySettings.shadowResolution;
            currentLevelLodBias = QualitySettings.lodBias;

            Settings.LEVEL_TEXTURE_QUALITY = currentLevelTextureQuality;
            Settings.LEVEL_SHADOWS_QUALITY = currentLevelShadowsType;
            Settings.LEVEL_SHADOWS_RESOLUTION = currentLevelShadowsLevel;
            // Stores the closest entry when the preset's lodBias is not an exact entry in biasValues.
            Settings.LEVEL_LOD_BIAS = ClosestBiasIndex(currentLevelLodBias);

            // The texture selection runs opposite to masterTextureLimit, as in
            // ChangeTextureQuality.
            GetSelectionOfType(SettingType.textureQuality).SetHorizontalValue(Settings.maxTextureQualityIndex - currentLevelTextureQuality);
            GetSelectionOfType(SettingType.shadows).SetHorizontalValue(ShadowLevel);
            GetSelectionOfType(SettingType.lodBias).SetHorizontalValue(Settings.LEVEL_LOD_BIAS);
        }
        /// <summary>Index of the biasValues entry closest to the given bias.</summary>
        private static int ClosestBiasIndex(float bias)
        {
            // A linear scan that keeps the first of equally close entries. With entries 0.5, 1 and
            // 2, a bias of 1.4 gives index 1. An empty table returns 0.
            int closest = 0;
            for (int i = 1; i < Settings.biasValues.Count; ++i)
                if (Math.Abs(Settings.biasValues[i] - bias) < Math.Abs(Settings.biasValues[closest] - bias))
                    closest = i;
            return closest;
        }
        private int ShadowLevel
        {
            get
            {
                // The inverse of ChangeShadows: 0 means disabled, otherwise the value is the
                // shadow resolution plus one, so Medium (1) gives 2.
                ShadowQuality shadows = QualitySettings.shadows;
                ShadowResolution shadowResolution = QualitySettings.shadowResolution;
                if (shadows == ShadowQuality.Disable)
                    return 0;
                return (int)shadowResolution + 1;
            }
        }

        /// <summary>Set game texture quality</summary>
        private void ChangeTextureQuality(int index)
        {
            // A higher option means a lower mip limit, and so sharper textures. If
            // maxTextureQualityIndex were 3, option 3 would give limit 0 (full size) and option 0
            // would give limit 3.
            QualitySettings.masterTextureLimit = Settings.maxTextureQualityIndex - index;

            if (Settings.maxTextureQualityIndex - index != currentLevelTextureQuality)
                GetSelectionOfType(SettingType.quality).SetHorizontalSelectionAsCustom();
        }
        private void ChangeAntiAliasing(int index)
        {
        }
        /// <summary>Set anti aliasing sampling for quality settings</summary>
        private void ChangeAntiAliasingSampling(int index)
        {
            QualitySettings.antiAliasing = Settings.antiAliasingValues[index];
        }

        /// <summary>Set shadow resolution and shadows options</summary>
        private void ChangeShadows(int index)
        {
            // Option 0 turns shadows off; the custom mark is avoided only if the baseline is also
            // type 0 and level 0.
            if (index == 0)
            {
                QualitySettings.shadows = ShadowQuality.Disable;
                QualitySettings.shadowResolution = ShadowResolution.Low;
                if (currentLevelShadowsType != 0 || currentLevelShadowsLevel != 0)
                    GetSelectionOfType(SettingType.quality).SetHorizontalSelectionAsCustom();
            }
            else
            {
                // Options 1 to 4 map to (HardOnly, Low), (HardOnly, Medium), (All, High) and (All,
                // VeryHigh). (index-1)/2+1 gives quality 1, 1, 2, 2, and index-1 gives resolution
                // 0 to 3.
                QualitySettings.shadows = (ShadowQuality)(((index - 1) / 2) + 1);
                QualitySettings.shadowResolution = (ShadowResolution)(index - 1);
                if (currentLevelShadowsType != (int)QualitySettings.shadows || currentLevelShadowsLevel != (int)QualitySettings.shadowResolution)
                    GetSelectionOfType(SettingType.quality).SetHorizontalSelectionAsCustom();
            }
        }
        /// <summary>Set LOD bias</summary>
        private void ChangeLodBias(int index)
        {
            QualitySettings.lodBias = Settings.biasValues[index];
            // Exact float comparison against the preset's bias.
            if (currentLevelLodBias != Settings.biasValues[index])
                GetSelectionOfType(SettingType.quality).SetHorizontalSelectionAsCustom();
        }
    }
}
