/*
 * Lists one condition display for each configured testing type of a gun.
 * ShowGunTestingConditionsWindow opens the window, hides the previous displays and binds a fresh
 * display per type to the gun's animator. It then starts ReloadWindow to redo the layout.
 * UpdateTestingConditionsWindow passes a changed type to every display, and each display ignores
 * types other than its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class GunTestingConditionsWindow : WindowWithAutomaticLayout
    {
        [SerializeField] private List<TestingConditionType> testingTypes;
        [SerializeField] private GameObject conditionDisplay;
        [SerializeField] private RectTransform conditionDisplaysContainer;

        private ComponentPool<GunTestingConditionDisplay> conditionDisplaysPool;
        private List<GunTestingConditionDisplay> conditionDisplays = new List<GunTestingConditionDisplay>();

        public void ShowGunTestingConditionsWindow(Gun gun)
        {
            OpenWindow(true);
            if (conditionDisplaysPool == null)
                conditionDisplaysPool = new ComponentPool<GunTestingConditionDisplay>(conditionDisplay);
            // Hides the rows of a previously shown gun so they do not stay visible next to the new
            // ones.
            conditionDisplaysPool.SetPooledActive(false);
            conditionDisplays.Clear();

            for (int i = 0; i < testingTypes.Count; i++)
            {
                GunTestingConditionDisplay gunDisplay = conditionDisplaysPool.GetObj(conditionDisplaysContainer);
                conditionDisplays.Add(gunDisplay);
                gunDisplay.ShowCondition(testingTypes[i], gun.mAnimCtrl);
            }
            // Runs after all displays are added, so the layout covers every row.
            StartCoroutine(ReloadWindow());
        }

        public void UpdateTestingConditionsWindow(TestingConditionType type)
        {
            for (int i = 0; i < conditionDisplays.Count; i++)
            {
                conditionDisplays[i].UpdateConditionState(type);
            }
        }

    }
}
