using UnityEngine;
using UnityEngine.UI;

namespace Misc {
    #pragma warning disable 0108
    public class FPSCounterLogger : MonoBehaviour {
        //   Measuring: https://docs.unity3d.com/Manual/PlatformSpecific-Profiling-in-Unity-Android.html
        //  1) Create an empty object in the scene within the object-based system of Unity, e.g. "Console" or "General".
        //  2) Attach this script to it.
        //  3) Create a UI Text element. With a nice big size.
        //  4) Attach that UI Text as Display Text in the scripts inspector.
        //  --> you have an FPS meter overlay.

        public Text DisplayText; // Attach Text component here

         /// <summary>
         /// Frames are counted over this many seconds: 30 frames in 0.5 s show 60 FPS.
         /// </summary>
         float fpsMeasurePeriod = 0.5f; // Change this to modify how quickly the update times are
        string display = "{0} FPS"; // Text to display
        private int m_FpsAccumulator = 0; // Accumulate frames
        private float m_FpsNextPeriod = 0;
        private int m_CurrentFps;



        private float avgTimer = 0; // Average will be saved in LogOutputHandler
        private float avgValue = 0;
        float avgDelay = 60; // Every x seconds

        private int sendLogCooldown = -1;
        private int sendLogWait = 15; // Send log every x seconds

        private void Start() {
            m_FpsNextPeriod = Time.realtimeSinceStartup + fpsMeasurePeriod;
        }

        void Update() {
            // Measure average frames per second
            m_FpsAccumulator++;
            if (Time.realtimeSinceStartup > m_FpsNextPeriod) {
                m_CurrentFps = (int)(m_FpsAccumulator / fpsMeasurePeriod);
                m_FpsAccumulator = 0;
                // Adds the period rather than resetting from now, so late frames do not push the
                // windows out.
                m_FpsNextPeriod += fpsMeasurePeriod;
                

                if(DisplayText) {
                    DisplayText.text = string.Format(display, m_CurrentFps);
                }
            }

            avgTimer += Time.deltaTime;
            // Weights each frame's FPS by its duration, so the average is over time, not frames.
            avgValue += Time.deltaTime * m_CurrentFps;

            if (avgTimer > avgDelay) {
                float avg = avgValue / avgTimer;
                int val;
                // Buckets the minute average to tens: 45 sends 40, 58.9 sends 50, 69 and above
                // send 70.
                if (avg < 19) {
                    val = 10;
                }else if (avg < 29) {
                    val = 20;
                } else if (avg < 39) {
                    val = 30;
                } else if (avg < 49) {
                    val = 40;
                } else if (avg < 59) {
                    val = 50;
                } else if (avg < 69) {
                    val = 60;
                } else {
                    val = 70;
                }

                // The cooldown counts minute windows, not seconds: one send, then fifteen skipped,
                // so about every 16 minutes; the first goes out after the first minute.
                if (sendLogCooldown < 0) {
                    sendLogCooldown += sendLogWait;
                    Loggly.LogOutputHandler.TRY_SEND_FPS(val, PersistingSceneSwitcher.SCENE_LOADED_NAME);
                }
                --sendLogCooldown;

                avgTimer = 0;
                avgValue = 0;
            }
        }
    }
}
