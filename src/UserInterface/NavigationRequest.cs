/*
 * Describes navigation hints. NavigationRequest bundles a list of KeyDisplayData with a Priority
 * and a KeepAlive condition for GameNavigationWindow. KeyDisplayData pairs an input binding with
 * localized text and carries flags for a key icon, a cross and a padlock. Static properties and
 * GET_NAVIGATION build ready-made hint entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UserInterface
{
    [Serializable]
    public class NavigationRequest
    {
        /// <summary>
        /// Larger values win: GameNavigationWindow shows the request with the highest Priority and
        /// replaces any existing request that has the same value.
        /// </summary>
        public int Priority = 1000;
        /// <summary>
        /// GameNavigationWindow.Update polls this each frame and removes the request once it
        /// returns false. The default returns false, so a request built with the parameterless
        /// constructor lasts only until the next Update.
        /// </summary>
        public Func<bool> KeepAlive = () => false;
        public List<KeyDisplayData> KeyDescriptions = new List<KeyDisplayData>();

        public NavigationRequest()
        {
        }
        
        public NavigationRequest(Func<bool> conditionToKeepAlive, List<KeyDisplayData> keys, int priority = 1000)
        {
            Priority = priority;
            KeepAlive = conditionToKeepAlive;
            // Copies the caller's list, so adding or removing entries in it afterwards does not
            // change this request; the KeyDisplayData objects themselves are shared. A null list
            // throws ArgumentNullException.
            KeyDescriptions = new List<KeyDisplayData>(keys);
        }
    }
    
    /// <summary>
    /// One hint entry. hasKey marks entries bound to an input, and only the constructors that take
    /// a RedefinableID set it.
    /// </summary>
    public class KeyDisplayData
    {
        // Display has input key displayer
        public bool hasKey;
        // Display has crossing output
        public bool hasCross;
        // Display has padlock for inputs
        public bool hasPadlock;

        // Displayed key data
        public RedefinableID key;
        // Text config for localizator
        public LocalizeConfig keyConfig;

        // Set key to display with localized description
        public KeyDisplayData(RedefinableID key, LocalizeConfig config)
        {
            this.key = key;
            keyConfig = config;
            hasKey = true;
        }

        // Display key with custom text
        public KeyDisplayData(RedefinableID key, string text, bool localize = true)
        {
            this.key = key;
            // Wraps the text in a new LocalizeConfig, so this overload yields the same kind of
            // entry as the one that takes a config.
            keyConfig = new LocalizeConfig(text);
            // Set reference for the key
            hasKey = true;
        }

        // Display text
        public KeyDisplayData(LocalizeConfig config)
        {
            // Text-only entry: hasKey stays false and key keeps its enum default.
            keyConfig = config;
        }

        // Display text with prohibiter cross and block padlock
        public KeyDisplayData(LocalizeConfig config, bool hasCross, bool hasPadlock)
        {
            // Cross and padlock come from the arguments while hasKey stays false, so these entries
            // show text with markers but no key.
            keyConfig = config;
            this.hasCross = hasCross;
            this.hasPadlock = hasPadlock;
        }

        // Display text with prohibiter cross and block padlock
        public KeyDisplayData(string text, bool hasCross, bool hasPadlock)
        {
            keyConfig = new LocalizeConfig(text);
            this.hasCross = hasCross;
            this.hasPadlock = hasPadlock;
        }

        /// <summary>
        /// Pairs ids[i] with texts[i], using each text as a localization config.
        /// </summary>
        public static List<KeyDisplayData> GET_NAVIGATION(List<RedefinableID> ids, List<string> texts)
        {
            List<KeyDisplayData> navigation = new List<KeyDisplayData>();
            // On a count mismatch no entry is built: the error is logged and an empty list is
            // returned, so 3 ids with 2 texts give 0 entries.
            if (ids.Count == texts.Count)
            {
                // Add new text display for all keys
                for (int i = 0; i < ids.Count; i++)
                {
                    navigation.Add(new KeyDisplayData(ids[i], new LocalizeConfig(texts[i])));
                }
            }
            else
            {
                Debug.LogError("GET_NAVIGATION has: " + ids.Count + " ids and: " + texts.Count + " texts!");
            }
            return navigation;
        }

        /// <summary>
        /// Each getter builds a new instance on every call, so callers can change flags on the
        /// result without affecting anyone else.
        /// </summary>
        public static KeyDisplayData HELP
        {
            get { return new KeyDisplayData(RedefinableID.Help, "Help/NAV_HELP"); }
        }

        public static KeyDisplayData AIM
        {
            get { return new KeyDisplayData(RedefinableID.Aim, "Help/NAV_AIM"); }
        }

        public static KeyDisplayData LEAVE
        {
            get { return new KeyDisplayData(RedefinableID.Cancel, "Help/NAV_LEAVE"); }
        }

        /// <summary>
        /// LEAVE, CANCEL, PUT_DOWN and SKIP_PRESENTATION all bind Cancel and differ only in their
        /// text; the Use and Range groups work the same way.
        /// </summary>
        public static KeyDisplayData CANCEL
        {
            get { return new KeyDisplayData(RedefinableID.Cancel, "Help/NAV_CANCEL"); }
        }

        public static KeyDisplayData PUT_DOWN
        {
            get { return new KeyDisplayData(RedefinableID.Cancel, "Help/NAV_PUT_DOWN"); }
        }

        public static KeyDisplayData INTERACT_HOLD
        {
            get { return new KeyDisplayData(RedefinableID.Use, "Help/NAV_INTERACT_HOLD"); }
        }

        public static KeyDisplayData INTERACT
        {
            get { return new KeyDisplayData(RedefinableID.Use, "Help/NAV_INTERACT_CLICK"); }
        }

        public static KeyDisplayData WORK
        {
            get { return new KeyDisplayData(RedefinableID.Use, "Help/NAV_WORK"); }
        }

        public static KeyDisplayData FOCUS
        {
            get { return new KeyDisplayData(RedefinableID.Use, "Help/NAV_FOCUS"); }
        }

        public static KeyDisplayData MANIPULATE_HOR
        {
            get { return new KeyDisplayData(RedefinableID.Horizontal, "Help/NAV_MANIPULATE_HOR"); }
        }

        public static KeyDisplayData MANIPULATE_VERT
        {
            get { return new KeyDisplayData(RedefinableID.Vertical, "Help/NAV_MANIPULATE_VERT"); }
        }

        public static KeyDisplayData LOOK_AROUND
        {
            get { return new KeyDisplayData(RedefinableID.Use, "Help/NAV_LOOK_AROUND"); }
        }

        public static KeyDisplayData ORBIT
        {
            // Unlike the others, this text key points into the INPUT table rather than Help.
            get { return new KeyDisplayData(RedefinableID.OrbitCamera, "INPUT/L_INPUT_KEY_ORBIT_CAMERA_POSITIVE_NAME"); }
        }

        public static KeyDisplayData ZOOM
        {
            get { return new KeyDisplayData(RedefinableID.Range, "Help/NAV_ZOOM"); }
        }

        public static KeyDisplayData PAN
        {
            get { return new KeyDisplayData(RedefinableID.Range, "Help/NAV_PAN"); }
        }

        public static KeyDisplayData SET_DISTANCE
        {
            get { return new KeyDisplayData(RedefinableID.Range, "Help/NAV_SET_DISTANCE"); }
        }

        public static KeyDisplayData ZOOM_SCOPE
        {
            get { return new KeyDisplayData(RedefinableID.Scope, "Help/NAV_SCOPE_ZOOM"); }
        }

        public static KeyDisplayData HOLD_BREATH
        {
            get { return new KeyDisplayData(RedefinableID.Run, "Help/NAV_HOLD_BREATH"); }
        }

        public static KeyDisplayData CYCLE_FIRE_SEL
        {
            get { return new KeyDisplayData(RedefinableID.FireMode, "Help/NAV_FIRE_SEL"); }
        }

        public static KeyDisplayData SKIP_PRESENTATION
        {
            get { return new KeyDisplayData(RedefinableID.Cancel, "Help/NAV_SKIP_PRESENTATION"); }
        }

        public static KeyDisplayData HINT
        {
            get { return new KeyDisplayData(RedefinableID.LeftCtrl, "Help/NAV_HINT"); }
        }

        public static KeyDisplayData OIL
        {
            get { return new KeyDisplayData(RedefinableID.Use, "Help/NAV_OIL_PART"); }
        }

        public static KeyDisplayData TOGGLE_LASER
        {
            get { return new KeyDisplayData(RedefinableID.LeftCtrl, "Help/NAV_TOGGLE_LASER"); }
        }
    }
}
