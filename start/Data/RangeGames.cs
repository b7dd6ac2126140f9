// The data that the range games rest on beyond the pistol and the shotgun: the rifle whose GunID (AK47) is the only
// one that the sharpshooter game takes (TargetShootingTypeSelectionWindow), with a bolt carrier to cock it and a trigger
// group to fire it at the testing table, and a starting contract on it, so that the rifle can be brought to the range
// in the truck.
using System.Collections.Generic;
using Controllers;
using UnityEngine;

namespace Start
{
    public static partial class GameData
    {
        public static TemplGun Rifle;

        /// <summary>Adds the rifle and its contract once per run, registered with the lists that the game reads.</summary>
        public static void BuildRangeGames()
        {
            if (Rifle)
                return;
            Rifle = Gun("AK47", "RIFLE", new[] { TagOfGun.Rifle, TagOfGun.AssaultRifle, TagOfGun.Long }, new List<FireMode> { FireMode.Safe, FireMode.SemiAuto, FireMode.FullAuto }, 30,
                P("receiver", null, Substance.steel, PtGroup.Receiver, 260, 0f, 0f),
                P("barrel", "receiver", Substance.steel, PtGroup.Barrel, 140, 0.4f, 0.03f),
                P("magazine", "receiver", Substance.steel, PtGroup.Magazine, 30, 0.05f, -0.1f),
                P("bolt_carrier", "receiver", Substance.steel, PtGroup.Bolt, 70, 0.05f, 0.03f, null, "magazine"),
                P("trigger_group", "receiver", Substance.steel, PtGroup.Trigger, 90, -0.05f, -0.04f),
                P("stock", "receiver", Substance.wood, PtGroup.Stock, 80, -0.35f, -0.02f));
            // A rifle for long range: accurate, steady in the hands, 600 rounds a minute (GunAnimator reads rounds per minute).
            foreach (GunStatistics stat in Rifle.GunStats.visibleStats)
                stat.value = stat.statisticType == GunStatisticsType.RateOfFire ? 600f : stat.statisticType == GunStatisticsType.ClipSize ? stat.value : 0.9f;
            // The client wants the rifle cleaned (its magazine comes dirty) and tried at the range: it scores there before it goes back.
            GameObject sighting = Contract("RIFLE_SIGHTING", Rifle, 450, 80, Quest.Skill.Maintenance);
            sighting.GetComponent<Quest>().PartsInitialQuality.DirtyParts = new PartsQualContainer(new List<Template> { PartTemplate(Rifle, "magazine") }, 1);
            sighting.GetComponent<Quest>().RequirePoints = 10f;
            StartingContracts.Add(sighting);
        }
    }
}
