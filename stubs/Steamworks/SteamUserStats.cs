// Stand-in for Steamworks.NET's SteamUserStats and SteamRemoteStorage (Steam client; can't run here). Stats,
// achievements and cloud files are kept in memory and under Application.persistentDataPath/steam/<steam id>/.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private class Store
        {
            public Dictionary<string, double> Stats { get; set; } = new Dictionary<string, double>();
            public Dictionary<string, bool> Achievements { get; set; } = new Dictionary<string, bool>();
        }

        private static Store store = new Store();

        internal static string UserDir => Path.Combine(Application.persistentDataPath, "steam", SteamUser.GetSteamID().ToString());

        private static string FilePath => Path.Combine(UserDir, "stats.json");

        /// <summary>Reads what the last StoreStats kept (Init calls it).</summary>
        internal static void Load()
        {
            store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        public static bool GetStat(string pchName, out int pData)
        {
            SteamAPI.TestIfAvailable();
            bool found = store.Stats.TryGetValue(pchName, out double value);
            pData = (int)value;
            return found;
        }

        /// <summary>
        /// Any name is accepted and true is returned here (SetAchievement does the same), while
        /// Steam returns false for a stat or achievement that the app does not define.
        /// </summary>
        public static bool SetStat(string pchName, int nData)
        {
            SteamAPI.TestIfAvailable();
            store.Stats[pchName] = nData;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            SteamAPI.TestIfAvailable();
            store.Achievements[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            SteamAPI.TestIfAvailable();
            store.Achievements[pchName] = false;
            return true;
        }

        /// <summary>Keeps the stats and achievements set since the last call.</summary>
        public static bool StoreStats()
        {
            // The file is written at once and no UserStatsStored_t callback follows, unlike Steam,
            // which uploads asynchronously and reports the result by callback.
            SteamAPI.TestIfAvailable();
            Directory.CreateDirectory(UserDir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
            return true;
        }

        /// <summary>As Steam does, the reset is kept at once.</summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            SteamAPI.TestIfAvailable();
            store.Stats.Clear();
            if (bAchievementsToo)
                store.Achievements.Clear();
            return StoreStats();
        }
    }

    public static class SteamRemoteStorage
    {
        private static string PathOf(string pchFile) => Path.Combine(SteamUserStats.UserDir, "remote", pchFile);

        public static bool FileDelete(string pchFile)
        {
            SteamAPI.TestIfAvailable();
            if (!File.Exists(PathOf(pchFile)))
                return false;
            File.Delete(PathOf(pchFile));
            return true;
        }
    }
}
