/*
 * Drives the mail screen. It builds one pooled list row per player letter, tracks which letter is
 * open and which are ticked for removal, and passes the open letter to LetterDisplay. Every change
 * (enable, refresh, delete, mark read) rebuilds the whole list through ShowLettersInstances, which
 * also clears the tick selection. Row order matches Player.INSTANCE.letters, and OpenLetter
 * depends on that order to find a letter's row by index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class MailWindow : MonoBehaviour
    {
        [SerializeField]
        LetterDisplay letterDisplay;

        [SerializeField] private GameObject letterInstancePrefab;
        [SerializeField] private Transform letterInstancesContainer;
        private ComponentPool<LettersDisplayInstance> letterInstacesPool;

        private List<PlayerLetter> selectedLetters = new List<PlayerLetter>();

        private PlayerLetter currentLetter;
        private List<LettersDisplayInstance> currentLetterDisplays = new List<LettersDisplayInstance>();

        // Makes refresh when other UI scripts needs it.
        public void RefreshMail()
        {
            if (letterInstacesPool == null)
                letterInstacesPool = new ComponentPool<LettersDisplayInstance>(letterInstancePrefab);

            ShowLettersInstances();
            // Besides rebuilding the list, a refresh clears the mail notification.
            Player.INSTANCE.ResetNotification(PcNotificationType.mail);
        }

        private void OnEnable()
        {
            if (letterInstacesPool == null)
                letterInstacesPool = new ComponentPool<LettersDisplayInstance>(letterInstancePrefab);

            // Enabling the window opens the first letter, or none when the list is empty.
            currentLetter = Player.INSTANCE.letters.Count > 0 ? Player.INSTANCE.letters[0] : null;
            ShowLettersInstances();
        }

        private void ShowLettersInstances()
        {
            letterInstacesPool.SetPooledActive(false);

            // The selection is cleared because SetLetter resets every row's toggle during the
            // rebuild.
            selectedLetters.Clear();
            currentLetterDisplays.Clear();

            for (int i = 0; i < Player.INSTANCE.letters.Count; i++)
            {
                LettersDisplayInstance l = letterInstacesPool.GetObj(letterInstancesContainer);
                l.SetLetter(Player.INSTANCE.letters[i], SelectLetterToRemove, OpenLetter);
                currentLetterDisplays.Add(l);
            }

            OpenLetter(currentLetter);
        }

        private void SelectLetterToRemove(bool select, PlayerLetter letter)
        {
            if (select && !selectedLetters.Contains(letter))
            {
                selectedLetters.Add(letter);
            }
            else if (!select && selectedLetters.Contains(letter))
            {
                selectedLetters.Remove(letter);
            }
        }

        /// <summary>
        /// With no letter passed in, the empty view is shown.
        /// </summary>
        private void OpenLetter(PlayerLetter letter)
        {
            if (letter != null)
            {
                if(currentLetter != letter)
                {
                    currentLetter = null;
                    currentLetter = letter;
                }

                for (int i = 0; i < currentLetterDisplays.Count; i++)
                {
                    currentLetterDisplays[i].SetLetterSelected(false);
                }

                // IndexOf works as a row index only because the rows were added in letter order.
                currentLetterDisplays[Player.INSTANCE.letters.IndexOf(currentLetter)].SelectLetter();
            }

            letterDisplay.OpenLetter(currentLetter);
        }

        public void RemoveLetters()
        {
            // The index is taken before deletion so that the next letter can be chosen relative to
            // the old position.
            int currentLetterIndex = Player.INSTANCE.letters.IndexOf(currentLetter);

            // Delete selected letters first
            if (selectedLetters.Count > 0)
            {
                for (int i = 0; i < selectedLetters.Count; i++)
                {
                    Player.INSTANCE.DeleteLetter(selectedLetters[i]);
                }

                if(selectedLetters.Contains(currentLetter))
                    currentLetter = null;
            }
            // If no letters are selected, delete the current one.
            else if (currentLetter != null)
            {
                Player.INSTANCE.DeleteLetter(currentLetter);
                currentLetter = null;
            }

            // If there are still letters left, set the one before the deleted one.
            if (currentLetter == null && Player.INSTANCE.letters.Count > 0)
            {
                // Picks the letter before the removed one. With A, B, C, D open on C (index 2) and
                // nothing ticked, C is deleted and index clamp(1, 0, 2) = 1 opens B. A null
                // current letter gives index -1, which clamps to the first letter.
                currentLetter = Player.INSTANCE.letters[Mathf.Clamp(currentLetterIndex-1, 0, Player.INSTANCE.letters.Count-1)];
            }

            ShowLettersInstances();
        }

        public void MarkAsRead()
        {
            // Only ticked letters are marked; the rebuild then unbolds them and clears the ticks.
            for (int i = 0; i < selectedLetters.Count; i++)
            {
                selectedLetters[i].MarkRead();
            }

            ShowLettersInstances();
        }
    }
}
