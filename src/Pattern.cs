/*
 * A ScriptableObject pattern asset holding a texture, a UI sprite, five default colors and a scale
 * multiplier.
 */
using UnityEngine;
using FMODUnity;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;

[CreateAssetMenu(menuName = "Gunsmith/Pattern")]
public class Pattern : ScriptableObject {

    public Pattern() {
    }
    public Pattern(Sprite s) {
        mUISprite = s;
        mTexture = s.texture;
    }
    public string Name;

    public Sprite mUISprite;
    public Texture2D mTexture;
    public Color[] DefaultColors = { Color.red, Color.green, Color.blue, Color.white, Color.yellow };


    [Header("Pattern scale override, it will be multiplied by Pattern scale selected by user")]
    public float Scale = 1.0f;


    /// <summary>
    /// Joins the base string with Name. PaintData keeps this result as its PatternName.
    /// </summary>
    public override string ToString() {
        return base.ToString() + "_" + Name;
    }
}
