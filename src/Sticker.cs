/*
 * Asset describing a sticker: an ID, two textures, a UI sprite, and a name translated from its
 * localization key on every read.
 */
using UnityEngine;
using I2.Loc;

[CreateAssetMenu(menuName = "Gunsmith/Sticker")]
public class Sticker : ScriptableObject
{
    public int ID;
    public Texture2D mAlbedoTex;
    public Texture2D mSmMetTex;
    public Sprite mSprite;
    [SerializeField]
    private string stickerNameLocKey;
    public string StickerName { get { return LocalizationManager.GetTranslation(stickerNameLocKey); } }
}
