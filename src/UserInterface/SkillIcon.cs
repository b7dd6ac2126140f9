/*
 * Fills an icon with already translated text and a sprite; each Setup call overwrites both.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class SkillIcon : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI text;
        [SerializeField] Image image;

        public void Setup(string translatedText, Sprite sprite)
        {
            text.text = translatedText;
            image.sprite = sprite;
        }
    }
}
