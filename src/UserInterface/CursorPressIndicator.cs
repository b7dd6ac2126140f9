/*
 * Fills a progress image from press progress reported by ScanRaycast.PressingEvent or by keyboard
 * key presses. The border shows only while progress is above zero. A value lasts one frame,
 * because Update draws it and then zeroes it, so presses must keep reporting for the indicator to
 * stay up. A manipulation event cancels the indicator for that frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    internal class CursorPressIndicator : MonoBehaviour
    {
        public Image mImage;
        public Image mBorderImage;
        private float lastProgress;
        private bool objectManipulated;

        private void Awake()
        {
            if (mImage == null || mBorderImage == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
            }
            ScanRaycast.PressingEvent.AddListener(OnSomethingPressed);
            ManageEvents.KeyboardKeyPressedEvent.AddListener(OnSomethingPressed);
            ManageEvents.ManipulatingAnObjectEvent.AddListener(OnObjectManipulated);
        }

        private void OnObjectManipulated() => this.objectManipulated = true;

        private void OnSomethingPressed(float f) => this.lastProgress = f;

        private void Update()
        {
            if (this.objectManipulated)
            {
                this.lastProgress = 0f;
                this.objectManipulated = false;
            }
            this.mImage.fillAmount = this.lastProgress;
            this.mBorderImage.gameObject.SetActive(this.lastProgress > 0f);
            this.lastProgress = 0f;
        }
    }
}
