/*
 * Rebuilds a plain debug Text every frame. It shows the current quest's phase, title and
 * description, or "none", followed by the player's money and carried item.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

//simple non localize UI element for debugging
[RequireComponent (typeof (Text))]
public class DEBUG_PlayerUI : MonoBehaviour
{
    private Text mText;

    private void Awake()
    {
        mText = GetComponent<Text>();
    }

    private void Update()
    {
        StringBuilder builder = new StringBuilder();

        int amountOfQuests = Quest.ACTIVE_QUESTS.Count;

        Quest currentQuest = Quest.CURRENT_QUEST;

        // The quest's bool conversion picks the branch, and the count of open quests is shown only
        // when there is a current quest.
        if (currentQuest)
        {
            builder.Append(string.Format("Current Quest phase: {0} titled: {1} described: {2}",
                currentQuest.CurrentPhase,
                currentQuest.Title,
                currentQuest.Description));

            builder.Append(string.Format("\nTotal Quests open: {0}", amountOfQuests));

        } else
        {
            builder.Append("Current Quest: none");
        }

        builder.Append(string.Format("\nMoney: {0}\nIn hand now: {1}", Player.INSTANCE.Money, Player.INSTANCE.CarriedItem));

        mText.text = builder.ToString();
    }
}
