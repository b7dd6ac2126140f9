// The data that the machines rest on: a pistol whose barrel crown comes dinged (a damaged copy of its case prefab,
// registered as the pistol's prefab for that special damage) for the lathe, a shotgun whose trigger group comes broken
// (a part that the CNC mill makes from a steel block) and a shotgun whose wooden forend comes broken (made on the
// woodworking machine): three starting contracts.
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static partial class GameData
    {
        public static GameObject PistolCrown, ShotgunTrigger, ShotgunForend;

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
            StartingContracts.AddRange(new[] { PistolCrown, ShotgunTrigger, ShotgunForend });
        }

        private static GameObject Broken(GameObject contract, Template part)
        {
            contract.GetComponent<Quest>().PartsInitialQuality.DamagedParts = new PartsQualContainer(new List<Template> { part }, 1);
            return contract;
        }
    }
}
