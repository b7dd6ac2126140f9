using Start;
using UnityEngine;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class Scratch
    {
        static void Log(string s) => System.IO.File.AppendAllText("/tmp/scratch.log", s + "\n");
        [Fact]
        public void T() => Isolated.Run(() =>
        {
            NewGame();
            GameData.Auctions.GetByName("Auctions/PISTOL_GOOD", out AuctionItem good);
            Internetz.INSTANCE.GenerateAuctionFromPrefab(good, GameData.Auctions).AuctionWon(100);
            Run("wait 1", "hold D", "wait 2", "release D", "click Case pistol(Clone)", "click Yes", "wait 5", "click TakeGun", "wait 3");
            Log("player at " + Player.INSTANCE.transform.position);
            Walk(2, 0);
            Log("player at " + Player.INSTANCE.transform.position);
            Log(Host.Execute("click TestingTable")); Run("wait 3");
            Log("ws " + Player.CURRENT_WORKSPACE + " cam " + Camera.main.transform.position);
            Collider c = GameObject.Find("magazine mesh").GetComponent<Collider>();
            Vector3 sp = Camera.main.WorldToScreenPoint(c.bounds.center);
            Ray r = Camera.main.ScreenPointToRay(sp);
            Log("mag " + c.bounds.center + " sp " + sp + " cam fwd " + Camera.main.transform.forward + " enabled " + c.enabled + " active " + c.gameObject.activeInHierarchy + " parent " + c.transform.parent?.name + " count " + System.Linq.Enumerable.Count(Object.FindObjectsOfType<Transform>(), t => t.name == "magazine mesh"));
            foreach (RaycastHit h in Physics.RaycastAll(r, 100f))
                Log("hit " + h.collider.name + " d " + h.distance + " layer " + h.collider.gameObject.layer);
            Log(Host.Execute("click magazine mesh")); Run("wait 2");
            Log(Host.Screen());
        });
    }
}
