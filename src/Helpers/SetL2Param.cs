/*
 * Replaces one named parameter of a localisation params manager with the translation of a term.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;

namespace Helpers
{
    class SetL2Param : MonoBehaviour {
        public string PARAMETER;
        public LocalizationParamsManager ParamManager;

        public void Set(string term) {
            try {
                // First throws when no parameter has this name, and the empty catch turns that
                // case into a plain add. Only the first match is removed, so any later duplicates
                // remain.
                var param = ParamManager._Params.First(p => p.Name == PARAMETER);
                ParamManager._Params.Remove(param);
            }
            catch(Exception) {}

            ParamManager._Params.Add(new LocalizationParamsManager.ParamValue {
                Name = PARAMETER, 
                Value = LocalizationManager.GetTranslation(term)
            });
        }
    }
}
