/*
 * Provides a square saturation/brightness picker. The image is a 128x128 texture built for one
 * hue, with saturation along X and brightness along Y. The handle is placed by collapsing its
 * anchors onto the normalized values. Pointer down and drag turn the cursor into a position inside
 * handleContainerRect and set the normalized values. Those pass through SetX/SetY, which clamp,
 * move the handle and raise onValueChanged with both values. SetPicker is the entry point: it
 * rebuilds the texture, sets values without callbacks, then puts its single callback in place of
 * earlier listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UserInterface
{
    public class SquareColorPicker : MonoBehaviour, IDragHandler, IEventSystemHandler, IPointerDownHandler
    {
        [SerializeField] private Image pickerImage;

        [SerializeField] private RectTransform handleRect;
        [SerializeField] private RectTransform handleContainerRect;

        /// <summary>
        /// Marks the handle's anchors as driven by this component. It is cleared before each handle
        /// update and on disable.
        /// </summary>
        private DrivenRectTransformTracker tracker;

        /// <summary>
        /// The range is 0 to 1 and is never changed here, so normalized and raw values are equal.
        /// </summary>
        private float maxValue = 1f;
        private float minValue = 0f;

        private float valueX = 1f;
        private float valueY = 1f;

        private Vector2 offset = Vector2.zero;

        public float ValueX
        {
            get
            {
                return valueX;
            }
            set
            {
                SetX(value);
            }
        }

        public float ValueY
        {
            get
            {
                return valueY;
            }
            set
            {
                SetY(value);
            }
        }

        public float NormalizedValueX
        {
            get
            {
                // An empty range returns 0 instead of calling InverseLerp.
                if (Mathf.Approximately(minValue, maxValue))
                {
                    return 0f;
                }

                return Mathf.InverseLerp(minValue, maxValue, ValueX);
            }
            set
            {
                ValueX = Mathf.Lerp(minValue, maxValue, value);
            }
        }

        public float NormalizedValueY
        {
            get
            {
                if (Mathf.Approximately(minValue, maxValue))
                {
                    return 0f;
                }

                return Mathf.InverseLerp(minValue, maxValue, ValueY);
            }
            set
            {
                ValueY = Mathf.Lerp(minValue, maxValue, value);
            }
        }

        public SquareColorPickerEvent onValueChanged = new SquareColorPickerEvent();
        public class SquareColorPickerEvent : UnityEvent<float, float> { }

        public void SetPicker(System.Action<float, float> onUpdate, float hue, float saturation, float brightness)
        {
            RegenerateColorPicker(hue);
            // Values are set without a callback, so the previous listener does not fire for the
            // new color. UpdateVisuals runs explicitly because SetX and SetY return early when the
            // value is unchanged.
            SetX(saturation, false);
            SetY(brightness, false);
            UpdateVisuals();

            // Only listeners added with AddListener are removed, so repeated SetPicker calls leave
            // one runtime callback.
            onValueChanged.RemoveAllListeners();
            onValueChanged.AddListener((float sat, float br) =>
            {
                onUpdate?.Invoke(sat, br);
            });
        }

        private void OnDisable()
        {
            tracker.Clear();
        }

        float ClampValue(float input)
        {
            return Mathf.Clamp(input, minValue, maxValue);
        }

        void SetX(float input)
        {
            SetX(input, true);
        }

        void SetX(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);

            // An exact match skips the handle update and the callback.
            if (valueX.Equals(newValue))
                return;

            valueX = newValue;
            UpdateVisuals();
            // Reports the new X with the current Y. A drag that changes both axes therefore raises
            // the event twice, once from each setter.
            if (sendCallback) onValueChanged.Invoke(newValue, ValueY);
        }

        void SetY(float input)
        {
            SetY(input, true);
        }

        void SetY(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);

            if (valueY.Equals(newValue))
                return;

            valueY = newValue;
            UpdateVisuals();
            if (sendCallback) onValueChanged.Invoke(ValueX, newValue);
        }

        private void UpdateVisuals()
        {
            // Clears earlier driven properties before adding the anchors again.
            tracker.Clear();

            if (handleContainerRect != null)
            {
                tracker.Add(this, handleRect, DrivenTransformProperties.Anchors);
                Vector2 anchorMin = Vector2.zero;
                Vector2 anchorMax = Vector2.one;
                // Equal min and max collapse the anchors to one point. For example, X=0.25 and
                // Y=0.8 anchor the handle at 25% of the width and 80% of the height.
                anchorMin[0] = anchorMax[0] = (NormalizedValueX);
                anchorMin[1] = anchorMax[1] = (NormalizedValueY);
                handleRect.anchorMin = anchorMin;
                handleRect.anchorMax = anchorMax;
            }
        }

        private void UpdateDrag(PointerEventData eventData, Camera cam)
        {
            RectTransform clickRect = handleContainerRect;
            // A zero width would make the X division meaningless, so no update happens then.
            if (clickRect != null && clickRect.rect.size[0] > 0)
            {
                Vector2 localCursor;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, cam, out localCursor))
                    return;
                // rect.position is the bottom-left corner relative to the pivot. Subtracting it
                // measures the cursor from that corner. In a centered 200×200 rect, the local
                // point (50, -20) becomes (150, 80), which gives 0.75 and 0.4 below.
                localCursor -= clickRect.rect.position;

                NormalizedValueX = Mathf.Clamp01((localCursor - offset)[0] / clickRect.rect.size[0]);
                NormalizedValueY = Mathf.Clamp01((localCursor - offset)[1] / clickRect.rect.size[1]);
            }
        }

        private bool MayDrag(PointerEventData eventData)
        {
            // Only the left mouse button moves the handle.
            return eventData.button == PointerEventData.InputButton.Left;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
                return;

            // A press on the handle stores the press point inside the handle as offset and does
            // not move the handle. A press elsewhere jumps the handle to the cursor with a zero
            // offset.
            offset = Vector2.zero;
            if (handleContainerRect != null && RectTransformUtility.RectangleContainsScreenPoint(handleRect, eventData.position, eventData.enterEventCamera))
            {
                Vector2 localMousePos;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(handleRect, eventData.position, eventData.pressEventCamera, out localMousePos))
                {
                    offset = localMousePos;
                }
                offset.y = -offset.y;
            }
            else
            {
                UpdateDrag(eventData, eventData.pressEventCamera);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData))
                return;

            UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public void RegenerateColorPicker(float hue)
        {
            int width = 128;
            int height = 128;

            // A new texture is created on every call, including every hue change.
            Texture2D tex = new Texture2D(width, height) { hideFlags = HideFlags.DontSave };
            tex.wrapMode = TextureWrapMode.Clamp;

            // Column x has saturation x/128 and row y has brightness y/128. For example, x=64
            // gives 0.5, and the last column reaches 127/128, not 1.
            for (int x = 0; x < width; x++)
            {
                Color[] col = new Color[height];
                for (int y = 0; y < height; y++)
                {
                    col[y] = Color.HSVToRGB(hue, ((float)x / width), ((float)y / height));
                }
                // Writes one column of height pixels at a time.
                tex.SetPixels(x, 0, 1, height, col);
            }
            tex.Apply();
            // The sprite covers the whole texture with its pivot at the center.
            pickerImage.sprite = Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(width, height)), Vector2.one * 0.5f);
        }
    }
}
