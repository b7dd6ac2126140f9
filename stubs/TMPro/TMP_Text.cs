// Stand-in for TextMesh Pro's text components (TextMeshPro package; Unity can't run here): they keep their text
// and settings and draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal = 0, Bold = 1 }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public float fontSize = 36f;
        public TMP_FontAsset font;
        public FontStyles fontStyle;
        public bool enableAutoSizing;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        /// <summary>The text's size, estimated without a font: half the font size per character of the longest line,
        /// the font size per line.</summary>
        public Vector2 GetRenderedValues()
        {
            string[] lines = m_text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Mathf.Max(longest, line.Length);
            return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
