/*
 * Shows one mail letter: its localized message, sender and date, plus one pooled button per mail
 * action, or a no-letters notice when given null. Each button click runs the mail command through
 * Quests.Mail. On success it may disable that button, or every button of the letter, by clearing
 * the Active flags stored on the letter, so reopening the letter shows them disabled.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class LetterDisplay : MonoBehaviour
    {
        [SerializeField] private Localize letterMessage;
        [SerializeField] private TextMeshProUGUI letterSender;
        [SerializeField] private TextMeshProUGUI letterDate;
        [SerializeField] private GameObject messageContent;
        [SerializeField] private GameObject noLettersInfo;

        [SerializeField] private GameObject buttonPrefab;
        [SerializeField] private Transform buttonsParent;
        private ComponentPool<Button> buttonsPool;

        public void OpenLetter(PlayerLetter letter)
        {
            // The pool is created lazily here, so the prefab must be assigned before the first
            // call.
            if (buttonsPool == null)
                buttonsPool = new ComponentPool<Button>(buttonPrefab);
            noLettersInfo.SetActive(false);

            // Hiding all pooled buttons first lets the previous letter's buttons be reused for
            // this one.
            buttonsPool.SetPooledActive(false);

            if (letter != null)
            {
                SetLetterText(letterMessage, letter.letterMessageKey);
                letterSender.text = letter.letterSender;
                letterDate.text = letter.letterLongDate;
                messageContent.SetActive(true);

                for (int i = 0; i < letter.buttons.Count; i++)
                {
                    Button b = buttonsPool.GetObj(buttonsParent);
                    b.GetComponentInChildren<TextMeshProUGUI>().text = letter.buttons[i].BtText;
                    // Pooled buttons keep their old listeners, so those are cleared before
                    // rebinding.
                    b.onClick.RemoveAllListeners();
                    // Copying to a local gives each closure its own MailButton; capturing the
                    // shared loop counter would not.
                    Quests.Mail.MailButton mailBtn = letter.buttons[i];
                    // After the click, interactable is read again from Active, which ButtonClick
                    // may have just cleared.
                    b.onClick.AddListener(() => { ButtonClick(letter, mailBtn); b.interactable = mailBtn.Active; });
                    b.interactable = mailBtn.Active;
                }
            }
            else
            {
                messageContent.SetActive(false);
                noLettersInfo.SetActive(true);
            }
            gameObject.SetActive(true);
        }

        private void SetLetterText(Localize localize, string localizedKey)
        {
            localize.SetTerm(localizedKey);
        }

        private void ButtonClick(PlayerLetter l, Quests.Mail.MailButton m)
        {
            if(Quests.Mail.MAIL_BUTTON_CLICK(m.Command, m.Argument))
            {
                if (m.DisableMailIfButtonExecutes)
                {
                    foreach (var b in buttonsPool.Pooled)
                    {
                        b.interactable = false;
                    }

                    foreach (var mb in l.buttons)
                    {
                        mb.Active = false;
                    }
                }

                if (m.DisableSelfIfButtonExecutes)
                {
                    m.Active = false;
                }
            }
        }
    }
}
