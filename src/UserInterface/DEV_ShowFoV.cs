/*
 * Shows a camera's current field of view on the attached Text and rewrites it every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    [RequireComponent(typeof(Text))]
    internal class DEV_ShowFoV : MonoBehaviour
    {
        public Camera mCam;       

        private Text mText;

        private void Awake()
        {
            mText = GetComponent<Text>();

            // An unassigned camera falls back to the scene's main camera, which is looked up once
            // here.
            if (mCam == null)
            {
                mCam = Camera.main;
            }
        }

        private void Update()
        {
            mText.text = $"Current Field of View: {mCam.fieldOfView}";
        }
    }
}
