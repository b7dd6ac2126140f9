/*
 * Holds one paint's colors, glossiness, metallic, scale and optional Pattern, along with the Parts
 * painted with it. Each Change method stores its value and then calls UpdatePartsUsing, so every
 * registered Part reapplies its material. The preview texture is built lazily: reading
 * PaintTexture while it is null renders the shared MixPatternTexture preview into a Texture2D and
 * a sprite. PatternColorData is a plain serializable record of pattern settings.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using FMODUnity;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;

[System.Serializable]
public class PatternColorData
{
    public Color[] patternColors;
    public float patternGlossiness;
    public float patternMetalic;
    public float patternScale;
    public int patternID;
    public int patternIndex;
    public PatternColorData()
    {
        // for Json.net deserialization
    }

    /// <summary>
    /// The colors array reference is stored as given, so later edits to that array show through
    /// here.
    /// </summary>
    public PatternColorData(Color[] colors, float glossiness, float metalic, float scale, int id, int uniqueIndex)
    {
        patternColors = colors;
        patternGlossiness = glossiness;
        patternMetalic = metalic;
        patternScale = scale;
        patternID = id;
        patternIndex = uniqueIndex;
    }
}

[System.Serializable]
public class PaintData 
{

    /// <summary>
    /// Null means not generated yet. RealtimeTexture can also set it directly, with no pixel
    /// readback.
    /// </summary>
    Texture paintTexture;
    public Texture PaintTexture
    {
        get
        {
            // If regeneration throws, the error is logged and the field stays null, so the next
            // read tries again.
            if (paintTexture == null)
            {
                RegenerateTexture();
            }
            return paintTexture;
        }
        private set
        {
            paintTexture = value;
        }
    }

    public string PatternName = "Unique Name";
    public List<Color> PaintColors;
    public float PaintGlossiness;
    public float PaintMetallic;
    public float PaintScale = 1.0f;

    /// <summary>
    /// Holds distinct parts, because AddPart and RestoreParts skip duplicates.
    /// </summary>
    public List<Part> partsUsing { get; private set; }

    public Pattern mPattern { get; private set; }
    public Texture2D mPatTex {
        get {
            if (mPattern == null)
                return null;
            return mPattern.mTexture;
        }
    }

    public Sprite PaintPatternSprite { get; private set; }

    public PaintData() {
        partsUsing = new List<Part>();
    }  

    /// <summary>
    /// DefaultColors is copied into a new list, so editing this paint leaves the Pattern asset's
    /// colors unchanged.
    /// </summary>
    public PaintData(Pattern pattern, int id, float glossines, float metallic)
    {
        partsUsing = new List<Part>();
        PatternName = pattern.ToString();
        mPattern = pattern;
        PaintColors = new List<Color>(pattern.DefaultColors);        
        PaintGlossiness = glossines;
        PaintMetallic = metallic;
        PaintScale = pattern.Scale;
    }

    /// <summary>
    /// An empty PatternName and a null pattern mark a solid color paint, and IsColor and ToString
    /// test for these. PaintScale keeps its default of 1.0.
    /// </summary>
    public PaintData(Color color, int id, float glossines, float metalic) {        
        partsUsing = new List<Part>();
        PatternName = "";
        mPattern = null;
        PaintColors = new List<Color>() { color };
        PaintGlossiness = glossines;
        PaintMetallic = metalic;
    }

    public PaintData(Save.SavedPaint savedPaint)
    {
        partsUsing = new List<Part>();

        PatternName = savedPaint.PatternName;
        // An empty name means a solid color, so mPattern stays null and IsColor is true.
        if (PatternName != "")
        {
            mPattern = PatternsCollection.GET(PatternName);
        }
        PaintColors = new List<Color>(savedPaint.PaintColors);
        PaintGlossiness = savedPaint.PaintGlossiness;
        PaintMetallic = savedPaint.PaintMetallic;
        PaintScale = savedPaint.PaintScale;
    }

    /// <summary>
    /// Each id goes through the caller's lookup. Ids that resolve to null are skipped, and parts
    /// already listed are not added twice.
    /// </summary>
    public void RestoreParts(List<string> partsID, Func<string, Part> GetPart) {

        for (int i = 0; i < partsID.Count; i++) {            
            Part p = GetPart(partsID[i]);
            if (p != null && !partsUsing.Contains(p))
                partsUsing.Add(p);
        }
    }

    public void ChangeColor(int colorIndex, Color newColor)
    {
        // colorIndex must be within PaintColors. Only color paints rebuild the 1x1 sprite here.
        PaintColors[colorIndex] = newColor;
        if (IsColor)
            SetPaintSprite();
        UpdatePartsUsing();
    }

    public void ChangeGlossines(float value)
    {
        PaintGlossiness = value;
        UpdatePartsUsing();
    }

    public void ChangeMetalic(float value)
    {
        PaintMetallic = value;
        UpdatePartsUsing();
    }

    public void ChangeScale(float value) {
        PaintScale = value;
        UpdatePartsUsing();
    }

    /// <summary>
    /// Each part rereads its info and reapplies its material from it.
    /// </summary>
    public void UpdatePartsUsing() {
        foreach (Part p in partsUsing) {           
            p.SetMaterialToInfo();
        }
    }


    public void SetPaintSprite() {
        if (IsColor)
        {
            // A 1x1 swatch of Color, which is the first entry of PaintColors.
            Texture2D tex = new Texture2D(1, 1);
            tex.SetPixel(0, 0, Color);

            PaintPatternSprite = Sprite.Create(tex, new Rect(0, 0, 1, 1), Vector2.zero);
        }
        else
            PaintPatternSprite = Helpers.MixPatternTexture.INSTANCE.GetPreviewSprite();
    }



    public Color Color
    {
        get
        {
            // An empty list yields transparent black, (0,0,0,0).
            if (PaintColors.Count > 0)
                return PaintColors[0];
            return new Color(0, 0, 0, 0);
        }
    }

    public bool IsColor {
        get {
            return mPattern == null;
        }            
    }

    /// <summary>
    /// On every part, clears the paint, sets the main paint to Treated, removes PaintedPattern and
    /// reapplies the material. The partsUsing list itself is kept.
    /// </summary>
    public void ReleasePartsUsing() {
        foreach (Part p in partsUsing) {
            p.mInfo.Paint = null;            
            p.mInfo.mMainPaint = MainPaint.Treated;
            p.mInfo.RemoveExtraProp(ExtraProperty.PaintedPattern);
            p.SetMaterialToInfo();
   
        }
    }

    /// <summary>
    /// Uses the given texture as is. For pattern paints the sprite comes from the mixer's preview
    /// sprite.
    /// </summary>
    public void RealtimeTexture(Texture tex)
    {
        paintTexture = tex;
        SetPaintSprite();
        UpdatePartsUsing();
    }

    public void RegenerateTexture() {
        
        try {
            RegenerateTexture(Helpers.MixPatternTexture.INSTANCE.PreviewRenderTexture);
        }
        catch (Exception e) {
            Debug.LogError(e);
        }
    }

    public void RegenerateTexture(CustomRenderTexture mixer)
    {
        
        // ReadPixels reads from the active RenderTexture, so the mixer is made active first and
        // reset to null on both the success and failure paths.
        RenderTexture.active = mixer;
        int tw = mixer.width;
        // Square, using the mixer's width for both sides: a 512-wide mixer gives a 512x512 RGBA32
        // texture with mipmaps.
        Texture2D tex = new Texture2D(tw, tw, TextureFormat.RGBA32, true);

        try {

            mixer.Update();
            
            tex.ReadPixels(new Rect(0,0,tw,tw), 0, 0);
            byte[] rawptr = tex.GetRawTextureData();
            Color[] data = new Color[rawptr.Length / 4];
            int f = 0;
            // RGBA32 stores four bytes per pixel. Bytes 255,128,0,255 become Color32 and then
            // Color (1, ~0.502, 0, 1), which is converted to gamma space.
            for (int i = 0; i < rawptr.Length; i += 4)
            {
                Color c = new Color32(rawptr[i], rawptr[i + 1], rawptr[i + 2], rawptr[i + 3]);                        
                data[f++] = c.gamma;
            }
            tex.SetPixels(data);
            tex.Apply();
            
            RenderTexture.active = null;

        }
        catch (Exception e)
        {
            Debug.LogError(e);
            RenderTexture.active = null;
        }

        // Assigned even after a logged failure. The sprite uses a centered pivot.
        paintTexture = tex;
        PaintPatternSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f));
        UpdatePartsUsing();
    }

       

    public void AddPart(Part p)
    {
        if (partsUsing.Contains(p))
            return;

        partsUsing.Add(p);
    }

    public void RemovePart(Part p)
    {
        if (partsUsing.Contains(p))
            partsUsing.Remove(p);
    }

    /// <summary>
    /// An empty PatternName marks a full color paint.
    /// </summary>
    public override string ToString() {
        if (PatternName == "")
            return "Paint data for full color";
        return "Paint data for pat: " + PatternName;
    }


}


/// <summary>
/// Pairs an attachment with a locator position.
/// </summary>
[System.Serializable]
public class AttachmentOnCustomizationTable
{
    public Attachment attachment;
    public Vector3 attachLocator;
}
