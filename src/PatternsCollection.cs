/*
 * Registers each scene's patterns in a static dictionary keyed by their ToString text, so any
 * script can fetch a loaded pattern by name and entries outlive the scene that added them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to save all the current patterns available in scene.
/// </summary>
public class PatternsCollection : MonoBehaviour {
    /// <summary>
    /// Static, so entries persist after this component is destroyed; only the first pattern for a
    /// given key is kept.
    /// </summary>
    private static Dictionary<string, Pattern> LOADED_PATTERNS = new Dictionary<string, Pattern>();
    public List<Pattern> availablePatterns;

    private void Awake () {
        for (int i = 0; i < availablePatterns.Count; i++) {
            if (LOADED_PATTERNS.ContainsKey(availablePatterns[i].ToString())) {
                Debug.Log(string.Format("{0} already loaded Pattern: {1} : {2}", this, i, availablePatterns[i]));
            } else {
                LOADED_PATTERNS.Add(availablePatterns[i].ToString(), availablePatterns[i]);
            }
        }
    }

    public static List<Pattern> GET_PATTERNS_AS_A_LIST () {
        return new List<Pattern>(LOADED_PATTERNS.Values);
    }

    /// <summary>
    /// An unknown name logs an error and returns null, so callers must check the result.
    /// </summary>
    public static Pattern GET (string name) {
        if (LOADED_PATTERNS.ContainsKey(name)) {
            return LOADED_PATTERNS[name];
        }

        Debug.LogError("No pattern named: " + name + " loaded!");
        return null;
    }
}
