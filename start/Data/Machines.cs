// The data that the machines rest on: a pistol whose barrel crown comes dinged (a damaged copy of its case prefab,
// registered as the pistol's prefab for that special damage) for the lathe, a shotgun whose trigger group comes broken
// (a part that the CNC mill makes from a steel block), a shotgun whose wooden forend comes broken (made on the
// woodworking machine), and a shotgun that the client wants in its sporting configuration, whose barrel the lathe
// threads for chokes and whose trigger group the CNC mill lightens (each modified part another template of the part):
// four starting contracts.
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static partial class GameData
    {
        public static GameObject PistolCrown, ShotgunTrigger, ShotgunForend, ShotgunSporting;
        public static Template ShotgunChokeBarrel, ShotgunLightTrigger;

        /// <summary>Adds the machines' data once per run to the lists that the game reads.</summary>
        public static void BuildMachines()
        {
            if (PistolCrown)
                return;
            // A copy of the pistol's case made a prefab of its own (under a prefab's root), with the damage on its barrel.
            GameObject dinged = Object.Instantiate(Pistol.Prefab, Make.Prefab("Damaged guns").transform);
            dinged.name = "Case pistol dinged";
            Part barrel = dinged.GetComponentInChildren<Gun>().GetPartByName("barrel");
            Make.Set(Make.Go<Damage>("Dinged crown", barrel.transform), "mProperty", ExtraProperty.BarrelMuzzleCrownDinged, "mPart", barrel);
            Pistol.PrefabsDamaged.Add(new TemplGun.DamageToPrefab { DamageType = ExtraProperty.BarrelMuzzleCrownDinged, Prefab = dinged });

            PistolCrown = Contract("PISTOL_CROWN", Pistol, 350, 50, Quest.Skill.Repair);
            PistolCrown.GetComponent<Quest>().GunSpecialDamage = ExtraProperty.BarrelMuzzleCrownDinged;
            Template trigger = PartTemplate(Shotgun, "trigger_group");
            trigger.canCreateOnMachine = MachineToCreatePart.cnc;
            ShotgunTrigger = Broken(Contract("SHOTGUN_TRIGGER", Shotgun, 420, 150, Quest.Skill.Repair), trigger);
            ShotgunForend = Broken(Contract("SHOTGUN_FOREND", Shotgun, 380, 100, Quest.Skill.Repair), PartTemplate(Shotgun, "forend"));

            Template shotgunBarrel = PartTemplate(Shotgun, "barrel");
            ShotgunChokeBarrel = Modified(shotgunBarrel, "choke", 190);
            ShotgunLightTrigger = Modified(trigger, "light", 140);
            // The lightened trigger group fires the gun at the testing table as the trigger group does.
            Shotgun.GunAnimationData.testFire.partsToTest.Add(ShotgunLightTrigger);
            Shotgun.Configurations.Add(new TemplGun.ConfigForGun { ID = 1, configNameLocKey = "Guns/CONFIG_SPORTING", configDescriptionLocKey = "Guns/CONFIG_SPORTING_DESC", gunConfigBaseValue = 380,
                UISprite = BlankSprite, statisticsModificators = new GunStatistics[0], ReplaceMeshes = { OnMachine(shotgunBarrel, ShotgunChokeBarrel), OnMachine(trigger, ShotgunLightTrigger) } });
            ShotgunSporting = Contract("SHOTGUN_SPORTING", Shotgun, 450, 80, Quest.Skill.Repair);
            ShotgunSporting.GetComponent<Quest>().DesiredSubConfigIndex = 1;
            StartingContracts.AddRange(new[] { PistolCrown, ShotgunTrigger, ShotgunForend, ShotgunSporting });
        }

        /// <summary>The template of a part as a machine modifies it: a copy of the original's under an ID, name and price of its own.</summary>
        private static Template Modified(Template original, string suffix, int price)
        {
            Template t = Object.Instantiate(original);
            t.name = original.name + " " + suffix;
            t.PartID = original.PartID + "_" + suffix;
            t.LocKeyPartName = original.LocKeyPartName + "_" + suffix.ToUpperInvariant();
            t.Price = price;
            t.VisibleInShop = false;
            return t;
        }

        /// <summary>A configuration's swap of a part for its modified template, done on a machine.</summary>
        private static TemplGun.ReplacePartMesh OnMachine(Template original, Template modified)
            => new TemplGun.ReplacePartMesh { ModifyOnMachine = true, originalTemplate = new List<Template> { original }, swapForTemplate = modified };

        private static GameObject Broken(GameObject contract, Template part)
        {
            contract.GetComponent<Quest>().PartsInitialQuality.DamagedParts = new PartsQualContainer(new List<Template> { part }, 1);
            return contract;
        }
    }
}
