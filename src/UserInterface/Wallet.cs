/*
 * Shows the player's money and the quest parts budget every frame and nudges the money display
 * sideways whenever the amount changes. Awake records the display's resting x position and the
 * starting money; Update compares each frame's money to the stored value to detect changes. Both
 * read Player.INSTANCE, so it has to exist before Awake runs.
 */
using UnityEngine;
using TMPro;

namespace UserInterface
{
    class Wallet : MonoBehaviour
    {

        [SerializeField]
        TextMeshProUGUI playerMoneyDisplay;

        [SerializeField]
        TextMeshProUGUI questBudgetDisplay;

        [SerializeField]
        RectTransform moneyContainerRect;

        [SerializeField]
        RectTransform budgetContainerRect;

        [SerializeField]
        RectTransform moneyDisplayTransf;

        [SerializeField]
        GameObject questBudget;

        int playerMoneyLastFrame;
        float originPosX;

        public float MoveXFlash = 1f;
        public float TimeFlash = 0.3f;
        public LeanTweenType TweenFlash = LeanTweenType.easeInOutSine;

        void Awake() {
            originPosX = moneyDisplayTransf.anchoredPosition.x;
            playerMoneyLastFrame = Player.INSTANCE.Money;
        }

        void Update() {
            int current = Player.INSTANCE.Money;
            playerMoneyDisplay.text = current.ToString();

            // The budget panel shows only while a quest is active.
            if (Quest.CURRENT_QUEST != null) {
                // limiting the displayed value is less effort than taking the time to make sure that nothing ever assigns > MAX_BUDGET to PartsBudgetUsed
                questBudgetDisplay.text = string.Format("{0}/{1}", Mathf.Clamp(Quest.CURRENT_QUEST.PartsBudgetUsed, 0, Quest.CURRENT_QUEST.PartsBudget), Quest.CURRENT_QUEST.PartsBudget);
                questBudget.SetActive(true);
            }
            else {
                questBudget.SetActive(false);
            }

            // Containers take the size of their text rects each frame, so they follow the text
            // length.
            moneyContainerRect.sizeDelta = playerMoneyDisplay.rectTransform.sizeDelta;
            budgetContainerRect.sizeDelta = questBudgetDisplay.rectTransform.sizeDelta;

            if (current != playerMoneyLastFrame) {
                playerMoneyLastFrame = current;
                // Moves out by MoveXFlash over TimeFlash, then back to the resting x on
                // completion; with 1 and 0.3 the nudge lasts 0.6 seconds.
                LeanTween.moveX(moneyDisplayTransf, originPosX + MoveXFlash, TimeFlash).
                    setEase(TweenFlash).setOnComplete(() => { 
                        LeanTween.moveX(moneyDisplayTransf, originPosX, TimeFlash).setEase(TweenFlash); });
            }
        }
    }
}
