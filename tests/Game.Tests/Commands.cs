// The start's commands as the tests give them: each must find what it names. A new game, a contract's Accept on the job
// board, a hold on a world object, a walk, an auction run to its end and the good pistol won at one, as a player does them
// with the commands.
using System.Globalization;
using System.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public static class Commands
    {
        /// <summary>Carries out the commands, each of which must find what it names.</summary>
        public static void Run(params string[] lines)
        {
            foreach (string line in lines)
                Assert.Equal("", Host.Execute(line));
        }

        /// <summary>Boots to the main menu and starts a new game (after the lines, e.g. the developer's progress level) for
        /// the profile that the profile line makes or picks; then the menu camera's move, the loading screen, the workshop.</summary>
        public static void NewGame(string profile = "type ProfileName Tester", params string[] before)
        {
            Host.Boot();
            Run("wait 15");
            Run(before);
            Run("click NewGame", profile, "wait 15");
        }

        /// <summary>The job board's Accept of the contract (its place on the board, as the game lists them).</summary>
        public static string Accept(string key) => "click Accept " + (Internetz.INSTANCE.AvailableQuests.FindIndex(q => q.localizationKeyTitle == "Quests/" + key) + 1);

        /// <summary>Holds the left button on a world object, then waits: the commands put the cursor on an object only by
        /// clicking it, so the object is clicked first.</summary>
        public static void Hold(string name, float wait = 2f) => Run("click " + name, "hold Mouse0", "wait 0.6", "release Mouse0", "wait " + Number(wait));

        /// <summary>Walks (forward or back, then sideways, as the player faces; a second a metre) to stand at x, z.</summary>
        public static void Walk(float x, float z)
        {
            Transform p = Player.INSTANCE.transform;
            Vector3 d = Quaternion.Inverse(p.rotation) * (new Vector3(x, p.position.y, z) - p.position);
            foreach ((float distance, string key) in new[] { (d.z, d.z > 0 ? "W" : "S"), (d.x, d.x > 0 ? "D" : "A") })
                if (Mathf.Abs(distance) > 0.1f)
                    Run("hold " + key, "wait " + Number(Mathf.Abs(distance) - 0.07f), "release " + key, "wait 1");
        }

        /// <summary>Runs the auction on the PC's screen to its end, raising by 5 whenever a bidder outbids the player (when raise).</summary>
        public static void Auction(bool raise)
        {
            while (Host.Screen().Contains("auctions.example/auction"))
            {
                if (raise)
                    Run("click Bid5");
                Run("wait 1");
            }
        }

        /// <summary>The good pistol (on offer when Random was seeded with 2 before the new game) won at auction on the PC,
        /// raising whenever outbid: its case opened at the shipping area and the gun taken in hand (the player then stands
        /// at the entrance).</summary>
        public static Quest WinGoodPistol()
        {
            int good = Internetz.INSTANCE.AvailableItemsForPurchase.FindIndex(a => a.NameKey == "Auctions/PISTOL_GOOD") + 1;
            Run("click PC", "click AuctionsLink", "click OpenAuction " + good, "click JoinAuction");
            Auction(true);
            Quest won = Quest.ACTIVE_QUESTS.Last();
            Run("click LeavePC", "wait 1");
            Walk(2f, 0f);
            Run("click " + won.mCase.transform.parent.name, "click Yes", "wait 5", "click TakeGun", "wait 3");
            Assert.Same(won.mGun, Player.INSTANCE.CarriedGun);
            return won;
        }

        private static string Number(float f) => f.ToString(CultureInfo.InvariantCulture);
    }
}
