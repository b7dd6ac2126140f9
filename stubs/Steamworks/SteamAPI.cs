// Stand-in for Steamworks.NET's SteamAPI, SteamFriends, SteamUtils and SteamUser (Steam client; can't run here).
// Signed in only when GAME_STEAM=1; persona name from GAME_STEAM_NAME, else the machine's user name. No licence or
// purchase is ever granted by it.
using System;
using System.Text;

namespace Steamworks
{
    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default = 0,
        k_EActivateGameOverlayToWebPageMode_Modal = 1
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) => m_SteamID = id;

        public override string ToString() => m_SteamID.ToString();
    }

    public static class SteamAPI
    {
        internal static bool Initialized { get; private set; }

        /// <summary>True only when GAME_STEAM=1 says a client is running and signed in.</summary>
        public static bool Init()
        {
            if (!Initialized && Environment.GetEnvironmentVariable("GAME_STEAM") == "1")
            {
                Initialized = true;
                SteamUserStats.Load();
            }
            return Initialized;
        }

        /// <summary>As Steamworks.NET: an interface called before Init throws.</summary>
        internal static void TestIfAvailable()
        {
            if (!Initialized)
                throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            SteamAPI.TestIfAvailable();
            string name = Environment.GetEnvironmentVariable("GAME_STEAM_NAME");
            return string.IsNullOrEmpty(name) ? Environment.UserName : name;
        }

        /// <summary>No overlay here: the address is printed.</summary>
        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
            SteamAPI.TestIfAvailable();
            Console.WriteLine("Steam overlay: " + pchURL);
        }
    }

    public static class SteamUtils
    {
        /// <summary>The stand-in draws no overlay.</summary>
        public static bool IsOverlayEnabled()
        {
            SteamAPI.TestIfAvailable();
            return false;
        }
    }

    public static class SteamUser
    {
        /// <summary>An individual account id (base 76561197960265728) made from the persona name, the same on each run.</summary>
        public static CSteamID GetSteamID()
        {
            SteamAPI.TestIfAvailable();
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(SteamFriends.GetPersonaName()))
                hash = (hash ^ b) * 16777619;
            return new CSteamID(76561197960265728UL + hash);
        }
    }
}
