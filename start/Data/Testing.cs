// The guns' test at the testing table: the part that the player uses for each test action (the magazine or the
// magazine cap loads, the slide, the forend or the rifle's bolt carrier cocks, the frame or the trigger group fires, the
// grips' safety or the receiver's moves the selector) and the tests in their order: load, cock, trigger on Safe, fire,
// back to Safe. A test takes the last part of the gun's configuration that its list names, and a click on a part runs
// the first of its tests: the slim pistol, without grips, moves its selector on the barrel, the one part that no
// other test takes.
using System.Collections.Generic;

namespace Start
{
    public static partial class GameData
    {
        private static bool testingBuilt;

        /// <summary>Once per run (the guns' tests are read when a gun is first tested).</summary>
        public static void BuildTesting()
        {
            if (testingBuilt)
                return;
            testingBuilt = true;
            Testing(Pistol, "magazine", "slide", "frame", "barrel", "grips");
            Testing(Shotgun, "magazine_cap", "forend", "trigger_group", "receiver");
            Testing(Rifle, "magazine", "bolt_carrier", "trigger_group", "receiver");
        }

        private static void Testing(TemplGun gun, string reload, string cock, string fire, params string[] selector)
        {
            AnimGunData data = gun.GunAnimationData;
            data.testReload.partsToTest.Add(PartTemplate(gun, reload));
            data.testCock.partsToTest.Add(PartTemplate(gun, cock));
            data.testFire.partsToTest.Add(PartTemplate(gun, fire));
            foreach (string part in selector)
                data.testSelector.partsToTest.Add(PartTemplate(gun, part));
            gun.Testing = new List<OperationsForTests> { OperationsForTests.Reload, OperationsForTests.Cock, OperationsForTests.FireSafe,
                OperationsForTests.FireSemi, OperationsForTests.SetSafe };
        }
    }
}
