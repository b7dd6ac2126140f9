/*
 * Renders one row of the mail list: the title term, sender, short date, a bold title while unread,
 * a remove toggle and an open button. SetLetter rebinds the row for reuse and routes the toggle
 * and click callbacks to the owner with the row's current letter. SelectLetter marks the letter
 * read and shows the highlight image.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class LettersDisplayInstance : MonoBehaviour
    {
        [SerializeField] private Localize letterTitle;
        [SerializeField] private TextMeshProUGUI letterSender;
        [SerializeField] private TextMeshProUGUI letterTitleText;
        [SerializeField] private TextMeshProUGUI letterDate;
        [SerializeField] private Image instanceImage;
        [SerializeField] private Toggle toggleToRemove;
        [SerializeField] private Button letterButton;

        private PlayerLetter currentLetter;

        public void SetLetter(PlayerLetter letter, Action<bool, PlayerLetter> onSelectRemove, Action<PlayerLetter> onSelect)
        {
            currentLetter = null;
            currentLetter = letter;

            SetLetterText(letterTitle, letter.letterTitleKey);
            letterSender.text = letter.letterSender;
            letterTitleText.fontStyle = letter.isRead ? FontStyles.Normal : FontStyles.Bold;
            letterDate.text = letter.letterShortDate;

            // Resetting without notify clears a reused row's tick without firing the old remove
            // callback.
            toggleToRemove.SetIsOnWithoutNotify(false);
            toggleToRemove.onValueChanged.RemoveAllListeners();
            // The callbacks read the currentLetter field, so they follow whatever letter the row
            // was last bound to.
            toggleToRemove.onValueChanged.AddListener((bool isOn) => onSelectRemove(toggleToRemove.isOn, currentLetter));

            letterButton.onClick.RemoveAllListeners();
            letterButton.onClick.AddListener(() => onSelect(currentLetter));

            SetLetterSelected(false);
        }

        private void SetLetterText(Localize localize, string localizedKey)
        {
            localize.SetTerm(localizedKey);
        }

        public void SelectLetter()
        {
            currentLetter.MarkRead();
            letterTitleText.fontStyle = FontStyles.Normal;
            SetLetterSelected(true);
        }

        public void SetLetterSelected(bool selected)
        {
            instanceImage.enabled = selected;
        }
    }
}
