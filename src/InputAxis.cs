/*
 * Defines a rebindable input axis asset built from two positive and two negative input methods,
 * each either a key or a named Unity axis, plus a static registry from RedefinableID to axis. ADD
 * registers an axis and runs OnAwake, which builds the slot table, loads kept keys, links each
 * slot to its kept setting and publishes binding names as localisation parameters. OnUpdate is
 * meant to run once per frame and turns the methods into a Value of 1, −1 or 0, edge flags and a
 * smoothed value. SetKey and SetAxis fire the slot's RedefineEvent for listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using Controllers;

[CreateAssetMenu(menuName = "Gunsmith/InputAxis")]
[System.Serializable]
public class InputAxis : ScriptableObject {
    public const string mouseScrollWheel = "Mouse ScrollWheel";

    public RedefinableID ID;
    public InputMethod Positive1;
    public InputMethod Positive2;

    [Header("Default Keys")]
    public bool AllowNegative = true;
    public InputMethod Negative1;
    public InputMethod Negative2;

    public string LocKeyUIName = "Input/Use";
    public string LocKeyUIDesc = "Input/UseDesc";

    public float SmoothingTime = 0.3f;

    private float lastValue = 0;
    private float velocity;

    private Dictionary<RedefinableSlot, InputMethod> slots;

    public bool Down { get; private set; }
    public bool Up { get; private set; }

    public float Value { get; private set; }
    public float SmoothValue { get; private set; }

    /// <summary>
    /// Lets an axis be tested directly in a condition: it is true whenever either direction is
    /// held.
    /// </summary>
    public static implicit operator bool(InputAxis i) { return i.Value != 0.0f; }
    /// <summary>
    /// Shared by every axis, one entry per ID.
    /// </summary>
    static Dictionary<RedefinableID, InputAxis> AXES_BY_ID = new Dictionary<RedefinableID, InputAxis>();

    /// <summary>
    /// An unknown id logs an error and returns null.
    /// </summary>
    public static InputAxis GET(RedefinableID id) {
        if (AXES_BY_ID.ContainsKey(id))
            return AXES_BY_ID[id];

        Debug.LogError(string.Format("No input axis for {0}!", id));
        return null;
    }

    public static void ADD(InputAxis k) {
        // A duplicate ID keeps the first registered axis, but OnAwake still runs on the second
        // one.
        if (AXES_BY_ID.ContainsKey(k.ID))
            Debug.LogError("Duplicate RedefinableID Key!");
        else
            AXES_BY_ID.Add(k.ID, k);

        k.OnAwake();
    }

    /// <summary>
    /// Uses the first slot of the chosen direction unless it is a key bound to None, in which case
    /// the second slot is used.
    /// </summary>
    public static string GET_DEFAULT_KEY_STRING(RedefinableID id, bool positive = true) {
        InputAxis axis = GET(id);
        InputAxis.InputMethod method = null;

        if (positive) {
            method = axis.Positive1;
            if (method.IsKey && method.Key == KeyCode.None)
                method = axis.Positive2;
        }
        else {
            method = axis.Negative1;
            if (method.IsKey && method.Key == KeyCode.None)
                method = axis.Negative2;
        }

        return method.GetUIString();
    }

    public static List<InputAxis.InputMethod> GET_INPUTS(RedefinableID id) {
        InputAxis axis = GET(id);
        InputMethod posMethod = axis.Positive1;
        if (posMethod.IsKey && posMethod.Key == KeyCode.None)
            posMethod = axis.Positive2;

        InputMethod negMethod = null;
        // A negative method is taken only if it is really bound, as a non-None key or as an axis.
        // The positive method is always included, so the list has one or two entries.
        if ((axis.Negative1.IsKey && axis.Negative1.Key != KeyCode.None) ||
            axis.Negative1.IsAxis)
            negMethod = axis.Negative1;
        else if ((axis.Negative2.IsKey && axis.Negative2.Key != KeyCode.None) ||
            axis.Negative2.IsAxis)
            negMethod = axis.Negative2;

        List<InputMethod> result = new List<InputMethod> { posMethod };
        if (negMethod != null)
            result.Add(negMethod);

        return result;
    }

    /// <summary>
    /// Has to run before GetKey, SetKey, SetAxis or the subscribe methods, because they all read
    /// slots.
    /// </summary>
    public void OnAwake() {
        slots = new Dictionary<RedefinableSlot, InputMethod>();

        slots.Add(RedefinableSlot.Positive1, Positive1);
        slots.Add(RedefinableSlot.Positive2, Positive2);
        slots.Add(RedefinableSlot.Negative1, Negative1);
        slots.Add(RedefinableSlot.Negative2, Negative2);

        // Each slot's key is kept in PlayerPrefs, so a rebinding survives a restart.
        foreach (KeyValuePair<RedefinableSlot, InputMethod> slot in slots) {
            InputMethod method = slot.Value;
            Settings.KeyWrapper kept = new Settings.KeyWrapper($"Input_{ID}_{SlotString(slot.Key)}", method.Key);
            // A differing kept key goes through SetKey, which switches the slot to key mode and
            // fires its RedefineEvent.
            if (kept.GetValue() != method.Key) method.SetKey(kept.GetValue());
            // Only key bindings are written back; axis bindings are not kept.
            method.Subscribe(m => { if (m.IsKey) kept.SetValue(m.Key); });
            // Settings.RESET_ALL resets the kept key; the slot then takes its default binding.
            kept.Subscribe(k => { if (k != method.Key) method.ResetKey(); });
        }

        UpdateParams();
    }

    public void OnUpdate() {
        lastValue = Value;

        Up = false;
        Down = false;

        // Positive wins when both directions are held. Down fires on any change into a direction,
        // including a direct switch from −1 to 1. Up fires only when the value returns to 0.
        if (Positive1 || Positive2) {
            Value = 1.0f;

            if (lastValue < 1f) {
                Down = true;
            }
        }
        else if (Negative1 || Negative2) {
            Value = -1.0f;

            if (lastValue > -1f) {
                Down = true;
            }
        }
        else {
            Value = 0;

            if (lastValue != 0) {
                Up = true;
            }
        }

        // SmoothValue eases toward Value over roughly SmoothingTime seconds, 0.3 by default.
        SmoothValue = Mathf.SmoothDamp(SmoothValue, Value, ref velocity, SmoothingTime);
    }

    public KeyCode GetKey(RedefinableSlot slot) {
        return slots[slot].Key;
    }

    public void SetKey(RedefinableSlot slot, KeyCode key) {
        slots[slot].SetKey(key);
        UpdateParams();
    }

    public void SetAxis(RedefinableSlot slot, string axisName, bool isPositive) {
        slots[slot].SetAxis(axisName, isPositive);
        UpdateParams();
    }

    /// <summary>
    /// Publishes only the first positive and first negative bindings, plus a combined "positive
    /// negative" string under the bare axis key.
    /// </summary>
    void UpdateParams() {
        UserInterface.LocalizeGlobalParams.UpdateParam($"Input_{ID}_{SlotString(RedefinableSlot.Positive1)}", slots[RedefinableSlot.Positive1].GetUIString());
        UserInterface.LocalizeGlobalParams.UpdateParam($"Input_{ID}_{SlotString(RedefinableSlot.Negative1)}", slots[RedefinableSlot.Negative1].GetUIString());
        UserInterface.LocalizeGlobalParams.UpdateParam($"Input_{ID}", $"{slots[RedefinableSlot.Positive1].GetUIString()} {slots[RedefinableSlot.Negative1].GetUIString()}");
    }

    string SlotString(RedefinableSlot slot) {
        switch (slot) {
            case RedefinableSlot.Positive1: return "pos1";
            case RedefinableSlot.Positive2: return "pos2";
            case RedefinableSlot.Negative1: return "neg1";
            // Any other slot value also maps to "neg2".
            default: return "neg2";
        }
    }

    public void SubscribeToRedefineEvent(RedefinableSlot slot, UnityAction<InputMethod> onRedefine) {
        slots[slot].Subscribe(onRedefine);
    }

    public void UnsubscribeToRedefineEvent(RedefinableSlot slot, UnityAction<InputMethod> onRedefine) {
        slots[slot].Unsubscribe(onRedefine);
    }

    [System.Serializable]
    public class InputMethod {
        public bool IsKey;
        public KeyCode defaultKey = KeyCode.None;
        public KeyCode Key = KeyCode.None;

        public bool IsAxis;
        public string defaultAxis;
        public string Axis;
        public bool IsAxisPositive;

        public string LocKeyUIName = "Input/Use";
        public string LocKeyUIDesc = "Input/UseDesc";

        [System.NonSerialized]
        public UnityEvent<InputMethod> RedefineEvent = new UnityEvent<InputMethod>();

        /// <summary>
        /// A key counts while it is held. An axis counts only when its raw value has the configured
        /// sign, so a value of 0 is never pressed.
        /// </summary>
        public static implicit operator bool(InputMethod i) {
            if (i.IsKey) {
                return Input.GetKey(i.Key);
            }
            else if (i.IsAxis) {
                if (i.IsAxisPositive)
                    return Input.GetAxisRaw(i.Axis) > 0;
                else
                    return Input.GetAxisRaw(i.Axis) < 0;
            }
            else
                return false;
        }

        /// <summary>
        /// Switching to a key clears axis mode so the bool conversion checks only the key.
        /// </summary>
        public void SetKey(KeyCode key) {
            Key = key;

            IsKey = true;
            IsAxis = false;
            Axis = "";

            RedefineEvent.Invoke(this);
        }

        public void SetAxis(string axisName, bool isPositive) {

            Axis = axisName;
            IsAxisPositive = isPositive;

            IsKey = false;
            IsAxis = true;
            Key = KeyCode.None;

            RedefineEvent.Invoke(this);
        }

        /// <summary>
        /// Key mode with a default key restores that key. Key mode without one unbinds the key and,
        /// if a default axis is set, turns on axis mode so the block below applies that axis. Axis
        /// mode prefers the default axis, then the default key. With neither default, an axis
        /// binding stays as it is.
        /// </summary>
        public void ResetKey() {
            if (IsKey) {
                if (defaultKey != KeyCode.None)
                    SetKey(defaultKey);
                else {
                    Key = KeyCode.None;
                    IsKey = false;
                    if (defaultAxis != "")
                        IsAxis = true;
                }
            }

            if (IsAxis) {
                if (defaultAxis != "")
                    SetAxis(defaultAxis, IsAxisPositive);
                else if (defaultKey != KeyCode.None)
                    SetKey(defaultKey);
            }
        }

        public void Subscribe(UnityAction<InputMethod> onRedefine) {
            RedefineEvent.AddListener(onRedefine);
        }

        public void Unsubscribe(UnityAction<InputMethod> onRedefine) {
            RedefineEvent.RemoveListener(onRedefine);
        }

        public bool IsMouseScroll { get { return IsAxis && Axis == InputAxis.mouseScrollWheel; } }

        /// <summary>
        /// The mouse scroll wheel is shown with the middle mouse button's name, other axes by their
        /// raw axis name, and an unbound method as "None".
        /// </summary>
        public string GetUIString() {
            if (IsKey)
                return RedefinableKeys.INSTANCE.KeyName(Key);
            else if (IsAxis) {
                switch (Axis) {
                    case mouseScrollWheel: return RedefinableKeys.INSTANCE.KeyName(KeyCode.Mouse2);
                    default: return Axis;
                }
            }
            else return "None";
        }

        public override string ToString() {
            if (IsKey) return "Key: " + Key.ToString();
            else if (IsAxis) return "Axis: " + Axis;
            else return "Undefined Input Method";
        }
    }
}
