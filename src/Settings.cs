/*
 * Keeps player options as static wrappers, each caching one PlayerPrefs entry. The entry is read
 * when the wrapper is constructed and written back on every set. Each wrapper adds itself to a
 * shared list, so RESET_ALL can wipe PlayerPrefs and restore every default, firing each wrapper's
 * change event. The uppercase properties give plain typed access. Code that must react to changes
 * subscribes on the underscore-suffixed wrapper fields. SET_QUALITY_SETTINGS and SET_SETTINGS turn
 * stored indices into Unity quality and frame-rate values through the lookup lists, so those
 * indices must stay within the list lengths.
 */
using System.Collections.Generic;
using UnityEngine;
using static ManageEvents;
using UnityEngine.Events;

public static class Settings
{
    /// <summary>
    /// Indexed by ANTI_ALIASING in SET_QUALITY_SETTINGS. The stored setting is a position in this
    /// list, not a sample count: the default index 2 yields 4 samples, and valid indices are 0 to
    /// 3.
    /// </summary>
    public readonly static List<int> antiAliasingValues = new List<int> { 0, 2, 4, 8 };
    /// <summary>
    /// Indexed by LOD_BIAS in SET_QUALITY_SETTINGS. The default index 5 selects 2.0 and index 0
    /// selects 0.3. An index above 5 throws ArgumentOutOfRangeException from the lookup.
    /// </summary>
    public readonly static List<float> biasValues = new List<float> { 0.3f, 0.4f, 0.7f, 1.0f, 1.5f, 2.0f };
    /// <summary>
    /// Indexed by MAX_FPS in SET_SETTINGS. The default index 2 gives a 60 fps target, while index 0
    /// gives -1, which Unity treats as the platform's default frame rate.
    /// </summary>
    public readonly static List<int> maxFPSValues = new List<int> { -1, 30, 60, 90, 120 };
    /// <summary>
    /// Highest TEXTURE_QUALITY index. SET_QUALITY_SETTINGS subtracts the setting from it, so a
    /// higher setting gives a lower texture limit.
    /// </summary>
    public readonly static int maxTextureQualityIndex = 3;

    /// <summary>
    /// Filled by every wrapper constructor. It must stay declared above the wrapper fields: static
    /// field initializers run in textual order, so a wrapper created earlier would add to a list
    /// that is still null.
    /// </summary>
    private static List<ValueWrapper> ALL_VALUES = new List<ValueWrapper>();

    /// <summary>
    /// Each wrapper below reads its PlayerPrefs key in its constructor, during static
    /// initialization of Settings, before any wrapper is first used.
    /// </summary>
    public static FloatWrapper MASTER_VOLUME_ = new FloatWrapper("MasterVolume", 1);
    /// <summary>
    /// Volume of the louder sounds
    /// </summary>
    public static FloatWrapper SOUNDS_VOLUME_ = new FloatWrapper("SoundsVolume", 1);
    public static FloatWrapper MUSIC_VOLUME_ = new FloatWrapper("MusicVolume", 1f / 2);
    public static FloatWrapper FOOTSTEPS_VOLUME_ = new FloatWrapper("FootstepsVolume", 1);
    public static FloatWrapper ENVIRONMENT_VOLUME_ = new FloatWrapper("EnvironmentMusicVolume", 0.65f);
    public static IntWrapper SPEAKER_SETUP_ = new IntWrapper("SpeakerSetup", 0);
    public static FloatWrapper MOUSE_SENSITIVITY_ = new FloatWrapper("MouseSensitivity", 0.5f);
    public static FloatWrapper ZOOM_SPEED_ = new FloatWrapper("ZoomSpeed", 0.5f);
    /// <summary>
    /// Default cursor size multiplier
    /// </summary>
    public static FloatWrapper CURSOR_SIZE_ = new FloatWrapper("CursorSize", 1.0f);
    /// <summary>
    /// Whether or not camera easing is wished by the player, effects mainly strength of easing
    /// </summary>
    public static IntWrapper CAMERA_EASING_ = new IntWrapper("CameraEasing", 1);
    /// <summary>
    /// Mode of data gathering. 
    /// </summary>
    public static IntWrapper SEND_DATA_ = new IntWrapper("SendData", 1);
    public static IntWrapper RESOLUTION_ = new IntWrapper("Resolution", 100);//index of the resolition in Screen.resolutions list
    public static IntWrapper SCREEN_ = new IntWrapper("Screen", 0);//index of the screen in Display.displays list that the game lanuches on
    public static IntWrapper DISPLAY_MODE_ = new IntWrapper("DisplayMode", 1);//e.g. exclusive fullscreen, fullscreen, windowed
    public static IntWrapper V_SYNC_ = new IntWrapper("VSync", 0);
    public static IntWrapper MAX_FPS_ = new IntWrapper("MaxFPS", 2);
    public static IntWrapper BLOOM_ = new IntWrapper("Bloom", 1);
    public static IntWrapper MOTION_BLUR_ = new IntWrapper("MotionBlur", 1);
    public static IntWrapper CHROMATIC_ABERRATION_ = new IntWrapper("ChromaticAberration", 1);
    public static IntWrapper FILM_GRAIN_ = new IntWrapper("FilmGrain", 1);
    public static IntWrapper VIGNETTE_ = new IntWrapper("Vignette", 1);
    public static IntWrapper DEPTH_OF_FIELD_ = new IntWrapper("DepthOfField", 1);
    public static FloatWrapper FIELD_OF_VIEW_ = new FloatWrapper("FieldOfView", 60);
    public static IntWrapper QUALITY_ = new IntWrapper("Quality", 5);
    public static IntWrapper TEXTURE_QUALITY_ = new IntWrapper("TextureQUality", 3);
    public static IntWrapper LEVEL_TEXTURE_QUALITY_ = new IntWrapper("LevelTextureQUality", 3);
    public static IntWrapper ANTI_ALIASING_ = new IntWrapper("AntiAliasing", 2);
    public static IntWrapper ANTI_ALIASING_SAMPLING_ = new IntWrapper("AntiAliasingSampling", 1);
    public static IntWrapper LEVEL_ANTI_ALIASING_ = new IntWrapper("LevelAntiAliasing", 3);
    public static IntWrapper SHADOWS_ = new IntWrapper("Shadows", 4);
    public static IntWrapper LEVEL_SHADOWS_QUALITY_ = new IntWrapper("LevelShadowsQuality", 2);
    public static IntWrapper LEVEL_SHADOWS_RESOLUTION_ = new IntWrapper("LevelShadowsResolution", 3);
    public static IntWrapper LOD_BIAS_ = new IntWrapper("LodBias", 5);
    public static IntWrapper LEVEL_LOD_BIAS_ = new IntWrapper("LevelLodBias", 5);
    
    public static IntWrapper INVERT_MOUSE_X_ = new IntWrapper("InvertMouseX", 0);
    public static IntWrapper INVERT_MOUSE_Y_ = new IntWrapper("InvertMouseY", 0);
    public static BoolWrapper TUT_ENABLED_ = new BoolWrapper("Tut", true);
    public static FloatWrapper WALKS_SPEED_ = new FloatWrapper("Ws", 0.5f);
    public static BoolWrapper PAN_SNAP_ENABLED_ = new BoolWrapper("Pse", false);
    public static BoolWrapper PAN_SCREEN_EDGE_ = new BoolWrapper("Ps", false);

    /// <summary>
    /// Plain static flag with no PlayerPrefs key. It is not saved between runs, is not in
    /// ALL_VALUES, and RESET_ALL leaves it unchanged.
    /// </summary>
    private static bool DEV_StraightToShootingRange = false;
    public static FloatWrapper PART_ZOOM_ = new FloatWrapper("Pz", 200);
    public static FloatWrapper FOCUS_ZOOM_SPEED_ = new FloatWrapper("FocusZoomSpeed", 1f);
    public static FloatWrapper FOCUS_MOVE_SPEED_ = new FloatWrapper("FocusMoveSpeed", 15f);
    /// <summary>
    /// Whether or not camera easing is wished by the player, effects mainly strength of easing
    /// </summary>
    public static BoolWrapper CAMERA_EASING_ALLOWED_ = new BoolWrapper("Ce", false);
    public static BoolWrapper ENABLE_BOXES_ = new BoolWrapper("Box", false);
    public static BoolWrapper FULL_SCREEN_ = new BoolWrapper("FullScr", true);
    /// <summary>
    /// StringWrapper.GetValue returns only the cached value, so a value written straight to
    /// PlayerPrefs under this key is not picked up by GetValue.
    /// </summary>
    public static StringWrapper LAST_PLAYER_ = new StringWrapper("LastPl", "Player");
    public static BoolWrapper ENABLE_POST_PROCESS_ = new BoolWrapper("PostProc", true);
    public static BoolWrapper REQUIRE_PART_ACCESS_ = new BoolWrapper("ReqPartAccess", true);
    public static BoolWrapper IS_EXPLOADED_MODE_ENABLED_ = new BoolWrapper("IsExploadedMode", false);
    public static BoolWrapper CAMERA_FOLLOW_ = new BoolWrapper("CameraFollow", false);
    public static BoolWrapper CAMERA_AUTOZOOM_ = new BoolWrapper("CameraAutozoom", true);
    public static BoolWrapper IS_DEVELOPER_ = new BoolWrapper("IsDeveloper", false);
    public static IntWrapper PAINTING_QUALITY_ = new IntWrapper("PaintingQuality", 1);
    public static IntWrapper FORCE_UI_AR_ = new IntWrapper("ForceUIAR", 0);
    public static IntWrapper HEAD_BOB_ = new IntWrapper("HeadBob", 1);
    public static IntWrapper REMOVE_SAFETY_ = new IntWrapper("RemovSafety", 1);
    public static IntWrapper LANGUAGE_ = new IntWrapper("Language", -1);
    public static BoolWrapper ENABLE_LOG_TO_FILE_ = new BoolWrapper("LogFile", false);

    /// <summary>
    /// SetValue only stores a value and raises its event, so new graphics indices reach
    /// QualitySettings only when this runs or when a listener applies them.
    /// </summary>
    public static void SET_QUALITY_SETTINGS()
    {
        // The texture limit counts resolution halvings. TEXTURE_QUALITY 3 gives a limit of 0 (full
        // size), and 1 gives 2 (quarter size). Keeping the setting within 0 to 3 keeps the limit
        // within 0 to 3.
        QualitySettings.masterTextureLimit = maxTextureQualityIndex - TEXTURE_QUALITY;
        QualitySettings.antiAliasing = antiAliasingValues[ANTI_ALIASING];
        // SHADOWS packs on/off and resolution into one index. 0 disables shadows. Any other value
        // enables all shadows with resolution SHADOWS - 1, so the default 4 maps to
        // ShadowResolution 3 (VeryHigh) and 1 maps to 0 (Low).
        QualitySettings.shadows = SHADOWS == 0 ? ShadowQuality.Disable : ShadowQuality.All;
        // When SHADOWS is 0, resolution is set to 0, so the cast never receives 0 - 1 = -1.
        QualitySettings.shadowResolution = (ShadowResolution)(SHADOWS == 0 ? 0 : SHADOWS - 1);
        QualitySettings.lodBias = biasValues[LOD_BIAS];
    }

    public static void SET_SETTINGS()
    {
        // Example: MAX_FPS 4 looks up maxFPSValues[4] and caps the frame rate at 120.
        Application.targetFrameRate = maxFPSValues[MAX_FPS];
        // Each call adds one more listener, so calling SET_SETTINGS twice makes RESET_SEARCH_NAMES
        // run twice per LANGUAGE_ change. callImmediately is not set, so the listener first runs
        // on the next LANGUAGE_ SetValue, including the one made by RESET_ALL.
        LANGUAGE_.Subscribe(Template.RESET_SEARCH_NAMES);
    }

    /// <summary>
    /// Each property forwards to its wrapper. Getters use the wrapper's cache and PlayerPrefs
    /// re-read rule; setters persist at once and notify that wrapper's listeners. The properties
    /// expose no events, so change notifications come only from the underscore-suffixed fields.
    /// </summary>
    public static float MASTER_VOLUME { get { return MASTER_VOLUME_.GetValue(); } set { MASTER_VOLUME_.SetValue(value); } }
    public static float SOUNDS_VOLUME { get { return SOUNDS_VOLUME_.GetValue(); } set { SOUNDS_VOLUME_.SetValue(value); } }
    public static float MUSIC_VOLUME { get { return MUSIC_VOLUME_.GetValue();  } set { MUSIC_VOLUME_.SetValue(value); } }
    public static float FOOTSTEPS_VOLUME { get { return FOOTSTEPS_VOLUME_.GetValue(); } set { FOOTSTEPS_VOLUME_.SetValue(value); } }
    public static float ENVIRONMENT_VOLUME { get { return ENVIRONMENT_VOLUME_.GetValue(); } set { ENVIRONMENT_VOLUME_.SetValue(value); } }
    public static int SPEAKER_SETUP { get { return SPEAKER_SETUP_.GetValue(); } set { SPEAKER_SETUP_.SetValue(value); } }
    public static float MOUSE_SENSITIVITY { get { return MOUSE_SENSITIVITY_.GetValue(); } set { MOUSE_SENSITIVITY_.SetValue(value); } }
    public static float ZOOM_SPEED { get { return ZOOM_SPEED_.GetValue(); } set { ZOOM_SPEED_.SetValue(value); } }
    public static float CURSOR_SIZE { get { return CURSOR_SIZE_.GetValue(); } set { CURSOR_SIZE_.SetValue(value); } }
    public static int CAMERA_EASING { get { return CAMERA_EASING_.GetValue(); } set { CAMERA_EASING_.SetValue(value); } }
    public static int SEND_DATA { get { return SEND_DATA_.GetValue(); } set { SEND_DATA_.SetValue(value); } }
    public static int RESOLUTION { get { return RESOLUTION_.GetValue(); } set { RESOLUTION_.SetValue(value); } }
    public static int SCREEN { get { return SCREEN_.GetValue(); } set { SCREEN_.SetValue(value); } }
    public static int DISPLAY_MODE { get { return DISPLAY_MODE_.GetValue(); } set { DISPLAY_MODE_.SetValue(value); } }
    public static int V_SYNC { get { return V_SYNC_.GetValue(); } set { V_SYNC_.SetValue(value); } }
    public static int MAX_FPS { get { return MAX_FPS_.GetValue(); } set { MAX_FPS_.SetValue(value); } }
    public static int BLOOM { get { return BLOOM_.GetValue(); } set { BLOOM_.SetValue(value); } }
    public static int MOTION_BLUR { get { return MOTION_BLUR_.GetValue(); } set { MOTION_BLUR_.SetValue(value); } }
    public static int CHROMATIC_ABERRATION { get { return CHROMATIC_ABERRATION_.GetValue(); } set { CHROMATIC_ABERRATION_.SetValue(value); } }
    public static int FILM_GRAIN { get { return FILM_GRAIN_.GetValue(); } set { FILM_GRAIN_.SetValue(value); } }
    public static int VIGNETTE { get { return VIGNETTE_.GetValue(); } set { VIGNETTE_.SetValue(value); } }
    public static int DEPTH_OF_FIELD { get { return DEPTH_OF_FIELD_.GetValue(); } set { DEPTH_OF_FIELD_.SetValue(value); } }
    public static float FIELD_OF_VIEW { get { return FIELD_OF_VIEW_.GetValue();  } set { FIELD_OF_VIEW_.SetValue(value); } }
    public static int QUALITY { get { return QUALITY_.GetValue(); } set { QUALITY_.SetValue(value); } }
    public static int TEXTURE_QUALITY { get { return TEXTURE_QUALITY_.GetValue(); } set { TEXTURE_QUALITY_.SetValue(value); } }
    public static int LEVEL_TEXTURE_QUALITY { get { return LEVEL_TEXTURE_QUALITY_.GetValue(); } set { LEVEL_TEXTURE_QUALITY_.SetValue(value); } }
    public static int ANTI_ALIASING { get { return ANTI_ALIASING_.GetValue(); } set { ANTI_ALIASING_.SetValue(value); } }
    public static int ANTI_ALIASING_SAMPLING { get { return ANTI_ALIASING_SAMPLING_.GetValue(); } set { ANTI_ALIASING_SAMPLING_.SetValue(value); } }
    public static int LEVEL_ANTI_ALIASING { get { return LEVEL_ANTI_ALIASING_.GetValue(); } set { LEVEL_ANTI_ALIASING_.SetValue(value); } }
    public static int SHADOWS { get { return SHADOWS_.GetValue(); } set { SHADOWS_.SetValue(value); } }
    public static int LEVEL_SHADOWS_QUALITY { get { return LEVEL_SHADOWS_QUALITY_.GetValue(); } set { LEVEL_SHADOWS_QUALITY_.SetValue(value); } }
    public static int LEVEL_SHADOWS_RESOLUTION { get { return LEVEL_SHADOWS_RESOLUTION_.GetValue(); } set { LEVEL_SHADOWS_RESOLUTION_.SetValue(value); } }
    public static int LOD_BIAS { get { return LOD_BIAS_.GetValue(); } set { LOD_BIAS_.SetValue(value); } }
    public static int LEVEL_LOD_BIAS { get { return LEVEL_LOD_BIAS_.GetValue(); } set { LEVEL_LOD_BIAS_.SetValue(value); } }
    public static int INVERT_MOUSE_X { get { return INVERT_MOUSE_X_.GetValue(); } set { INVERT_MOUSE_X_.SetValue(value); } }
    public static int INVERT_MOUSE_Y { get { return INVERT_MOUSE_Y_.GetValue(); } set { INVERT_MOUSE_Y_.SetValue(value); } }
    public static bool TUTORIAL_ENABLED { get { return TUT_ENABLED_.GetValue(); }set { TUT_ENABLED_.SetValue(value); } }
    public static float WALK_SPEED { get { return WALKS_SPEED_.GetValue();  } set { WALKS_SPEED_.SetValue(value); } }
    public static bool PAN_SNAPPING_ENABLED { get { return PAN_SNAP_ENABLED_.GetValue(); } set { PAN_SNAP_ENABLED_.SetValue(value); } }
    public static bool PAN_SCREEN_EDGE { get { return PAN_SCREEN_EDGE_.GetValue(); } set { PAN_SCREEN_EDGE_.SetValue(value); } }
    public static bool DEV_STRAIGHT_TO_SHOOTING_RANGE { get { return DEV_StraightToShootingRange; } set { DEV_StraightToShootingRange = value; } }
    public static float PART_ZOOM { get { return PART_ZOOM_.GetValue(); } set { PART_ZOOM_.SetValue(value); } }
    public static float FOCUS_ZOOM_SPEED { get { return FOCUS_ZOOM_SPEED_.GetValue(); } set { FOCUS_ZOOM_SPEED_.SetValue(value); } }
    public static float FOCUS_MOVE_SPEED { get { return FOCUS_MOVE_SPEED_.GetValue(); } set { FOCUS_MOVE_SPEED_.SetValue(value); } }
    public static bool CAMERA_EASING_ALLOWED { get { return CAMERA_EASING_ALLOWED_.GetValue(); } set { CAMERA_EASING_ALLOWED_.SetValue(value); } }
    public static bool ENABLE_BOXES { get { return ENABLE_BOXES_.GetValue(); } set { ENABLE_BOXES_.SetValue(value); } }
    public static bool FULL_SCREEN { get { return FULL_SCREEN_.GetValue(); } set { FULL_SCREEN_.SetValue(value); } }
    public static string LAST_PLAYER { get { return LAST_PLAYER_.GetValue(); } set { LAST_PLAYER_.SetValue(value); } }
    public static bool ENABLE_POST_PROCESS { get { return ENABLE_POST_PROCESS_.GetValue(); } set { ENABLE_POST_PROCESS_.SetValue(value); } }
    public static bool REQUIRE_PART_ACCESS { get { return REQUIRE_PART_ACCESS_.GetValue(); } set { REQUIRE_PART_ACCESS_.SetValue(value); } }
    public static bool IS_EXPLOADED_MODE_ENABLED { get { return IS_EXPLOADED_MODE_ENABLED_.GetValue(); } set { IS_EXPLOADED_MODE_ENABLED_.SetValue(value); } }
    public static bool CAMERA_FOLLOW { get { return CAMERA_FOLLOW_.GetValue(); } set { CAMERA_FOLLOW_.SetValue(value); } }
    public static bool CAMERA_AUTOZOOM { get { return CAMERA_AUTOZOOM_.GetValue(); } set { CAMERA_AUTOZOOM_.SetValue(value); } }
    public static bool IS_DEVELOPER { get { return IS_DEVELOPER_.GetValue(); } set { IS_DEVELOPER_.SetValue(value); } }
    public static int PAINTING_QUALITY { get { return PAINTING_QUALITY_.GetValue(); } set { PAINTING_QUALITY_.SetValue(value); } }
    public static int FORCE_UI_AR { get { return FORCE_UI_AR_.GetValue(); } set { FORCE_UI_AR_.SetValue(value); } }
    public static int HEAD_BOB { get { return HEAD_BOB_.GetValue(); } set { HEAD_BOB_.SetValue(value); } }
    public static int REMOVE_SAFETY { get { return REMOVE_SAFETY_.GetValue(); } set { REMOVE_SAFETY_.SetValue(value); } }

    /// <summary>
    /// Deletes every PlayerPrefs key, including keys not owned by Settings, then restores each
    /// registered wrapper to its default. Reset goes through SetValue, so each default is written
    /// back to PlayerPrefs and each wrapper's OnValueChanged fires once, in registration order.
    /// </summary>
    public static void RESET_ALL()
    {
        Debug.LogWarning("Clearing all PlayerPrefs!");
        // This must come before the loop, because clearing afterwards would erase the defaults the
        // wrappers have just written.
        PlayerPrefs.DeleteAll();
        foreach (ValueWrapper valueWrapper in ALL_VALUES)
            valueWrapper.Reset();
    }

    /// <summary>
    /// Common handle that lets ALL_VALUES hold wrappers of every value type. RESET_ALL needs only
    /// Reset from them.
    /// </summary>
    public interface ValueWrapper
    {
        /// <summary>
        /// Sets the setting to its original value
        /// </summary>
        void Reset();
    }

    /// <summary>
    /// Caches one bool PlayerPrefs entry, stored as the int 1 for true and 0 for false.
    /// </summary>
    public class BoolWrapper : ValueWrapper
    {
        /// <summary>
        /// Public, so listeners can also be added directly, without Subscribe's optional immediate
        /// call.
        /// </summary>
        public BoolEvent OnValueChanged = new BoolEvent();
        private bool  val;
        /// <summary>
        /// Default given to the constructor. It is used by Reset and by GetValue's decision to
        /// re-read PlayerPrefs.
        /// </summary>
        private bool originalValue;
        protected string prefsString;

        /// <summary>
        /// Constructor for boolWrapper
        /// </summary>
        /// <param name="prefs">string name of PlayerPref setting</param>
        /// <param name="defaultVal">the default value of setting</param>
        public BoolWrapper(string prefs, bool defaultVal = false)
        {
            originalValue = defaultVal;
            prefsString = prefs;
            // The fallback is 1 for a true default and -1 for a false one. Only exactly 1 reads as
            // true, so a missing key yields the default and any stored value other than 1 yields
            // false.
            int valInt = -1;
            if (defaultVal)
                valInt = 1;
            val = PlayerPrefs.GetInt(prefs, valInt) == 1;
            // Registers for RESET_ALL. Nothing here removes entries, so every wrapper constructed
            // stays in ALL_VALUES.
            ALL_VALUES.Add(this);
        }

        /// <summary>
        /// Goes through SetValue, so a reset also persists the default and fires OnValueChanged.
        /// </summary>
        public void Reset() { SetValue(originalValue); }

        /// <summary>
        /// Returns the value of the bool setting 
        /// </summary>
        /// <returns>the bool value</returns>
        public bool GetValue()
        {
            // While the cache equals the default, each read goes back to PlayerPrefs with the
            // default as fallback; once a non-default value is cached, PlayerPrefs is no longer
            // read. Example: with default false and cache false, if other code sets the key to 1,
            // the next GetValue returns true.
            if(val == originalValue) {
                int valInt = -1;
                if (originalValue)
                    valInt = 1;
                val = PlayerPrefs.GetInt(prefsString, valInt) == 1;
            }
            return val;
        }
        /// <summary>
        /// Sets the bool setting
        /// </summary>
        public void SetValue(bool b)
        {
            // The cache, PlayerPrefs and listeners are updated in that order, so a listener
            // calling GetValue already sees b. The event fires even when b equals the previous
            // value.
            val = b;
            if (b)
            {
                PlayerPrefs.SetInt(prefsString, 1);
            }
            else
            {
                PlayerPrefs.SetInt(prefsString, 0);
            }
            OnValueChanged.Invoke(b);
        }
        /// <summary>
        /// Subscibes a method that reacts to a setting change.
        /// </summary>
        /// <param name="call">method that reacts to setting change</param>
        /// <param name="callImmediately">if true, call, is called right away on subscription</param>
        public void Subscribe(UnityAction<bool> call, bool callImmediately = false)
        {
            // With callImmediately, the cached field is passed directly rather than through
            // GetValue, so the PlayerPrefs re-read is skipped.
            OnValueChanged.AddListener(call);
            if (callImmediately)
                call(val);
        }

    }

    /// <summary>
    /// Float counterpart of BoolWrapper, storing its value with PlayerPrefs.SetFloat.
    /// </summary>
    public class FloatWrapper : ValueWrapper
    {
        public FloatEvent OnValueChanged = new FloatEvent();

        private float val;
        private float originalValue;
        protected string prefsString;

        /// <summary>
        /// Constructor for FloatWrapper
        /// </summary>
        /// <param name="prefs">string name of PlayerPref setting</param>
        /// <param name="defaultVal">the default value of setting</param>
        public FloatWrapper(string prefs, float defaultVal = 1)
        {
            originalValue = defaultVal;
            prefsString = prefs;
            // The default doubles as the PlayerPrefs fallback, so a missing key leaves the cache
            // at the default.
            val = PlayerPrefs.GetFloat(prefs, defaultVal);
            ALL_VALUES.Add(this);
        }

        public void Reset() { SetValue(originalValue); }

        /// <summary>
        /// Returns the value of the float setting 
        /// </summary>
        /// <returns>the float value</returns>
        public float GetValue()
        {
            // Same re-read rule as BoolWrapper.GetValue, but with exact float equality: a cached
            // 0.5000001 against a 0.5 default counts as changed and stops the re-read.
            if(val == originalValue) {
                val = PlayerPrefs.GetFloat(prefsString, originalValue);
            }
            return val;
        }
        /// <summary>
        /// Sets the float setting
        /// </summary>
        public void SetValue(float f)
        {
            // Persisted and broadcast on every call, with no check for an unchanged value.
            // Listeners run after the cache and PlayerPrefs hold f.
            val = f;
            PlayerPrefs.SetFloat(prefsString, f);
            OnValueChanged.Invoke(f);
        }
        /// <summary>
        /// Subscibes a method that reacts to a setting change.
        /// </summary>
        /// <param name="call">method that reacts to setting change</param>
        /// <param name="callImmediately">if true, call, is called right away on subscription</param>
        public void Subscribe(UnityAction<float> call, bool callImmediately = false)
        {
            OnValueChanged.AddListener(call);
            if (callImmediately)
                call(val);
        }
    }

    /// <summary>
    /// Int counterpart of the other wrappers, and the only one whose default can be changed after
    /// construction through OverrideDefaultValue.
    /// </summary>
    public class IntWrapper : ValueWrapper
    {

        public IntEvent OnValueChanged = new IntEvent();

        private int val;
        private int originalValue;
        protected string prefsString;

        public IntWrapper(string prefs, int defaultVal = 0)
        {
            originalValue = defaultVal;
            prefsString = prefs;
            val = PlayerPrefs.GetInt(prefs, defaultVal);
            ALL_VALUES.Add(this);
        }

        /// <summary>
        /// Changes the default value of the setting
        /// </summary>
        public void OverrideDefaultValue(int value)
        {
            // Changes only the remembered default; the cache and PlayerPrefs are untouched. Later
            // Reset calls restore the new value, and GetValue re-reads PlayerPrefs whenever the
            // cache matches it. Example: with cache 2 and default 5, overriding the default to 2
            // makes the next GetValue read the stored key again.
            originalValue = value; 
        }

        public void Reset() { SetValue(originalValue); }

        /// <summary>
        /// Returns the value of the int setting 
        /// </summary>
        /// <returns>the bint value</returns>
        public int GetValue()
        {
            // Same re-read rule as the bool and float wrappers: PlayerPrefs is consulted only
            // while the cache equals the current default.
            if(val == originalValue) {
                val = PlayerPrefs.GetInt(prefsString, originalValue);
            }
            return val;
        }
        /// <summary>
        /// Sets the int setting
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(int value)
        {
            // Listeners receive value only after both the cache and PlayerPrefs hold it, and they
            // are notified even if the value did not change.
            val = value;
            PlayerPrefs.SetInt(prefsString, value);
            OnValueChanged.Invoke(value);
        }
        /// <summary>
        /// Subscibes a method that reacts to a setting change.
        /// </summary>
        /// <param name="call">method that reacts to setting change</param>
        /// <param name="callImmediately">if true, call, is called right away on subscription</param>
        public void Subscribe(UnityAction<int> call, bool callImmediately = false)
        {
            // As with the other wrappers, an immediate call passes the cached field, not
            // GetValue's result.
            OnValueChanged.AddListener(call);
            if (callImmediately)
                call(val);
        }
        /// <summary>
        /// Unsubscibes a method that reacts to the setting change.
        /// </summary>
        /// <param name="call">method that reacts to setting change</param>
        public void Unsubscribe(UnityAction<int> call)
        {
            // An exception from removal is logged instead of propagated, so the caller keeps
            // running after a failed unsubscribe.
            try
            {
                OnValueChanged.RemoveListener(call);
            }
            catch(System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    /// <summary>
    /// String counterpart. Unlike the bool, float and int wrappers, its GetValue never re-reads
    /// PlayerPrefs.
    /// </summary>
    public class StringWrapper : ValueWrapper
    {
        public StringEvent OnValueChanged = new StringEvent();
        private string val;
        private string originalValue;
        protected string prefsString;

        /// <summary>
        /// Constructor for StringWrapper
        /// </summary>
        /// <param name="prefs">string name of PlayerPref setting</param>
        /// <param name="defaultVal">the default value of setting</param>
        public StringWrapper(string prefs, string defaultVal = "Player")
        {
            originalValue = defaultVal;
            prefsString = prefs;
            // The only read of this key by the wrapper. Later reads come from the cache, and a
            // missing key falls back to defaultVal.
            val = PlayerPrefs.GetString(prefs, defaultVal);
            ALL_VALUES.Add(this);
        }

        /// <summary>
        /// Like the other wrappers, Reset writes the default back and notifies listeners through
        /// SetValue.
        /// </summary>
        public void Reset() { SetValue(originalValue); }

        /// <summary>
        /// Returns the value of the setting 
        /// </summary>
        /// <returns>the string value</returns>
        public string GetValue()
        {
            return val;
        }
        /// <summary>
        /// Sets the string setting
        /// </summary>
        public void SetValue(string s)
        {
            // The cache is updated before PlayerPrefs and before the event, so listeners calling
            // GetValue see s.
            val = s;
            PlayerPrefs.SetString(prefsString, s);
            OnValueChanged.Invoke(s);
        }
        /// <summary>
        /// Subscibes a method that reacts to a setting change.
        /// </summary>
        /// <param name="call">method that reacts to a setting change</param>
        /// <param name="callImmediately">if true, call, is called right away on subscription</param>
        public void Subscribe(UnityAction<string> call, bool callImmediately = false)
        {
            OnValueChanged.AddListener(call);
            if (callImmediately)
                call(val);
        }


    }

    /// <summary>
    /// Stores a KeyCode as its integer enum value. Like StringWrapper, it reads PlayerPrefs only in
    /// its constructor.
    /// </summary>
    public class KeyWrapper : ValueWrapper
    {
        public KeyCodeEvent OnValueChanged = new KeyCodeEvent();
        private KeyCode val;
        private KeyCode originalValue;
        protected string prefsString;


        public KeyWrapper(string prefs, KeyCode defaultVal = KeyCode.None)
        {
            originalValue = defaultVal;
            prefsString = prefs;
            // A missing key falls back to the default's enum value, which is KeyCode.None when no
            // default is given.
            val = (KeyCode)PlayerPrefs.GetInt(prefs, (int)defaultVal);
            ALL_VALUES.Add(this);
        }

        public void Reset() { SetValue(originalValue); }

        /// <summary>
        /// Returns the value of the setting 
        /// </summary>
        /// <returns>the key code value</returns>
        public KeyCode GetValue()
        {
            return val;
        }
        public void SetValue(KeyCode k)
        {
            val = k;
            // Saved as the enum's integer value, matching the cast used when loading in the
            // constructor.
            PlayerPrefs.SetInt(prefsString, ((int)k));
            OnValueChanged.Invoke(k);
        }
        /// <summary>
        /// Sunbcibes a method that reacts to a setting change.
        /// </summary>
        /// <param name="call">method that reacts to setting change</param>
        /// <param name="callImmediately">if true, call, is called right away on subscription</param>
        public void Subscribe(UnityAction<KeyCode> call, bool callImmediately = false)
        {
            OnValueChanged.AddListener(call);
            if (callImmediately)
                call(val);
        }

        /// <summary>
        /// Removes the listener without the try/catch used by IntWrapper.Unsubscribe, so any
        /// exception from RemoveListener reaches the caller.
        /// </summary>
        public void Unsbuscribe(UnityAction<KeyCode> call)
        {
            OnValueChanged.RemoveListener(call);
        }


    }
}
