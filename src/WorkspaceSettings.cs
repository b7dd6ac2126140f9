/*
 * Describes one row of a settings panel: a toggle, slider, label or blank space, built through the
 * static GET_ helpers. Wrapper-based toggles and sliders read their start value from the wrapper
 * once, at creation, and keep its SetValue as the change callback. The action-based toggle takes
 * its start value and callback directly. Labels carry only a localization key, and spaces carry
 * only their type.
 */
using System;
using UnityEngine;

/// <summary>
/// setting to create new workspace settings
/// </summary>
[Serializable]
public class WorkspaceSettings
{
    public SettingType settingType;
    public string settingNameLocKey;

    public float currentSlideValue;
    public float minSlideValue;
    public float maxSlideValue;

    public bool enableOnStart = false;

    public Action<bool> setToggle;

    public Action<float> setSlider;

    public WorkspaceSettings() { }

    private WorkspaceSettings(Settings.BoolWrapper wrapper, string nameLocKey)
    {
        settingType = SettingType.toggle;
        settingNameLocKey = nameLocKey;
        // The value is read once here, so later changes to the wrapper do not update
        // enableOnStart.
        enableOnStart = wrapper.GetValue();
        // The method group binds this wrapper instance, so setToggle writes back to it.
        setToggle = wrapper.SetValue;
    }
    private WorkspaceSettings(Action<bool> action, bool startValue, string nameLocKey)
    {
        settingType = SettingType.toggle;
        settingNameLocKey = nameLocKey;
        enableOnStart = startValue;
        setToggle = action;
    }
    
    private WorkspaceSettings(Settings.FloatWrapper wrapper, string nameLocKey, float min, float max)
    {
        settingType = SettingType.slider;
        settingNameLocKey = nameLocKey;
        
        // Same one-time read as the toggle; the min and max bounds are stored as given.
        currentSlideValue = wrapper.GetValue();
        minSlideValue = min;
        maxSlideValue = max;

        setSlider = wrapper.SetValue;
    }

    private WorkspaceSettings(string nameLocKey) 
    {
        settingType = SettingType.label;
        settingNameLocKey = nameLocKey;
    }

    public static WorkspaceSettings GET_TOGGLE(Settings.BoolWrapper wrapper, string nameLocKey)
    {
        return new WorkspaceSettings(wrapper, nameLocKey);
    }

    public static WorkspaceSettings GET_TOGGLE(Action<bool> action, bool startValue, string nameLocKey)
    {
        return new WorkspaceSettings(action, startValue, nameLocKey);
    }

    public static WorkspaceSettings GET_SLIDER(Settings.FloatWrapper wrapper, string nameLocKey, float min, float max)
    {
        return new WorkspaceSettings(wrapper, nameLocKey, min, max);
    }

    public static WorkspaceSettings GET_LABEL(string nameLocKey)
    {
        return new WorkspaceSettings(nameLocKey);
    }

    public static WorkspaceSettings GET_SPACE()
    {
        return new WorkspaceSettings() { settingType = SettingType.space };
    }

    /// <summary>
    /// none is what an instance made with the public constructor keeps unless a type is set.
    /// </summary>
    public enum SettingType
    {
        none,
        toggle,
        slider,
        label,
        space
    }
}
