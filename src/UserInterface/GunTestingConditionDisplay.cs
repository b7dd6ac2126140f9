/*
 * Shows one test condition of a gun as a localized name, a localized state label and a row of
 * bars, with the bar for the current state highlighted. The condition can be the fire selector, a
 * chambered bullet or the hammer. ShowCondition binds the display to an animator and a condition
 * type, builds the bar row from a pool, then calls UpdateConditionState to fill in the state.
 * Later calls to UpdateConditionState only take effect when their type matches the bound one, so a
 * window can send one change to every display. The animator reference is kept and read again on
 * each update.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

namespace UserInterface
{
    public class GunTestingConditionDisplay : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI conditionName;
        [SerializeField] private TextMeshProUGUI conditionState;
        [SerializeField] private GameObject conditionSelectionBar;
        [SerializeField] private RectTransform selectionBarsContainer;
        [SerializeField] private Color barSelected;
        [SerializeField] private Color barNotSelected;


        /// <summary>
        /// Created on the first call to ShowConditionSelectionBars from the conditionSelectionBar
        /// prefab, then reused for every later condition.
        /// </summary>
        private ComponentPool<Image> selectionBarPool;
        private TestingConditionType testingConditionType;
        /// <summary>
        /// Bars of the current condition in order; a bar's index is the state index that
        /// UpdateConditionSelectionBars compares against.
        /// </summary>
        private List<Image> selectionBars = new List<Image>();
        private Controllers.GunAnimator testingGunAnimator;

        public void ShowCondition(TestingConditionType conditionType, Controllers.GunAnimator gunAnimator)
        {
            testingGunAnimator = null;
            testingGunAnimator = gunAnimator;
            testingConditionType = conditionType;
            switch (conditionType)
            {
                case TestingConditionType.FireSelector:
                    conditionName.text = LocalizationManager.GetTranslation("GunsData/GUN_TEST_CONDITION_FIRE_SELECTOR");
                    // The fire selector gets one bar per entry in animData.FireModes, so a gun
                    // with three modes shows three bars.
                    ShowConditionSelectionBars(gunAnimator.animData.FireModes.Count);
                    break;
                case TestingConditionType.Bullet:
                    conditionName.text = LocalizationManager.GetTranslation("GunsData/GUN_TEST_CONDITION_BULLET");
                    // Bullet and Hammer are two-state conditions: bar 0 stands for false and bar 1
                    // for true, matching the Convert.ToInt16 calls in UpdateConditionState.
                    ShowConditionSelectionBars(2);
                    break;
                case TestingConditionType.Hammer:
                    conditionName.text = LocalizationManager.GetTranslation("GunsData/GUN_TEST_CONDITION_HAMMER");
                    ShowConditionSelectionBars(2);
                    break;
            }
            UpdateConditionState(conditionType);
        }

        public void UpdateConditionState(TestingConditionType type)
        {
            // Updates for other condition types are ignored, so a caller can pass one changed type
            // to every display.
            if (testingConditionType != type)
                return;
            switch (testingConditionType)
            {
                case TestingConditionType.FireSelector:
                    conditionState.text = LocalizationManager.GetTranslation(testingGunAnimator.mFireMode.ToString());
                    // IndexOf returns -1 when the current mode is not in FireModes; then no bar
                    // index matches and every bar is drawn unselected.
                    UpdateConditionSelectionBars(testingGunAnimator.animData.FireModes.IndexOf(testingGunAnimator.mFireMode));
                    break;
                case TestingConditionType.Bullet:
                    conditionState.text = testingGunAnimator.BulletInChamber ? LocalizationManager.GetTranslation("GAME_UI/L_TESTING_CHAMBER_LOADED") : LocalizationManager.GetTranslation("GAME_UI/L_TESTING_CHAMBER_EMPTY");
                    // Convert.ToInt16 turns true into 1 and false into 0, so a loaded chamber
                    // highlights the second bar and an empty one the first.
                    UpdateConditionSelectionBars(System.Convert.ToInt16(testingGunAnimator.BulletInChamber));
                    break;
                case TestingConditionType.Hammer:
                    conditionState.text = testingGunAnimator.HammerCocked ? LocalizationManager.GetTranslation("GAME_UI/L_TESTING_HAMMER_CHARGED") : LocalizationManager.GetTranslation("GAME_UI/L_TESTING_HAMMER_NOT_CHARGED");
                    UpdateConditionSelectionBars(System.Convert.ToInt16(testingGunAnimator.HammerCocked));
                    break;
            }
        }

        private void ShowConditionSelectionBars(int amount)
        {
            if (selectionBarPool == null)
                selectionBarPool = new ComponentPool<Image>(conditionSelectionBar);
            // Hides the bars left from an earlier condition before requesting the new amount.
            selectionBarPool.SetPooledActive(false);
            selectionBars.Clear();
            for (int i = 0; i < amount; i++)
            {
                Image bar = selectionBarPool.GetObj(selectionBarsContainer);
                selectionBars.Add(bar);
                bar.color = barNotSelected;
            }
        }

        private void UpdateConditionSelectionBars(int selected)
        {
            // An index above Count changes nothing; an index equal to Count passes the check but
            // matches no bar, so every bar is set unselected.
            if (selectionBars.Count >= selected)
            {
                for (int i = 0; i < selectionBars.Count; i++)
                {
                    // When selected is in range, exactly one bar gets the selected color.
                    selectionBars[i].color = i == selected ? barSelected : barNotSelected;
                }
            }
        }
    }
}
