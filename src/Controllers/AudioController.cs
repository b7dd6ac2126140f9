/*
 * Acts as the audio hub on top of FMOD Studio. The first instance to reach Awake becomes the
 * static INSTANCE and fills two static lookup tables that map sound enums to FMOD event paths. On
 * Start it routes each volume setting to its bus or VCA. Background music is chosen by scene name
 * in ChangeMusic, which runs once from Start if nothing is playing and again after every scene
 * load, once all master-bus events have been stopped with fade-out. Workshop sounds play through
 * the PlayEventInstance coroutines, which look up the path, place the one-shot at a GameObject and
 * release it right after starting.
 */
using FMODUnity;
using FMOD.Studio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Controllers
{
    public class AudioController : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Set by the first instance to reach Awake; any later instance disables itself and leaves
        /// this unchanged.
        /// </summary>
        public static AudioController INSTANCE;
        #region Music Paths

        private string radioPath = "event:/Background/Music/Radio/Workshop_Radio";
        private string mainMenuPath = "event:/Background/Music/Main Menu/MainMenu";
        private string shootingRangePath = "event:/Background/Enviroment/BackgroundForest";
        private string cqbPath = "event:/Background/Music/Radio/Workshop_Radio";
        #endregion Music Paths

        /// <summary>
        /// Static, so both tables are shared by every instance and outlive scene loads; only the
        /// instance that wins Awake fills them.
        /// </summary>
        public static Dictionary<WorkshopSounds, string> workshopSoundsDictionary = new Dictionary<WorkshopSounds, string>();
        public static Dictionary<UISounds, string> UISoundsDictionary = new Dictionary<UISounds, string>();
        /// <summary>
        /// Handle of the current music event. It is released right after being started, so FMOD
        /// frees the underlying instance once it stops; the field keeps the handle only so it can
        /// be checked and stopped later.
        /// </summary>
        public EventInstance BackgroundAudio;
        /// <summary>
        /// Scratch handle shared by both PlayEventInstance coroutines; each run overwrites it and
        /// releases its own instance at once, so overlapping coroutines leave no instance
        /// unreleased.
        /// </summary>
        private EventInstance playEventInstance;

        /// <summary>
        /// Fetched in Start and used by OnSceneLoaded to stop everything routed through the master
        /// bus.
        /// </summary>
        private Bus masterBus;
        #endregion Variables

        #region Init

        private void Awake()
        {
            // Singleton rule: a second instance turns itself off before touching the static
            // tables.
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                enabled = false;
                return;
            }

            // Dictionary.Add throws ArgumentException on a duplicate key and these tables are
            // static, so they must be filled only once; the early return above keeps a second
            // instance from reaching these calls.
            SetWorkshopSoundPaths();
            SetUISoundsPaths();

            
        }
        private void Start()
        {
            masterBus = RuntimeManager.GetBus("Bus:/");
            // Each setting forwards its value to the matching bus or VCA setter below; the
            // footsteps setting drives the Character VCA.
            Settings.MUSIC_VOLUME_.Subscribe(SetMusicVolume, true);
            Settings.SOUNDS_VOLUME_.Subscribe(SetSoundEffectsVolume, true);
            Settings.MASTER_VOLUME_.Subscribe(SetMasterVolume, true);
            Settings.FOOTSTEPS_VOLUME_.Subscribe(SetFootstepsVolume, true);
            Settings.ENVIRONMENT_VOLUME_.Subscribe(SetEnvironmentVolume, true);

            // From here on, every scene load stops all master-bus events and then switches the
            // music.
            SceneManager.sceneLoaded += OnSceneLoaded;

            // Covers the scene that was already loaded before the subscription above existed: if
            // no music is playing, the name from PersistingSceneSwitcher picks the track, and an
            // empty name leaves it silent.
            if (!BackgroundAudio.IsPlaying())
            {
                var sceneName = PersistingSceneSwitcher.SCENE_LOADED_NAME;
                if (sceneName.Length > 0)
                {
                    ChangeMusic(sceneName);
                } 
            }

        }

        /// <summary>
        /// Select the background music for the given scene and start playing it.
        /// </summary>
        public void ChangeMusic(string sceneName)
        {
            Debug.Log($"Change music for scene: {sceneName}");
            // The old event fades out rather than cutting off, so for a moment it can overlap the
            // new track started below.
            if (BackgroundAudio.IsPlaying())
            {
                BackgroundAudio.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }

            // Example: "Workshop" creates the radio event and goes on to start it; "ShootingRange"
            // and "CQB" return right after the fade-out above, so those scenes get no music from
            // this method.
            switch (sceneName)
            {
                case "MainMenu":
                    BackgroundAudio = RuntimeManager.CreateInstance(mainMenuPath);
                    break;
                case "ShootingRange":
                    return;
                case "Workshop":
                    BackgroundAudio = RuntimeManager.CreateInstance(radioPath);
                    break;
                case "CQB":
                    return;
                default:
                    // Unknown scene names are logged as errors.
                    Debug.LogError("Change music path error with scene name: " + sceneName);
                    break;
            }
            BackgroundAudio.start();

            // Releasing right after start hands the instance to FMOD: it keeps playing and is
            // freed when it stops, so the next call needs no cleanup beyond the stop above.
            BackgroundAudio.release();
        }

        #endregion Init

        /// <summary>
        /// Counts any state other than STOPPED as playing, so an event that is still STARTING or
        /// fading out in STOPPING returns true.
        /// </summary>
        public static bool IsPlaying(EventInstance instance)
        {
            instance.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            return state != FMOD.Studio.PLAYBACK_STATE.STOPPED;
        }

       

        /// <summary>
        /// The settings value is passed unchanged as FMOD's linear volume, where 0 is silence and 1
        /// is full level; the other setters below follow the same rule for their VCAs.
        /// </summary>
        private void SetMasterVolume(float f)
        {
            RuntimeManager.GetBus("bus:/").setVolume(f);
        }

        private void SetMusicVolume(float f)
        {
            RuntimeManager.GetVCA("vca:/Music").setVolume(f);
        }

        private void SetSoundEffectsVolume(float f)
        {
            RuntimeManager.GetVCA("vca:/SoundEffects").setVolume(f);
        }

        private void SetFootstepsVolume(float f)
        {
            RuntimeManager.GetVCA("vca:/Character").setVolume(f);
        }

        private void SetEnvironmentVolume(float f)
        {
            RuntimeManager.GetVCA("vca:/Environment").setVolume(f);
        }

        /// <summary>
        /// All master-bus events, one-shots and loops from the old scene alike, are stopped with
        /// fade-out before ChangeMusic creates the new track, so the new track is not caught by
        /// this stop.
        /// </summary>
        private void OnSceneLoaded(Scene sc, LoadSceneMode mode)
        {
            masterBus.stopAllEvents(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            ChangeMusic(sc.name);
        }
        /// <summary>
        /// Maps UI sound enum values to event paths; the MainMenu and Gameplay groups hold parallel
        /// entries for the same interactions.
        /// </summary>
        private void SetUISoundsPaths()
        {
            UISoundsDictionary.Add(UISounds.onClick, "event:/UI/MainMenu/onClick");
            UISoundsDictionary.Add(UISounds.onEnter, "event:/UI/MainMenu/onEnter");
            UISoundsDictionary.Add(UISounds.onEnterSetting, "event:/UI/MainMenu/onEnterSetting");
            UISoundsDictionary.Add(UISounds.onValueChanged, "event:/UI/MainMenu/valueChanged");
            UISoundsDictionary.Add(UISounds.onValueChanging, "event:/UI/MainMenu/valueChanging");

            UISoundsDictionary.Add(UISounds.acceptQuest, "event:/UI/Computer/acceptQuest");
            UISoundsDictionary.Add(UISounds.selectItem, "event:/UI/Computer/selectItem");
            UISoundsDictionary.Add(UISounds.addToCart, "event:/UI/Computer/addToCart");
            UISoundsDictionary.Add(UISounds.buyItems, "event:/UI/Computer/buyItems");
            UISoundsDictionary.Add(UISounds.computerClick, "event:/UI/Computer/computerClick");
            UISoundsDictionary.Add(UISounds.computerHover, "event:/UI/Computer/computerHover");
            UISoundsDictionary.Add(UISounds.deleteMail, "event:/UI/Computer/deleteMail");

            UISoundsDictionary.Add(UISounds.changeTutorialPage, "event:/UI/Other/changeTutorialPage");
            UISoundsDictionary.Add(UISounds.closeTutorial, "event:/UI/Other/closeTutorial");
            UISoundsDictionary.Add(UISounds.openTutorial, "event:/UI/Other/openTutorial");

            UISoundsDictionary.Add(UISounds.gameOnClick, "event:/UI/Gameplay/onClick");
            UISoundsDictionary.Add(UISounds.gameOnEnter, "event:/UI/Gameplay/onEnter");
            UISoundsDictionary.Add(UISounds.gameOnEnterSetting, "event:/UI/Gameplay/onEnterSetting");
            UISoundsDictionary.Add(UISounds.gameOnValueChanged, "event:/UI/Gameplay/valueChanged");
            UISoundsDictionary.Add(UISounds.gameOnValueChanging, "event:/UI/Gameplay/valueChanging");
        }
        /// <summary>
        /// Maps each WorkshopSounds value to its event path, read by both PlayEventInstance
        /// overloads.
        /// </summary>
        private void SetWorkshopSoundPaths()
        {
            workshopSoundsDictionary.Add(WorkshopSounds.screw, "event:/workshop SFX/AssemblingTable/ScrewController");
            workshopSoundsDictionary.Add(WorkshopSounds.bolt, "event:/workshop SFX/AssemblingTable/BoltController");
            workshopSoundsDictionary.Add(WorkshopSounds.spring, "event:/workshop SFX/AssemblingTable/SpringController");
            workshopSoundsDictionary.Add(WorkshopSounds.trifle, "event:/workshop SFX/AssemblingTable/TrifleController");
            workshopSoundsDictionary.Add(WorkshopSounds.pickUpPart, "event:/workshop SFX/AssemblingTable/PickUpPartController");
            workshopSoundsDictionary.Add(WorkshopSounds.putDownPart, "event:/workshop SFX/AssemblingTable/PutDownPartController");
            workshopSoundsDictionary.Add(WorkshopSounds.disassemblyPart_Base, "event:/workshop SFX/AssemblingTable/DisassemblyPart");
            workshopSoundsDictionary.Add(WorkshopSounds.assemblyPart_Base, "event:/workshop SFX/AssemblingTable/AssemblyPart");
            workshopSoundsDictionary.Add(WorkshopSounds.oilRag, "event:/workshop SFX/AssemblingTable/OilRag");

            workshopSoundsDictionary.Add(WorkshopSounds.ragCleaning, "event:/workshop SFX/cleaningRag/CleaningRag");
            workshopSoundsDictionary.Add(WorkshopSounds.cleaningCompleted, "event:/workshop SFX/cleaningRag/CleaningCompleted");

            workshopSoundsDictionary.Add(WorkshopSounds.sandblastBackground, "event:/workshop SFX/sandblasting/SandblastBackground");
            workshopSoundsDictionary.Add(WorkshopSounds.dustCollector, "event:/workshop SFX/sandblasting/DustCollector");
            workshopSoundsDictionary.Add(WorkshopSounds.sandblast, "event:/workshop SFX/sandblasting/Sandblast");
            workshopSoundsDictionary.Add(WorkshopSounds.sandblastDoorClose, "event:/workshop SFX/sandblasting/SandblastDoorClose");
            workshopSoundsDictionary.Add(WorkshopSounds.sandblastDoorOpen, "event:/workshop SFX/sandblasting/SandblastDoorOpen");
            workshopSoundsDictionary.Add(WorkshopSounds.sandblastButton, "event:/workshop SFX/sandblasting/SandblastButton");

            workshopSoundsDictionary.Add(WorkshopSounds.tanksBubbles, "event:/workshop SFX/BluingTanks/TanksBubbles");
            workshopSoundsDictionary.Add(WorkshopSounds.bubblesIncrease, "event:/workshop SFX/BluingTanks/BubblesIncreaseWhenPutIn");
            workshopSoundsDictionary.Add(WorkshopSounds.putInWater, "event:/workshop SFX/BluingTanks/PutInWater");
            workshopSoundsDictionary.Add(WorkshopSounds.removeFromWater, "event:/workshop SFX/BluingTanks/RemoveFromWater");
            workshopSoundsDictionary.Add(WorkshopSounds.bluingDoorClose, "event:/workshop SFX/BluingTanks/BluingDoorClose");
            workshopSoundsDictionary.Add(WorkshopSounds.bluingDoorOpen, "event:/workshop SFX/BluingTanks/BluingDoorOpen");

            workshopSoundsDictionary.Add(WorkshopSounds.doorControllerCNC, "event:/workshop SFX/CNC/DoorController");
            workshopSoundsDictionary.Add(WorkshopSounds.backgroundCNC, "event:/workshop SFX/CNC/Animation/BackgroundCNC");
            workshopSoundsDictionary.Add(WorkshopSounds.drillShelf, "event:/workshop SFX/CNC/Animation/DrillShelf");
            workshopSoundsDictionary.Add(WorkshopSounds.viseRails, "event:/workshop SFX/CNC/Animation/ViseRails");
            workshopSoundsDictionary.Add(WorkshopSounds.viseShelf, "event:/workshop SFX/CNC/Animation/ViseShelf");
            workshopSoundsDictionary.Add(WorkshopSounds.cutting, "event:/workshop SFX/CNC/Animation/Cutting");

            workshopSoundsDictionary.Add(WorkshopSounds.carCloseDoor, "event:/workshop SFX/Car/CloseDoor");
            workshopSoundsDictionary.Add(WorkshopSounds.carOpenDoor, "event:/workshop SFX/Car/OpenDoor");
            workshopSoundsDictionary.Add(WorkshopSounds.carCloseTrunk, "event:/workshop SFX/Car/CloseTrunk");
            workshopSoundsDictionary.Add(WorkshopSounds.carOpenTrunk, "event:/workshop SFX/Car/OpenTrunk");
            workshopSoundsDictionary.Add(WorkshopSounds.carCloseDrawer, "event:/workshop SFX/Car/CloseDrawer");
            workshopSoundsDictionary.Add(WorkshopSounds.carOpenDrawer, "event:/workshop SFX/Car/OpenDrawer");
            workshopSoundsDictionary.Add(WorkshopSounds.carCloseWindow, "event:/workshop SFX/Car/CloseWindow");
            workshopSoundsDictionary.Add(WorkshopSounds.carOpenWindow, "event:/workshop SFX/Car/OpenWindow");

            workshopSoundsDictionary.Add(WorkshopSounds.woodworkingSawCutting, "event:/workshop SFX/Woodworking/SawSawing");
            workshopSoundsDictionary.Add(WorkshopSounds.woodworkingSaw, "event:/workshop SFX/Woodworking/Saw");
            workshopSoundsDictionary.Add(WorkshopSounds.woodworkingFile, "event:/workshop SFX/Woodworking/WoodCarving");
            workshopSoundsDictionary.Add(WorkshopSounds.woodworkingSandpaper, "event:/workshop SFX/Woodworking/SandPaper");
            workshopSoundsDictionary.Add(WorkshopSounds.woodworkingMarker, "event:/workshop SFX/Woodworking/Marker");

            workshopSoundsDictionary.Add(WorkshopSounds.pickUpCloth, "event:/workshop SFX/PickUpItems/PickUpCloth");
            workshopSoundsDictionary.Add(WorkshopSounds.pickUpDefault, "event:/workshop SFX/PickUpItems/PickUpDefault");
            workshopSoundsDictionary.Add(WorkshopSounds.pickUpLiquid, "event:/workshop SFX/PickUpItems/PickUpLiquid");
            workshopSoundsDictionary.Add(WorkshopSounds.pickUpScrapper, "event:/workshop SFX/PickUpItems/PickUpScrapper");

        }
        /// <summary>
        /// Run as a coroutine; after delay seconds, plays the sound once at g's position. The
        /// instance is released once started, so FMOD frees it when it stops; it follows g only at start.
        /// </summary>
        public IEnumerator PlayEventInstance(WorkshopSounds sound, GameObject g, float delay)
        {
            yield return new WaitForSeconds(delay);
            // The lookup happens only after the delay, so a WorkshopSounds value missing from the
            // table throws KeyNotFoundException when the coroutine resumes, not when it is
            // started.
            playEventInstance = RuntimeManager.CreateInstance(workshopSoundsDictionary[sound]);
            playEventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(g));
            playEventInstance.start();
            playEventInstance.release();
        }
        /// <summary>
        /// Same as the overload above, but sets a named event parameter before start so the event
        /// begins with that value; the int is passed as FMOD's float parameter value.
        /// </summary>
        public IEnumerator PlayEventInstance(WorkshopSounds sound, GameObject g, string paramName, int parameter, float delay)
        {
            yield return new WaitForSeconds(delay);
            playEventInstance = RuntimeManager.CreateInstance(workshopSoundsDictionary[sound]);
            playEventInstance.setParameterByName(paramName, parameter);
            playEventInstance.set3DAttributes(RuntimeUtils.To3DAttributes(g));
            playEventInstance.start();
            playEventInstance.release();
        }
    }
}
