// The Workshop scene's testing table (TestingTable): a gun brought to it is lifted and tested by using its parts (the
// guns' test data: GameData.BuildTesting), while the conditions window (GunTestingConditionsWindow) shows the fire
// selector, the chamber and the hammer.
using System.Collections.Generic;
using EPOOutline;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildWorkshopTesting()
        {
            GameData.BuildTesting();

            TestingTable table = WorkTable<TestingTable>("TestingTable", 4f, "Workspace/TESTING_TABLE");
            table.InteractionLocator = Place("TestingHands", new Vector3(4f, 1.3f, 0.6f), table.transform);
            table.GunPlacementLocator = Place("TestingTableTop", new Vector3(4f, 1f, 0.7f), table.transform);

            if (!Bare("gunTestingConditionsWindow", out GunTestingConditionsWindow window, out Transform content))
                return;
            GameObject display = UIPrefab("TestingCondition", typeof(GunTestingConditionDisplay));
            Make.Set(display.GetComponent<GunTestingConditionDisplay>(), "conditionName", Make.Text("Condition", display.transform),
                "conditionState", Make.Text("State", display.transform), "conditionSelectionBar", UIPrefab("Bar", typeof(Image)),
                "selectionBarsContainer", Make.UI("Bars", display.transform).transform, "barSelected", Color.green, "barNotSelected", Color.gray);
            Make.Set(window, "testingTypes", new List<TestingConditionType> { TestingConditionType.FireSelector, TestingConditionType.Bullet, TestingConditionType.Hammer },
                "conditionDisplay", display, "conditionDisplaysContainer", Make.UI<VerticalLayoutGroup>("Conditions", content).transform);
        }

        /// <summary>A work table (layer Workspace) with its name, icon, help page and the camera's place in front. The testing
        /// table, the customization table, the safe and the presentation table stand in a row right of the entrance, before
        /// the shipping area (z = 0.6, x from 4 to 8.5): the player walks there from the entrance.</summary>
        private static T WorkTable<T>(string name, float x, string nameKey, Transform parent = null) where T : Workspace
        {
            T table = Make.Go(name, parent, typeof(BoxCollider), typeof(Outlinable), typeof(T)).GetComponent<T>();
            table.transform.position = new Vector3(x, 0.8f, 0.6f);
            table.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.3f, 0.5f);
            table.gameObject.layer = 10;
            table.NameKey = table.workspaceNameLocalizationKey = nameKey;
            table.workspaceIcon = GameData.BlankSprite;
            table.mHelpSet = HelpPages(table.gameObject, nameKey.Replace("Workspace/", "Help/"));
            table.mCameraPosRot = Place(name + "View", new Vector3(x, 1.3f, -0.6f), table.transform);
            return table;
        }
    }
}
