// The data of the prologue's tutorial: the first contract that the tutorial hands the player (a pistol, wanted slim, whose
// slide it makes dirty and whose magazine it damages), the second contract, and the player's own gun that the range
// preparation puts in the safe; and the blank mesh that the developers' mesh editor works on.
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static partial class GameData
    {
        public static GameObject TutorialContract, SecondTutorialContract, OwnGun;
        public static Template TutorialDirtyPart, TutorialBrokenPart;

        /// <summary>Makes the tutorial's contracts once per run.</summary>
        public static void BuildTutorials()
        {
            if (TutorialContract)
                return;
            TutorialContract = Contract("TUTORIAL_FIRST", Pistol, 200, 100, Quest.Skill.Maintenance);
            TutorialDirtyPart = PartTemplate(Pistol, "slide");
            TutorialBrokenPart = PartTemplate(Pistol, "magazine");
            // The gun comes with the faults that the tutorial shows (so the contract needs the gun stripped), and goes to
            // the assembly table first.
            Quest q = TutorialContract.GetComponent<Quest>();
            q.PartsInitialQuality.DirtyParts = new PartsQualContainer(new List<Template> { TutorialDirtyPart }, 1);
            q.PartsInitialQuality.DamagedParts = new PartsQualContainer(new List<Template> { TutorialBrokenPart }, 1);
            q.RequireWorkshopTesting = false;
            // The client wants the slim configuration: the tutorial has the player mount it at the assembly table.
            q.DesiredSubConfigIndex = 1;
            SecondTutorialContract = Contract("TUTORIAL_SECOND", Shotgun, 300, 120, Quest.Skill.Maintenance, dirty: 2);
            OwnGun = Contract("OWN_GUN", Shotgun, 0, 0);
        }

        /// <summary>A blank mesh to edit: a box of 4 cm, so that a face's corners lie within the editor's reach of its middle.</summary>
        public static Mesh EditableMesh()
        {
            Mesh mesh = Box(0.02f, new Color32(200, 200, 200, 255));
            mesh.RecalculateNormals();
            return mesh;
        }
    }
}
