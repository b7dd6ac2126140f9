/*
 * Registers itself with the I2 localization manager while enabled and answers parameter lookups
 * from a static dictionary. Any code can change that dictionary through UpdateParam.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

namespace UserInterface {
    /// <summary>
    /// Can update localization system from anywhere in the game.
    /// </summary>
    internal class LocalizeGlobalParams : MonoBehaviour, ILocalizationParamsManager {       
        [Header("Key for making params: Input_{ID}_pos1. Check IDs below:")]
        public RedefinableID CheckAvaialbeIDsHere;
        public static Dictionary<string, string> INPUT_PARAMS = new Dictionary<string, string>();

        public void OnEnable() {
            // The contains check keeps a repeated enable from registering twice. LocalizeAll runs
            // only on that first registration, so existing texts pick up the parameters.
            if (!LocalizationManager.ParamManagers.Contains(this)) {
                LocalizationManager.ParamManagers.Add(this);
                LocalizationManager.LocalizeAll(true);
            }
        }

        public void OnDisable() {
            LocalizationManager.ParamManagers.Remove(this);
        }

        public string GetParameterValue(string Param) {
            if (INPUT_PARAMS.ContainsKey(Param)) {
                return INPUT_PARAMS[Param];
            }

            // A key that is not in the dictionary gives null.
            return null;
        }

        /// <summary>
        /// Adds the pair or overwrites the existing value. It does not re-localize, so the new
        /// value appears only the next time texts are localized.
        /// </summary>
        public static void UpdateParam(string param, string value) {
            if (INPUT_PARAMS.ContainsKey(param)) {
                INPUT_PARAMS[param] = value;
            }
            else {
                INPUT_PARAMS.Add(param, value);
            }
        }
    }
}
