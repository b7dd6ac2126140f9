// The main menu's jobs: profiles created (a short name refused), kept, switched in the load window and removed; settings applied, kept across a
// restart and restored; the create window's name rules; key rebinding with a key in use, kept across a restart; the
// credits' link and the exit.
using System;
using System.IO;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UserInterface;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class MainMenuTests
    {
        private static string Screen() => Host.Screen().Replace("\r", "");

        /// <summary>Runs the bodies one after another over the same data, as restarts of the program.</summary>
        private static void Restarts(params Action[] bodies)
        {
            string dir = Isolated.NewDataDir();
            try
            {
                foreach (Action body in bodies)
                    Isolated.Run(body, dir);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ProfilesAreCreatedKeptAndRemoved() => Restarts(() =>
        {
            Host.Boot();
            Run("wait 15", "click NewGame", "type ProfileName Abcd");
            Assert.Contains("The name must have at least 5 characters.", Screen());
            Run("click ConfirmOk", "type ProfileName Alpha", "wait 15", "key F5");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SavedGame", "profiles.sgx")));
        }, () =>
        {
            Host.Boot();
            Run("wait 15", "click Profiles", "click Profile2", "type ProfileName Bravo");
            Assert.Contains("  Profiles\n  Alpha\n  Remove\n  Bravo\n", Screen());
            // The load window lists the profile picked in its list: Alpha's save, then the new profile's (none).
            Run("click Back", "click LoadGame", "wait 1", "type ProfilesDropdown Alpha", "wait 1");
            Assert.Contains("buttons: SavedGameSlot(Clone), Remove, Profile", Screen());
            Run("type ProfilesDropdown Bravo", "wait 1");
            Assert.DoesNotContain("SavedGameSlot(Clone)", Screen());
            Run("click Back", "click Profiles", "click RemoveProfile1");
            Assert.Contains("Remove the profile Alpha and its saves?", Screen());
            Run("click ConfirmYes");
        }, () =>
        {
            Host.Boot();
            Run("wait 15", "click Profiles");
            Assert.Contains("  Profiles\n  Bravo\n  Remove\n  Back\n", Screen());
        });

        /// <summary>The name must be unused, at least 5 characters long and hold no character that a file name can't,
        /// nor space, dot or comma: typed ones are dropped, a name set as a whole is refused; the default name is
        /// Steam's persona name without them.</summary>
        [Fact]
        public void ProfileNamesFollowTheRules() => Restarts(() =>
        {
            Host.Boot();
            Run("wait 15", "click NewGame", "type ProfileName Alpha");
        }, () =>
        {
            Environment.SetEnvironmentVariable("GAME_STEAM", "1");
            Environment.SetEnvironmentVariable("GAME_STEAM_NAME", "Jo Doe.Jr,");
            Host.Boot();
            Run("wait 15", "click Profiles", "click Profile2");
            TMP_InputField field = GameObject.Find("ProfileName").GetComponent<TMP_InputField>();
            Assert.Equal("JoDoeJr", field.text);
            Run("type ProfileName Alpha");
            Assert.Contains("A profile with this name already exists.", Screen());
            Run("click ConfirmOk", "type ProfileName Abcd");
            Assert.Contains("The name must have at least 5 characters.", Screen());
            field.text = "Bad/Name";
            Run("click ConfirmOk", "click CreateProfile");
            Assert.Contains("The name holds a character that is not allowed.", Screen());
            Run("click ConfirmOk", "type ProfileName B r.a,v/o");
            Assert.Equal("Alpha Bravo", string.Join(" ", SaveLoadManager.INSTANCE.profiles.ConvertAll(p => p.profileName)));
        });

        /// <summary>The shipped terms with a second language, German, for the settings' title.</summary>
        private static void BootWithGerman()
        {
            string file = Path.Combine(Application.persistentDataPath, "l10n.tsv");
            if (!File.Exists(file))
                File.WriteAllText(file, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "localization.tsv")).Replace("Term\tEnglish", "Term\tEnglish\tGerman")
                    + "\nMAIN_MENU_UI/B_SETTINGS\tSettings\tEinstellungen\n");
            Environment.SetEnvironmentVariable("GAME_L10N_FILE", file);
            Host.Boot();
            Run("wait 15");
        }

        private static float MasterVolume()
        {
            FMODUnity.RuntimeManager.GetBus("bus:/").getVolume(out float volume);
            return volume;
        }

        private static bool VignetteOn() => MenuCamera.INSTANCE.postProcessVolume.profile.TryGetSettings(out Vignette vignette) && vignette.enabled.value;

        [Fact]
        public void SettingsAreAppliedKeptAndRestored() => Restarts(() =>
        {
            BootWithGerman();
            // The master volume's slider and the language's list are the first of their tabs.
            Run("click Settings", "click Graphics", "wait 0.1", "click Vignette 1", "click Back", "click Audio", "wait 0.1", "type Value 0.3", "click Back",
                "click Game", "wait 0.1", "type Options 1");
            Assert.False(VignetteOn());
            Assert.Equal(0.3f, MasterVolume());
        }, () =>
        {
            BootWithGerman();
            Assert.False(VignetteOn());
            Assert.Equal(0.3f, MasterVolume());
            Run("click Settings");
            Assert.Contains("  Einstellungen\n", Screen());
            Run("click Audio", "wait 0.1");
            Assert.Contains("  Master volume\n  30\n", Screen());
            Run("click Back", "click RestoreDefault");
            Assert.True(VignetteOn());
            Assert.Equal(1f, MasterVolume());
            Assert.Contains("  Settings\n", Screen());
        });

        /// <summary>A key already in use is flagged with the binding that holds it and still taken; a free one closes
        /// the window; the binding is kept across a restart.</summary>
        [Fact]
        public void KeyRebindingFlagsAKeyInUse() => Restarts(() =>
        {
            Host.Boot();
            Run("wait 15", "click Settings", "click Controls", "wait 0.1", "click Reload 1", "key Space");
            Assert.Contains("Space is already in use. Press another key, or Esc.", Screen());
            Assert.Equal(KeyCode.Space, InputAxis.GET(RedefinableID.Reload).Positive1.Key);
            Run("key K");
            Assert.Contains("  Reload\n  K\n  Aim\n", Screen());
            Assert.DoesNotContain("already in use", Screen());
            Assert.Equal(KeyCode.K, InputAxis.GET(RedefinableID.Reload).Positive1.Key);
        }, () =>
        {
            Host.Boot();
            Run("wait 15", "click Settings", "click Controls", "wait 0.1");
            Assert.Contains("  Reload\n  K\n  Aim\n", Screen());
        });

        [Fact]
        public void CreditsLinkAndExitEndTheProgram() => Isolated.Run(() =>
        {
            Host.Boot();
            Run("wait 15", "click Credits");
            Assert.Contains("Made by the studio's team. Thanks for playing!", Screen());
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Run("click WebPage", "click Back", "click Exit", "click Feedback", "click NotEnjoying", "click SendingFeedback");
            Assert.Contains("OpenURL: https://studio.example/gunsmith-simulator/", output.ToString());
            Assert.Contains("What should we improve?", Screen());
            Run("click ExitGame");
            Assert.True(Host.Quit);
        });
    }
}
