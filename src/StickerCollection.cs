using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class to save all the current stickers available in scene.
/// </summary>
class StickerCollection : MonoBehaviour {
    /// <summary>
    /// Static registry shared by every collection instance, keyed by ToString.
    /// </summary>
    private static Dictionary<string, Sticker> LOADED_STICKERS = new Dictionary<string, Sticker>();
    public List<Sticker> Stickers;

    private void Awake () {
        for (int i = 0; i < Stickers.Count; i++) {
            // Skips each duplicate, so later stickers in this list are still registered.
            if (LOADED_STICKERS.ContainsKey(Stickers[i].ToString())) continue;
            LOADED_STICKERS.Add(Stickers[i].ToString(), Stickers[i]);
        }
    }

    public static List<Sticker> GET_STICKERS_AS_A_LIST () {
        return LOADED_STICKERS.Values.ToList();
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown name.
    /// </summary>
    public static Sticker GET (string name) {
        return LOADED_STICKERS[name];
    }
}
