/*
 * Combines a hue slider, an alpha slider and the square picker into one color editor. UpdatePicker
 * splits the starting color into HSV. The hue, saturation and brightness fields keep the current
 * state. Each control's callback rebuilds currentColor from them, keeps alpha, and reports it
 * through onColorUpdate, which also feeds alphaSlider.SetSliderTexture. Hue changes rebuild the
 * square's texture.
 */
using System;
using UnityEngine;

namespace UserInterface
{
    public class SquareColorPickerArea : MonoBehaviour
    {
        [SerializeField] private SquareColorPicker colorPicker;
        [SerializeField] private PaintingColorSlider hueSlider;
        [SerializeField] private PaintingColorSlider alphaSlider;

        private Action<Color> onColorUpdate;
        private Color currentColor;
        private float hue;
        private float saturation;
        private float brightness;

        /// <summary>
        /// Update square color picker values.
        /// </summary>
        /// <param name="selectedColor">Color we want on square clor picker.</param>
        /// <param name="onUpdate">We are updayting color values after slider are reload.</param>
        public void UpdatePicker(Color selectedColor, Action<Color> onUpdate)
        {
            currentColor = selectedColor;
            onColorUpdate = onUpdate;
            // onColorUpdate is replaced before the alpha slider is added, so repeated calls do not
            // stack handlers.
            onColorUpdate += alphaSlider.SetSliderTexture;

            // RGBToHSV ignores alpha; the alpha stays in currentColor.
            Color.RGBToHSV(currentColor, out hue, out saturation, out brightness);

            hueSlider.SetSlider(false, selectedColor, UpdateHue);
            alphaSlider.SetSlider(true, selectedColor, UpdateAplha);
            colorPicker.SetPicker(UpdateColor, hue, saturation, brightness);
        }

        private void UpdateHue(float value)
        {
            hue = value;
            // HSVToRGB returns an opaque color, so the current alpha is restored after it.
            float alpha = currentColor.a;
            currentColor = Color.HSVToRGB(hue, saturation, brightness);
            currentColor.a = alpha;
            onColorUpdate?.Invoke(currentColor);
            // The square is rebuilt for the new hue so it shows saturation and brightness for that
            // hue.
            colorPicker.RegenerateColorPicker(value);
        }

        private void UpdateAplha(float value)
        {
            currentColor.a = value;
            onColorUpdate?.Invoke(currentColor);
        }

        private void UpdateColor(float saturation, float brightness)
        {
            // Stored so that a later hue change reuses the square's current values.
            this.saturation = saturation;
            this.brightness = brightness;
            float alpha = currentColor.a;
            currentColor = Color.HSVToRGB(hue, saturation, brightness);
            currentColor.a = alpha;
            onColorUpdate?.Invoke(currentColor);
        }
    }
}
