/*
 * Applies graphics presets and per-scene shadow settings through Unity's QualitySettings. Awake
 * applies the stored quality settings and re-applies shadows for the loaded scene whenever the
 * Settings shadow level changes. It also hooks sceneLoaded, so each scene load maps the scene name
 * to a level and calls SetShadows. Shadow values come from the customShadowDetails entry indexed
 * by Settings.SHADOWS, then from the entry in it that matches the level.
 */
using System;
using System.Collections.Generic;


using UnityEngine;
using UnityEngine.SceneManagement;


public class QualitySettingsManager : MonoBehaviour
{
    public static QualitySettingsManager INSTANCE;

    public List<CustomQualitySettingsData> customQualityPresets;

    [Header("Shadow Quality 0-4 determines position in the index:")]
    public List<CustomShadowSettingsData> customShadowDetails;

    [Serializable]
    public class CustomShadowSettingsData
    {
        public string shadowQualityName;
        
        public List<PerLevelShadowSettingsData> perLevelShadowSettingsDatas;
    }
    
    [Serializable]
    public struct CustomQualitySettingsData
    {
        public string presetName;
        public int masterTextureLimit;
        public int antiAliasing;
        public ShadowQuality shadows;
        public ShadowResolution shadowResolution;
        public float lodBias;
    }
    
    [Serializable]
    public struct PerLevelShadowSettingsData
    {
        public enum Level
        {
            MainMenu,
            Workshop,
            ShootingRange,
            CQB
        }

        public Level level;
        public bool shadowIs4Cascades;
        /// <summary>
        /// When four cascades are used, the full vector gives their splits; with two cascades only
        /// x is used.
        /// </summary>
        public Vector3 shadowCacades;
        public float shadowDistance;
    }

    private void Awake()
    {
        // Only the first instance becomes INSTANCE, but every instance still runs the rest of
        // Awake and subscribes.
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        
        Settings.SET_QUALITY_SETTINGS();
        // The listener ignores the new value and re-runs OnScene for the current scene name, so a
        // changed shadow level applies without a scene reload.
        Settings.SHADOWS_.Subscribe((int i) => { OnScene(PersistingSceneSwitcher.SCENE_LOADED_NAME);}, false);
        
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    [Header("Debug")]
    [SerializeField]
    private int TestShadQual = -1;
    [SerializeField] private PerLevelShadowSettingsData.Level TestLevel;

    private void Update()
    {
        // Debug hook: a positive value set in the inspector is written to Settings.SHADOWS and
        // applied once for TestLevel, then reset to -1 so it does not repeat every frame.
        if (TestShadQual > 0)
        {
            Settings.SHADOWS = TestShadQual;
            TestShadQual = -1;
            SetShadows(TestLevel);
        }
    }

    private void OnSceneLoaded(Scene s, LoadSceneMode m)
    {
        OnScene(s.name);
    }

    /// <summary>
    /// A name that matches none of the four scenes leaves shadows unchanged; the main menu relies
    /// on SetShadows' default level.
    /// </summary>
    public void OnScene(string s)
    {
        if (s == PersistingSceneSwitcher.MainMenuSceneName)
        {
            SetShadows();
        }
        else if (s == PersistingSceneSwitcher.WorkshopSceneName)
        {
            SetShadows(PerLevelShadowSettingsData.Level.Workshop);
        }
        else if (s == PersistingSceneSwitcher.ShootingRangeSceneName)
        {
            SetShadows(PerLevelShadowSettingsData.Level.ShootingRange);
        }
        else if (s == PersistingSceneSwitcher.CQBSceneName)
        {
            SetShadows(PerLevelShadowSettingsData.Level.CQB);
        }
    }
    
    public void SetQualitySettings(int qualityLevel)
    {
        // qualityLevel must be a valid index into customQualityPresets, because the List indexer
        // throws otherwise.
        CustomQualitySettingsData data = customQualityPresets[qualityLevel];
        QualitySettings.masterTextureLimit = data.masterTextureLimit;
        QualitySettings.antiAliasing = data.antiAliasing;
        QualitySettings.shadows = data.shadows;
        QualitySettings.shadowResolution = data.shadowResolution;
        QualitySettings.lodBias = data.lodBias;
    }

    public void SetShadows(PerLevelShadowSettingsData.Level level = PerLevelShadowSettingsData.Level.MainMenu)
    {
        // Settings.SHADOWS indexes customShadowDetails; with five entries, for example, the valid
        // values are 0 to 4.
        if (Settings.SHADOWS < 0 || Settings.SHADOWS >= customShadowDetails.Count)
        {
            Debug.LogError($"Wrong configuration for shadows! Shadows set to level: {Settings.SHADOWS}, levels configured: {customShadowDetails.Count}!");
        }
        else
        {
            // The first entry whose level matches wins, and any later duplicates are ignored.
            foreach (PerLevelShadowSettingsData data in customShadowDetails[Settings.SHADOWS].perLevelShadowSettingsDatas)
            {
                if (data.level == level)
                {
                    // Two cascades use only x from the vector as their single split.
                    QualitySettings.shadowCascades = (data.shadowIs4Cascades ? 4 : 2);
                    QualitySettings.shadowCascade2Split = data.shadowCacades.x;
                    QualitySettings.shadowCascade4Split = data.shadowCacades;
                    QualitySettings.shadowDistance = data.shadowDistance;
                    
                    Debug.Log($"Shadows set to: {Settings.SHADOWS} : {level}.");
                    return;
                }
            }
        }
        // Reached when no entry matches the level, and also after the out-of-range error, so a bad
        // index logs two errors.
        Debug.LogError($"Failed to set shadows for shadows qual: {Settings.SHADOWS}, on game level: {level}!");
    }
}
