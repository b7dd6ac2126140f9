// Stand-in for I2 Localization's runtime (I2.Loc.LocalizationManager and LanguageSourceData; a plug-in not
// shipped here): terms come from one tab-separated data file shipped with the game (data/localization.tsv,
// or the file named by GAME_L10N_FILE); an unknown term comes back as the term; {[NAME]} parameters are applied.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        private const string LanguagePref = "I2 Language";
        private static LanguageSourceData source;
        private static string currentLanguage;

        public static event OnLocalizeCallback OnLocalizeEvent;

        /// <summary>Global parameter providers, asked after the local ones.</summary>
        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        internal static LanguageSourceData Source => source ??= LanguageSourceData.Load();

        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    List<string> languages = Source.languages;
                    string saved = PlayerPrefs.GetString(LanguagePref, "");
                    string system = Application.systemLanguage.ToString();
                    currentLanguage = languages.Contains(saved) ? saved : languages.Contains(system) ? system : languages.Count > 0 ? languages[0] : "";
                }
                return currentLanguage;
            }
            set
            {
                if (!Source.languages.Contains(value) || value == CurrentLanguage)
                    return;
                currentLanguage = value;
                PlayerPrefs.SetString(LanguagePref, value);
                LocalizeAll(true);
            }
        }

        /// <summary>
        /// SkipDisabled is ignored, so every language in the data file's header is listed, while I2
        /// can leave out languages that are disabled.
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true) => new List<string>(Source.languages);

        /// <summary>
        /// The RTL arguments are ignored, so right-to-left text is returned as stored, while I2
        /// reorders it for display when FixForRTL is set and the language is right-to-left.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            if (!Source.TryGetTranslation(Term, overrideLanguage ?? CurrentLanguage, out string translation))
                return Term;
            if (applyParameters)
                ApplyLocalizationParams(ref translation, localParametersRoot, allowLocalizedParameters);
            return translation;
        }

        /// <summary>Parameters from the providers on the object first, then from the global ones.</summary>
        public static void ApplyLocalizationParams(ref string translation, GameObject root, bool allowLocalizedParameters = true)
        {
            ApplyLocalizationParams(ref translation, name =>
            {
                if (root != null)
                    foreach (MonoBehaviour mb in root.GetComponents<MonoBehaviour>())
                        if (mb is ILocalizationParamsManager manager && mb.enabled && manager.GetParameterValue(name) is string local)
                            return local;
                foreach (ILocalizationParamsManager manager in ParamManagers.ToArray())
                    if (manager.GetParameterValue(name) is string global)
                        return global;
                return null;
            }, allowLocalizedParameters);
        }

        public static void ApplyLocalizationParams(ref string translation, Dictionary<string, object> parameters, bool allowLocalizedParameters = true)
        {
            ApplyLocalizationParams(ref translation, name => parameters != null && parameters.TryGetValue(name, out object v) ? v : null, allowLocalizedParameters);
        }

        /// <summary>Replaces each {[NAME]} that has a value; a value that is itself a term is translated when allowed.</summary>
        private static void ApplyLocalizationParams(ref string translation, Func<string, object> getParam, bool allowLocalizedParameters)
        {
            if (string.IsNullOrEmpty(translation))
                return;
            int start = 0;
            while ((start = translation.IndexOf("{[", start, StringComparison.Ordinal)) >= 0)
            {
                int end = translation.IndexOf("]}", start + 2, StringComparison.Ordinal);
                if (end < 0)
                    break;
                object value = getParam(translation.Substring(start + 2, end - start - 2));
                if (value == null)
                {
                    start = end + 2;
                    continue;
                }
                string text = value.ToString();
                if (allowLocalizedParameters && Source.TryGetTranslation(text, CurrentLanguage, out string localized))
                    text = localized;
                translation = translation.Substring(0, start) + text + translation.Substring(end + 2);
                start += text.Length;
            }
        }

        /// <summary>Re-localizes every Localize component (inactive ones too when forced), then fires OnLocalizeEvent.</summary>
        public static void LocalizeAll(bool Force = false)
        {
            foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>(true))
                localize.OnLocalize(Force);
            OnLocalizeEvent?.Invoke();
        }
    }

    /// <summary>The terms read from the data file: a header line "Term&lt;TAB&gt;Language...", then one term per line.</summary>
    public class LanguageSourceData
    {
        internal readonly List<string> languages = new List<string>();
        internal readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>(StringComparer.Ordinal);

        internal static string FindFile()
        {
            string configured = Environment.GetEnvironmentVariable("GAME_L10N_FILE");
            if (!string.IsNullOrEmpty(configured))
                return configured;
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string path = Path.Combine(dir.FullName, "data", "localization.tsv");
                    if (File.Exists(path))
                        return path;
                }
            return null;
        }

        internal static LanguageSourceData Load()
        {
            LanguageSourceData data = new LanguageSourceData();
            string path = FindFile();
            if (path == null || !File.Exists(path))
                Debug.LogWarning("Localization data file not found (data/localization.tsv or GAME_L10N_FILE): terms show as keys.");
            else
            {
                foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
                {
                    if (raw.Trim().Length == 0 || raw.StartsWith("#", StringComparison.Ordinal))
                        continue;
                    string[] cells = raw.Split('\t');
                    if (data.languages.Count == 0)
                    {
                        for (int i = 1; i < cells.Length; i++)
                            data.languages.Add(cells[i].Trim());
                        continue;
                    }
                    string[] texts = new string[data.languages.Count];
                    for (int i = 1; i < cells.Length && i <= texts.Length; i++)
                        texts[i - 1] = cells[i].Replace("\\n", "\n").Replace("\\t", "\t");
                    data.terms[cells[0].Trim()] = texts;
                }
            }
            if (data.languages.Count == 0)
                data.languages.Add("English");
            return data;
        }

        /// <summary>The text in the language, else in the first language; false for an unknown term or empty cells.</summary>
        internal bool TryGetTranslation(string term, string language, out string text)
        {
            text = null;
            if (term == null || !terms.TryGetValue(term, out string[] texts))
                return false;
            int index = languages.IndexOf(language);
            text = index >= 0 && !string.IsNullOrEmpty(texts[index]) ? texts[index] : texts.Length > 0 ? texts[0] : null;
            return !string.IsNullOrEmpty(text);
        }
    }
}
