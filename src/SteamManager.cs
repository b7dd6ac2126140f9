using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;

/// <summary>
/// The game's access to Steam: sign-in, the player's id and name, the cloud copy of saves, stats
/// and achievements. Without a running client every call is safe and records nothing.
/// </summary>
public static class SteamManager
{
    private static bool notRunningLogged;

    /// <summary>
    /// Asks the client on each use until it answers, so a client started later is still found.
    /// </summary>
    public static bool INITIALIZED
    {
        get
        {
            if (SteamAPI.Init())
                return true;

            if (!notRunningLogged)
            {
                notRunningLogged = true;
                Debug.Log("Steam is not running: stats and achievements are not recorded.");
            }
            return false;
        }
    }

    /// <summary>
    /// Called once when the game starts (Player.Awake), so Steam is ready before anything calls it.
    /// </summary>
    public static void INITIALIZE() { _ = INITIALIZED; }

    public static string PLAYER_STEAM_ID => INITIALIZED ? SteamUser.GetSteamID().ToString() : "NoSteamID";

    /// <summary>
    /// The persona name without the characters that CreateProfileWindow refuses in a profile name
    /// (the file system's invalid ones, space, period and comma); empty without Steam.
    /// </summary>
    public static string PLAYER_VALID_FILE_NAME
    {
        get
        {
            if (!INITIALIZED)
                return "";

            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { ' ', '.', ',' }).ToArray();
            return new string(SteamFriends.GetPersonaName().Where(c => !invalid.Contains(c)).ToArray());
        }
    }

    /// <summary>
    /// Removes the cloud copy of the save file at that local path, kept under its file name.
    /// </summary>
    public static void REMOVE_SAVE(string path)
    {
        if (INITIALIZED)
            SteamRemoteStorage.FileDelete(Path.GetFileName(path));
    }

    public static void RESET_STATS(bool achievementsToo)
    {
        if (INITIALIZED)
            SteamUserStats.ResetAllStats(achievementsToo);
    }

    public static class STATS
    {
        public static readonly Stat Earnings = new Stat("Earnings");
        public static readonly Stat QuestsFinished = new Stat("QuestsFinished");
        public static readonly Stat QuestsCancelled = new Stat("QuestsCancelled");
    }

    public static class ACHIEVEMENTS
    {
        public static readonly Achievement CompleteOneQuest = new Achievement("CompleteOneQuest");
    }

    /// <summary>
    /// An integer stat; each change is stored at once.
    /// </summary>
    public class Stat
    {
        public readonly string Name;

        public Stat(string name) => Name = name;

        public void Increment(int amount)
        {
            if (!INITIALIZED)
                return;

            SteamUserStats.GetStat(Name, out int value);
            SteamUserStats.SetStat(Name, value + amount);
            SteamUserStats.StoreStats();
        }
    }

    public class Achievement
    {
        public readonly string Name;

        public Achievement(string name) => Name = name;

        public void SetTo(bool achieved)
        {
            if (!INITIALIZED)
                return;

            if (achieved)
                SteamUserStats.SetAchievement(Name);
            else
                SteamUserStats.ClearAchievement(Name);
            SteamUserStats.StoreStats();
        }
    }
}
