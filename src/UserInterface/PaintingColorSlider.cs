/*
 * Drives one color slider of the painting UI. It draws a one-pixel-wide gradient texture behind
 * the slider, places the handle from a given color and routes slider moves to a callback. The hue
 * type uses a 360-pixel rainbow, and the alpha type uses 255 pixels of the given color with rising
 * alpha.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Workspaces;

namespace UserInterface
{
    public class PaintingColorSlider : MonoBehaviour
    {
        [SerializeField] private ColorSliderType sliderType = ColorSliderType.hue;
        [SerializeField] private Slider slider = null;
        [SerializeField] private Image image = null;

        public void SetSlider(bool refreshTexture, Color color, Action<float> onSliderMove)
        {
            // dirty hack to force the texture to be correct when changing scenes
            if (refreshTexture || image.sprite == null)
            {
                // The texture is rebuilt when asked or when no sprite exists yet.
                SetSliderTexture(color);
            }

            // The handle is set without notify, so placing it does not call onSliderMove.
            SetSliderHandle(color);

            // Listeners are replaced on each call, so only the latest callback receives moves.
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener((float value) => onSliderMove?.Invoke(value));
        }

        public void SetSliderTexture(Color color)
        {
            int textureSize = GetTextureSize;

            Color32[] colors = new Color32[textureSize];

            Texture2D texture;

            switch (sliderType)
            {
                case ColorSliderType.hue:
                    for (int i = 0; i < textureSize; i++)
                    {
                        // Pixel i gets hue i/360 at full saturation and value: pixel 0 is red, and
                        // pixel 180 has hue 0.5, which is cyan.
                        colors[i] = (Color32)Color.HSVToRGB((1f * i) / textureSize, 1, 1);
                    }
                    break;
                case ColorSliderType.alpha:
                    for (byte i = 0; i < textureSize; i++)
                    {
                        Color32 newColor = (Color32)color;
                        // Pixel i keeps the color's RGB with alpha byte i, so alpha runs from 0 to
                        // 254 along the strip.
                        newColor.a = i;
                        colors[i] = newColor;
                    }
                    break;
            }

            // The texture is one pixel wide and textureSize tall; DontSave keeps the generated
            // texture out of saved scenes.
            texture = new Texture2D(1, textureSize) { hideFlags = HideFlags.DontSave };
            // Clamp stops each end of the gradient from sampling the opposite end.
            texture.wrapMode = TextureWrapMode.Clamp;

            texture.SetPixels32(colors);
            texture.Apply();

            // The sprite covers the whole strip, with a centered pivot.
            image.sprite = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(1f, colors.Length)), Vector2.one * 0.5f);
        }

        private int GetTextureSize
        {
            get
            {
                switch (sliderType)
                {
                    case ColorSliderType.hue:
                        return 360;
                    case ColorSliderType.alpha:
                        return 255;
                }

                return 0;
            }
        }

        private void SetSliderHandle(Color color)
        {
            switch (sliderType)
            {
                case ColorSliderType.hue:
                    // The hue slider takes only the hue component, which runs from 0 to 1 (pure
                    // green gives 1/3); saturation and value are ignored.
                    Color.RGBToHSV(color, out float h, out float s, out float v);
                    slider.SetValueWithoutNotify(h);
                    break;
                case ColorSliderType.alpha:
                    slider.SetValueWithoutNotify(color.a);
                    break;
            }
        }
    }
}
