using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

namespace Helpers
{
    /// <summary>
    /// Show intro screen in form of a video you can skip. When splash screen is active,
    /// it starts co-routine with waiting time for video. Also checks if video is over manually.
    /// Asynchronously load Player scene and main menu scene for faster load time.
    /// Player scene is loaded in background, while menu scene is just prepared for activation.
    /// </summary>
    class SplashScreen : MonoBehaviour
    {
        public VideoPlayer mVideoPlayer; //intro clip
        public GameObject FMODObject; //indifining plugin / token from FMOD, used for SetActive
        public float TimeForVideo = 6; //time to skip intro clip if needed
        public float TimeForFMOD = 2; //time the FMOD logo is shown

        Coroutine splashRoutine; //routine for changing screens, referenced to interrupt
        AsyncOperation loadPlayerAsync; //to which player scene is set
        AsyncOperation loadMenuAsync; //to which menu scene is set
        Scene activeScene; //to unload this one after loading
        /// <summary>
        /// Counts sceneLoaded callbacks after activation; once it reaches 2 both the Player and
        /// MainMenu scenes are in and the splash scene can go.
        /// </summary>
        int sceneLoadCount; //count how many scenes are loaded
        bool menuLoading; //scenes are already being activated

        void Awake()
        {
            //time before you can click to skip intro clip
            splashRoutine = StartCoroutine(WaitAndChangeScreens());

            activeScene = SceneManager.GetActiveScene();

            StartCoroutine(WaitAndPlay());
        }

        IEnumerator WaitAndPlay()
        {
            //1 frame delay just because of intro sound problem, that is playing out of sync without it, must create intro for this to work
            yield return null;

            //set video volume and play it
            mVideoPlayer.SetDirectAudioVolume(0, Settings.MASTER_VOLUME);
            mVideoPlayer.Play();

            //async scene loading
            loadPlayerAsync = SceneManager.LoadSceneAsync("Player", LoadSceneMode.Additive);
            // Activation is held back so the scene loads in the background but does not appear
            // until LoadMenu releases it.
            loadPlayerAsync.allowSceneActivation = false;

            loadMenuAsync = SceneManager.LoadSceneAsync("MainMenu", LoadSceneMode.Additive);
            loadMenuAsync.allowSceneActivation = false;
        }

        void Update()
        {
            // The null check stops a key press in the first frame, before WaitAndPlay has started
            // the loads, from calling LoadMenu on unset operations.
            if(Input.anyKey && !menuLoading && loadMenuAsync != null) //skip the intro
            {
                // Stops the timed routine so LoadMenu is not called a second time after the skip.
                StopCoroutine(splashRoutine);
                LoadMenu();
            }
        }

        IEnumerator WaitAndChangeScreens()
        {
            //first wait the time uses
            yield return new WaitForSeconds(TimeForVideo);

            //disable video intro and enable F logo
            mVideoPlayer.enabled = false;
            FMODObject.SetActive(true);

            //wait again for logo to be seen
            yield return new WaitForSeconds(TimeForFMOD);

            //enable scenes
            LoadMenu();
        }

        void LoadMenu()
        {
            // Set first so Update cannot trigger LoadMenu again on the following frames while the
            // scenes activate.
            menuLoading = true;
            // Subscribed before activation is allowed, so neither scene's sceneLoaded callback can
            // be missed.
            SceneManager.sceneLoaded += OnSceneLoaded;
            loadPlayerAsync.allowSceneActivation = true;
            loadMenuAsync.allowSceneActivation = true;
        }

        void OnSceneLoaded(Scene s, LoadSceneMode m)
        {
            sceneLoadCount++;
            // Any other additive scene that loads in this window would also be counted here.
            if(sceneLoadCount == 2)
            {
                //destroy intro clip and F logo
                SceneManager.UnloadSceneAsync(activeScene);
                // Unsubscribes so later scene loads do not run this handler again or push the
                // count past 2.
                SceneManager.sceneLoaded -= OnSceneLoaded;
            }
        }
    }
}
