// The SplashScreen scene: the intro video, then the FMOD logo, while Player and MainMenu load behind them.
using UnityEngine;
using UnityEngine.Video;

namespace Start
{
    public static partial class Scenes
    {
        private static void BuildSplashScreen()
        {
            // Helpers.SplashScreen is internal to the game's assembly.
            GameObject splash = Make.Go("SplashScreen", null, typeof(Player).Assembly.GetType("Helpers.SplashScreen"));
            VideoPlayer video = Make.Go<VideoPlayer>("Intro Video", splash.transform);
            video.clip = new VideoClip { name = "Intro", length = 6 };
            GameObject logo = Make.Go("FMOD Logo", splash.transform);
            logo.SetActive(false);
            Make.Set(splash.GetComponents<MonoBehaviour>()[0], "mVideoPlayer", video, "FMODObject", logo);
        }
    }
}
