// Stand-in for LordaDex's screenshot plug-in (LordaDex.Screenshot.ScreenshotManager, and the example camera
// controller that src/LordaDex/Examples names; not shipped here): Capture runs the begin and end delegates around
// writing a PNG of a blank frame (nothing is rendered) under Application.persistentDataPath.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace LordaDex.Screenshot
{
    public class ScreenshotManager : MonoBehaviour
    {
        public static Action onCaptureBeginDelegate;
        public static Action onCaptureEndDelegate;

        public string m_FolderName = "Screenshots";
        public string m_FileNamePrefix = "Screenshot";

        /// <summary>The file written by the last capture.</summary>
        public string LastCapturePath { get; private set; }

        public void Capture() => StartCoroutine(CaptureRoutine());

        private IEnumerator CaptureRoutine()
        {
            onCaptureBeginDelegate?.Invoke();
            yield return new WaitForEndOfFrame();
            try
            {
                string folder = Path.Combine(Application.persistentDataPath, m_FolderName);
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, m_FileNamePrefix + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + ".png");
                File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
                LastCapturePath = path;
            }
            finally
            {
                onCaptureEndDelegate?.Invoke();
            }
        }
    }
}

namespace LordaDex.Examples
{
    /// <summary>The example scene's player camera control; it moves nothing here.</summary>
    public class CameraController : MonoBehaviour
    {
    }
}
