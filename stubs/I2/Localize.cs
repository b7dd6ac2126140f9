// Stand-in for I2 Localization's components (I2.Loc.Localize, LocalizationParamsManager; a plug-in not shipped
// here): Localize writes its term's translation, with the parameters applied, into the Text or TMP_Text on its
// object; LocalizationParamsManager holds the named parameters.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;
        public bool AllowLocalizedParameters = true;
        [NonSerialized] public string LastLocalizedLanguage;

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary))
                mTerm = primary;
            OnLocalize(true);
        }

        private void OnEnable() => OnLocalize();

        /// <summary>Without Force, a disabled component or one already localized in the current language is left alone.</summary>
        public void OnLocalize(bool Force = false)
        {
            if (!Force && (!enabled || !gameObject.activeInHierarchy))
                return;
            string language = LocalizationManager.CurrentLanguage;
            if (!Force && LastLocalizedLanguage == language)
                return;
            LastLocalizedLanguage = language;
            TMPro.TMP_Text tmp = GetComponent<TMPro.TMP_Text>();
            UnityEngine.UI.Text text = tmp == null ? GetComponent<UnityEngine.UI.Text>() : null;
            // As I2: with no term set, the text already on the target is the term.
            string term = !string.IsNullOrEmpty(mTerm) ? mTerm : tmp != null ? tmp.text : text != null ? text.text : null;
            if (string.IsNullOrEmpty(term))
                return;
            string translation = LocalizationManager.GetTranslation(term);
            LocalizationManager.ApplyLocalizationParams(ref translation, gameObject, AllowLocalizedParameters);
            if (tmp != null)
                tmp.text = translation;
            else if (text != null)
                text.text = translation;
        }
    }

    public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
    {
        [Serializable]
        public struct ParamValue
        {
            public string Name, Value;
        }

        public List<ParamValue> _Params = new List<ParamValue>();

        /// <summary>A global manager serves every translation while it is enabled.</summary>
        public bool _IsGlobalManager;

        public string GetParameterValue(string ParamName)
        {
            foreach (ParamValue p in _Params)
                if (p.Name == ParamName)
                    return p.Value;
            return null;
        }

        public void SetParameterValue(string ParamName, string value, bool localize = true)
        {
            int index = _Params.FindIndex(p => p.Name == ParamName);
            if (index >= 0)
                _Params[index] = new ParamValue { Name = ParamName, Value = value };
            else
                _Params.Add(new ParamValue { Name = ParamName, Value = value });
            if (localize)
                OnLocalize();
        }

        public void OnLocalize()
        {
            Localize localize = GetComponent<Localize>();
            if (localize != null)
                localize.OnLocalize(true);
        }

        private void OnEnable()
        {
            if (_IsGlobalManager && !LocalizationManager.ParamManagers.Contains(this))
            {
                LocalizationManager.ParamManagers.Add(this);
                LocalizationManager.LocalizeAll(true);
            }
        }

        private void OnDisable() => LocalizationManager.ParamManagers.Remove(this);
    }
}
