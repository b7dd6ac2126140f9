// The data that the assembly table's job rests on: a starting contract on the pistol that must be stripped completely,
// whose barrel comes damaged (to be replaced by a bought one) and that the client wants in its slim configuration
// (without grips).
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static partial class GameData
    {
        public static GameObject PistolOverhaul;

        /// <summary>Adds the contract once per run to the starting contracts.</summary>
        public static void BuildAssembly()
        {
            if (PistolOverhaul)
                return;
            PistolOverhaul = Contract("PISTOL_OVERHAUL", Pistol, 380, 120, Quest.Skill.Repair);
            Quest q = PistolOverhaul.GetComponent<Quest>();
            q.requiresCompleteDisassembly = true;
            q.DesiredSubConfigIndex = 1;
            q.PartsInitialQuality.DamagedParts = new PartsQualContainer(new List<Template> { PartTemplate(Pistol, "barrel") }, 1);
            // No part can be missing (the grips that the slim configuration drops must be taken off and stored).
            q.PartsInitialQuality.MissingParts = new PartsQualContainer(new List<Template>(), 0);
            StartingContracts.Add(PistolOverhaul);
        }
    }
}
