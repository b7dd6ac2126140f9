/*
 * Plays a fade-out, hold and fade-in sequence on the attached image whenever a fade-to-black event
 * arrives, tweening the RectTransform's colour through LeanTween. An inspector toggle fires the
 * same sequence for testing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    [RequireComponent(typeof(Image), typeof(RectTransform))]
    internal class FadeToBlack : MonoBehaviour
    {
        RectTransform mRect;

        public bool DEV_TEST;
        public float TestTIme = 1f;

        private void Awake()
        {
            mRect = GetComponent<RectTransform>();
            ManageEvents.FadeToBlackEvent.AddListener(OnFTB);
        }

        private void OnDestroy()
        {
            ManageEvents.FadeToBlackEvent.RemoveListener(OnFTB);
        }
        
        private void OnFTB(float time)
        {
            Debug.Log($"Fade to black for {time} request accepted.");

            // Cancelling first lets a new request restart the sequence instead of running on top
            // of an earlier one.
            LeanTween.cancel(gameObject);

            // Three chained tweens run in turn: to opaque black over time, a hold at that same
            // colour for time/3, then to transparent over time. For time 3 that is 3 s, 1 s and 3
            // s.
            LeanTween.color(mRect, new Color(0f, 0f, 0f, 1f), time)
                .setOnComplete(() =>
                {
                    LeanTween.color(mRect, new Color(0f, 0f, 0f, 1f), time/3f)
                        .setOnComplete(() =>
                        {
                            LeanTween.color(mRect, new Color(0f, 0f, 0f, 0f), time);
                        });
                });
        }

        private void Update()
        {
            // The toggle is cleared before firing, so one tick in the inspector runs the sequence
            // once.
            if (DEV_TEST)
            {
                DEV_TEST = false;
                OnFTB(TestTIme);
            }
        }
    }
}
