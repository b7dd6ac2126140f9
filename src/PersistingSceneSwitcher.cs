using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Shooting;
using Loggly;

/// <summary>
/// Managing loading and unloading scenes.
/// </summary>
public class PersistingSceneSwitcher : MonoBehaviour
{
    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static PersistingSceneSwitcher INSTANCE;

    /// <summary>
    /// SceneManager call to load SplashScreen.
    /// </summary>
    public static readonly string SplashSceneName = "SplashScreen";
    /// <summary>
    /// SceneManager call to load Player.
    /// </summary>
    public static readonly string PlayerSceneName = "Player";
    /// <summary>
    /// SceneManager call to load MainMenu.
    /// </summary>
    public static readonly string MainMenuSceneName = "MainMenu";
    /// <summary>
    /// SceneManager call to load Workshop.
    /// </summary>
    public static readonly string WorkshopSceneName = "Workshop";
    /// <summary>
    /// SceneManager call to load ShootingRange.
    /// </summary>
    public static readonly string ShootingRangeSceneName = "ShootingRange";
    /// <summary>
    /// SceneManager call to load CQB.
    /// </summary>
    public static readonly string CQBSceneName = "CQB";

    /// <summary>
    /// All scenes that are playable.
    /// </summary>
    public static string[] PLAYABLE_SCENES = new string[] { WorkshopSceneName, ShootingRangeSceneName, CQBSceneName };
    /// <summary>
    /// All shooting scenes.
    /// </summary>
    public static string[] SHOOTING_SCENES = new string[] { ShootingRangeSceneName, CQBSceneName };

    /// <summary>
    /// Checks if workshop is loaded.
    /// </summary>
    public static bool IS_WORKSHOP_LOADED = false;

    /// <summary>
    /// Checking if shooting range is loaded.
    /// </summary>
    public static bool IS_SHOOTING_SCENE_LOADED
    {
        // Matches by name against SHOOTING_SCENES, so a scene added to that array is reported here
        // with no other change.
        get
        {
            foreach (var name in SHOOTING_SCENES)
                if (SCENE_LOADED_NAME == name)
                    return true;
            return false;
        }
    }
    /// <summary>
    /// Give which scene is loaded.
    /// </summary>
    public static Scene? SCENE_LOADED
    {
        get { return currentlyLoaded; }
    }
    /// <summary>
    /// Give loaded scene name.
    /// </summary>
    public static string SCENE_LOADED_NAME
    {
        // Returns an empty string while nothing is tracked, for example before the first load or
        // while the Player scene is the only one loaded.
        get { return currentlyLoaded != null ? currentlyLoaded.Value.name : ""; }
    }

    /// <summary>
    /// Currently loaded scene.
    /// </summary>
    private static Scene? currentlyLoaded = null;
    /// <summary>
    /// Loading time of scene.
    /// </summary>
    private static float loadTime = 0;
    /// <summary>
    /// Minimum timer when loading.
    /// </summary>
    private float minimumLoadingScreenTime = 10;
    /// <summary>
    /// Async loading.
    /// </summary>
    private AsyncOperation asyncLoading;
    /// <summary>
    /// Loading simulation.
    /// </summary>
    private float fakedLoadingProgress;
    [SerializeField]
    /// <summary>
    /// Loggly.
    /// </summary>
    private LogOutputHandler Logger;

    /// <summary>
    /// Whether the scene loaded callback is registered.
    /// </summary>
    private static bool isSet = false;

    private void Awake()
    {
        if (INSTANCE == null)
            INSTANCE = this;

        // The flag is static so the static handler is attached once per run, even when several
        // switchers run Awake.
        if (!isSet)
        {
            isSet = true;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
    }

    /// <summary>
    /// Load player scene and main menu scene.
    /// </summary>
    public void LoadPlayerAndMainMenu()
    {
        // Both loads are additive, so the Player scene stays loaded beside whichever area follows.
        SceneManager.LoadScene(PlayerSceneName, LoadSceneMode.Additive);
        SceneManager.LoadScene(MainMenuSceneName, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Upon loading the scene, manage the functions that come with it.
    /// </summary>
    /// <param name="sc">Scene loaded.</param>
    /// <param name="mode">How scene loaded.</param>
    private static void OnSceneLoaded(Scene sc, LoadSceneMode mode)
    {
        // Any scene other than the main menu closes open menus by opening the none menu type.
        if (sc.name != MainMenuSceneName)
        {
            ManageEvents.OpenMenu.Invoke(MenuType.none);
        }

        Debug.Log($"Scene loaded: {sc.name}, time: {Time.realtimeSinceStartup-loadTime}.");
        // Clearing loadTime here is what lets Load accept the next request; a load that never
        // finishes keeps every later Load call failing.
        loadTime = 0;
        IS_WORKSHOP_LOADED = false;
        // The previous area is unloaded only after the new one has arrived, so one area stays
        // visible until the swap.
        if (currentlyLoaded.HasValue)
        {
            Debug.Log("Unloading scene: " + currentlyLoaded.Value.name + ".");
            SceneManager.UnloadSceneAsync(currentlyLoaded.Value);
            currentlyLoaded = null;
        }
        if (sc.name == WorkshopSceneName)
            IS_WORKSHOP_LOADED = true;

        // The Player scene is never made active or tracked, so a later load never unloads it.
        if (sc.name == PlayerSceneName)
            return;

        SceneManager.SetActiveScene(sc);
        currentlyLoaded = sc;
        INSTANCE.asyncLoading = null;
    }

    /// <summary>
    /// Loads the scene of a selected name.
    /// </summary>
    /// <param name="sceneName">Scene name to load.</param>
    /// <returns>True if loaded, false otherwise.</returns>
    private bool Load(string sceneName)
    {
        // A nonzero loadTime means a switch is in flight; a second request is refused rather than
        // queued.
        if (loadTime != 0)
        {
            Debug.LogError("Trying to load while a scene is already loading!");
            return false;
        }
        loadTime = Time.realtimeSinceStartup;
        // Passing true to cancelAll also runs each tween's completion callback, so they finish
        // before their objects are unloaded.
        LeanTween.cancelAll(true);
        fakedLoadingProgress = 0;
        LoadingScreen.INSTANCE.ShowLoadingScreen(sceneName);
        StartCoroutine(WaitOneFrameAndLoad(sceneName));
        if (Logger != null)
            Logger.SendSceneLog(sceneName, loadTime);
        return true;
    }

    /// <summary>
    /// Waits one frame, then loads the scene while keeping the loading screen up for a minimum time.
    /// </summary>
    /// <param name="sceneName">Scene name to load.</param>
    IEnumerator WaitOneFrameAndLoad(string sceneName)
    {
        // Waiting a frame lets the loading screen shown in Load render before loading work begins.
        yield return null;
        fakedLoadingProgress = 0.05f;
        asyncLoading = null;
        asyncLoading = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        // Holding activation keeps the new scene, and so OnSceneLoaded, from running until the
        // minimum screen time has passed.
        asyncLoading.allowSceneActivation = false;
        float t = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < t + minimumLoadingScreenTime)
        {
            // Progress grows with time, not real load state: with a 10 second minimum, 4 seconds
            // in reports 0.4.
            fakedLoadingProgress = (Time.realtimeSinceStartup - t) / minimumLoadingScreenTime;
            yield return null;
        }
        fakedLoadingProgress = 1;
        // One extra frame lets a bar drawn from LoadingProgress show the full value before the
        // scene activates.
        yield return null;
        asyncLoading.allowSceneActivation = true;
    }

    /// <summary>
    /// Back to main menu, can be used in shooting range or cqb.
    /// </summary>
    /// <returns>True if loaded, false otherwise.</returns>
    public bool ExitToMainMenu()
    {
        Debug.Log("Exit to main menu");
        if (IS_SHOOTING_SCENE_LOADED)
            ShootingRange.CLEAR_SHOOTING_RANGE();
        SaveLoadManager.INSTANCE.ResetSave();
        return LoadMenu();
    }

    /// <summary>
    /// Just renamed entry for scene load.
    /// </summary>
    /// <returns>True if loaded, false otherwise.</returns>
    public bool LoadMenu()
    {
        Debug.Log("Load Main Menu.");
        return Load(MainMenuSceneName);
    }
    /// <summary>
    /// Just renamed entry for scene load.
    /// </summary>
    /// <returns>True if loaded, false otherwise.</returns>
    public bool LoadWorkshop()
    {
        Debug.Log("Load Workshop.");
        return Load(WorkshopSceneName);
    }
    /// <summary>
    /// Just renamed entry for scene load.
    /// </summary>
    /// <returns>True if loaded, false otherwise.</returns>
    public bool LoadShootingRange()
    {
        Debug.Log("Load Shooting Range.");
        return Load(ShootingRangeSceneName);
    }
    /// <summary>
    /// Just renamed entry for scene load.
    /// </summary>
    /// <returns>True if loaded, false otherwise.</returns>
    public bool LoadCQBRange()
    {
        Debug.Log("Load CQB.");
        return Load(CQBSceneName);
    }

    public void ReloadWorkshop(System.Action onFailure = null)
    {
        StartCoroutine(ReloadScene(WorkshopSceneName, onFailure));
    }

    private IEnumerator ReloadScene(string sceneName, System.Action onFailure)
    {
        if (loadTime != 0)
        {
            Debug.LogError("Trying to reload while a scene is already loading!");
            onFailure?.Invoke();
            yield break;
        }
        // The unload must finish first, because OnSceneLoaded would otherwise try to unload the
        // same scene again.
        var async = SceneManager.UnloadSceneAsync(sceneName);
        while (!async.isDone)
            yield return null;
        // Clearing the tracked scene stops OnSceneLoaded from unloading the scene that was already
        // removed.
        currentlyLoaded = null;
        if (!Load(sceneName))
            onFailure?.Invoke();
    }

    /// <summary>
    /// Give loading progress.
    /// </summary>
    public float LoadingProgress
    {
        get
        {
            return fakedLoadingProgress;
        }
    }
}
