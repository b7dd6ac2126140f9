/*
 * A type-ahead gun name box that filters the shop, the quests, or both. Awake indexes every gun by
 * its lowercase name and hooks the input field. Each change to the text fills up to three selector
 * buttons with names containing it, then checks the text; ending an edit also checks it. An exact
 * match, ignoring case, sets the filter and rewrites the text in the gun's own spelling; any other
 * text clears the filters. Either target may be left unassigned.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class GunNameFilter : MonoBehaviour
    {
        #region editor fields
        [SerializeField] private ShopForBasicParts shop;
        [SerializeField] private QuestUI quests;
        [SerializeField] private TMP_InputField nameInput;
        [SerializeField] private GameObject gunSelectorsContainer;
        [SerializeField] private List<GunFilterSelector> gunSelectors;
        #endregion

        private int maxSelectorsVisible = 3;
        private Dictionary<string, TemplGun> allGuns = new Dictionary<string, TemplGun>();

        private void Awake()
        {
            allGuns.Clear();
            foreach (var gun in TemplGun.ALL_GUNS)
            {
                // Dictionary.Add throws if two guns share a name once case is ignored.
                allGuns.Add(gun.GunName.ToLowerInvariant(),gun);
            }
            nameInput.onEndEdit.AddListener(CheckGunName);
            nameInput.onValueChanged.AddListener(UpdateInput);
        }

        private void OnEnable()
        {
            nameInput.text = "";
            HideGunsSelection();
        }

        private void HideGunsSelection(int disableFrom = 0)
        {
            for (int i = disableFrom; i < gunSelectors.Count; i++)
            {
                gunSelectors[i].gameObject.SetActive(false);
            }
            // The container stays visible only when at least one selector is filled; disableFrom
            // is the number of filled selectors.
            gunSelectorsContainer.SetActive(disableFrom > 0);
        }

        private void CheckGunName(string input)
        {
            if (allGuns.ContainsKey(input.ToLowerInvariant()))
            {
                nameInput.SetTextWithoutNotify(allGuns[input.ToLowerInvariant()].GunName);
                if (shop != null)
                {
                    shop.UserSetFilterByGunName(allGuns[input.ToLowerInvariant()]);
                }
                if (quests != null)
                {
                    quests.UserSetFilterByGunName(allGuns[input.ToLowerInvariant()]);
                }
                HideGunsSelection();
            }
            else
            {
                if (shop != null)
                {
                    shop.UserClearFilterByGunName();
                }
                if (quests != null)
                {
                    quests.UserClearFilterByGunName();
                }
            }
        }

        private void UpdateInput(string input)
        {
            var lowerInput = input.ToLowerInvariant();
            int guns = 0;
            if (lowerInput != "")
            {
                foreach (var filterItem in allGuns)
                {
                    // Matching is a substring test in dictionary enumeration order. So "ak" offers
                    // the first three guns whose lowercase names contain "ak", and later matches
                    // are skipped.
                    if (filterItem.Key.Contains(lowerInput) && guns < maxSelectorsVisible)
                    {
                        gunSelectors[guns].SetGun(filterItem.Value, SelectGun, input);
                        guns++;
                    }
                }
            }

            HideGunsSelection(guns);
            
            // Typing a full name sets the filter at once, without waiting for the edit to end.
            CheckGunName(input);
        }

        private void SelectGun(TemplGun gun)
        {
            // Set without notify so UpdateInput does not run again and refill the selectors.
            nameInput.SetTextWithoutNotify(gun.GunName);
            HideGunsSelection();
            CheckGunName(gun.GunName);
        }

    }
}
