/*
 * Shows a finished quest with its net profit, which is the reward minus the money spent.
 */
namespace UserInterface
{
    public class QuestFinishedUI : QuestListingDisplay
    {
        public void Setup(Quest quest)
        {
            Setup(quest, $"${quest.Reward - quest.MoneySpent}", true);
        }
    }
}
