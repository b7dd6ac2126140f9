/*
 * Builds a sectioned overview of parts grouped by fault, in two modes: a read-only summary of the
 * current gun's configuration, and a sell screen for inventory parts and stored attachments. Both
 * entry points reset the pooled sections and the category map, sort each part into one or more
 * categories, and then call DisplaySection in a fixed order, so sections always appear in that
 * sequence. In sell mode, tile clicks fill partsToSell or attachmentsToSell. UpdateSeelingWindow
 * then recomputes the half-price total and turns the close button into a sell button, and
 * SellParts sells through Inventory and rebuilds the screen. The single button is rewired by
 * SetButtonMessage each time the mode or the selection changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;
using UnityEngine.UI;

namespace UserInterface
{
    public class PartsSummaryWindow : InteractiveWindow
    {
        [SerializeField]
        private Color colorBroken;
        [SerializeField]
        private Color colorDirty;
        [SerializeField]
        private Color colorGood;

        [SerializeField]
        private GameObject summarySectionPrefab;
        [SerializeField]
        private RectTransform sectionsParent;

        [SerializeField]
        private Localize windowName;

        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private LocalizedMessage btnMessage;

       
        /// <summary>
        /// One SummarySection per category, created by the first part that falls into it and
        /// rebuilt from empty by each Show call.
        /// </summary>
        private Dictionary<ExtraProperty, SummarySection> partsCategories = new Dictionary<ExtraProperty, SummarySection>();

        /// <summary>
        /// A part can appear here more than once when it is selected in several sections; pricing
        /// and selling skip the repeats.
        /// </summary>
        private List<InfoOnPart> partsToSell = new List<InfoOnPart>();
        /// <summary>
        /// Maps each attachment to the number of units chosen; each click raises or lowers the
        /// count through Increment and Reduction.
        /// </summary>
        private Dictionary<AtTemplate, int> attachmentsToSell = new Dictionary<AtTemplate, int>();

        private ComponentPool<PartsSummarySectionDisplay> sectionsDisplays;
        private Action onDisable;
        /// <summary>
        /// The tile hovered last, deselected as soon as another tile is hovered.
        /// </summary>
        private SummaryWindowPartDisplay lastSelectedPartDisplay;
        private int partsToSellValue;
        /// <summary>
        /// True only in sell mode; decides whether part tiles get the SelectPartToSell click
        /// callback.
        /// </summary>
        private bool selectOnClick;

        public void ShowPartsSummary(Action disable)
        {
            Debug.Log("Showing Parts Summary");
            if (sectionsDisplays == null)
                sectionsDisplays = new ComponentPool<PartsSummarySectionDisplay>(summarySectionPrefab);

            sectionsDisplays.SetPooledActive(false);
            OpenWindow(true);
            OverrideVisibility();

            windowName.SetTerm("GAME_UI/L_PARTS_SUMMARY_WINDOW_TITLE");
            // The lambda reads onDisable at click time, so assigning the field a few lines later
            // is still in time.
            SetButtonMessage(new LocalizeConfig("GAME_UI/B_OK"), 
                () => { gameObject.SetActive(false); onDisable?.Invoke(); });

            onDisable = null;
            onDisable = disable;
            partsCategories.Clear();

            // Summary mode: part tiles get no click callback.
            selectOnClick = false;
            var parts = Quest.CURRENT_GUN.Configuration;
            for (int i = 0; i < parts.Count; i++)
            {
                SetPartCategory(parts[i]);
            }
            // Adds the parts missing from the configuration, so it must run after the loop and
            // before the sections are displayed.
            CheckMissingParts();

            // The call order fixes the on-screen order of sections; categories that hold no parts
            // produce no section.
            DisplaySection(ExtraProperty.Broken);
            DisplaySection(ExtraProperty.Damaged);
            DisplaySection(ExtraProperty.NotNeededInConfiguration);
            DisplaySection(ExtraProperty.NeedsCustomReplacement);
            DisplaySection(ExtraProperty.NeedsModification);
            DisplaySection(ExtraProperty.Removed);
            DisplaySection(ExtraProperty.Rusty);
            DisplaySection(ExtraProperty.RustyWood);
            DisplaySection(ExtraProperty.Dirty);
            DisplaySection(ExtraProperty.NONE);

            StartCoroutine(ReloadWindow());
        }

        public void ShowSellParts(Action disable)
        {
            Debug.Log("Showing Sell Parts");

            if (sectionsDisplays == null)
                sectionsDisplays = new ComponentPool<PartsSummarySectionDisplay>(summarySectionPrefab);

            sectionsDisplays.SetPooledActive(false);
            OpenWindowInstant();
            OverrideVisibility();

            windowName.SetTerm("Workspace/L_WORKSPACE_NAME_SELL_PARTS");
            // Starts with the leave button, since nothing is selected yet.
            SetButtonLeave();

            onDisable = null;
            onDisable = disable;
            partsCategories.Clear();

            // Selections are dropped on every rebuild, including the one that follows a sale.
            partsToSell.Clear();
            attachmentsToSell.Clear();

            selectOnClick = true;
            var parts = Inventory.GET_PARTS(i => { return true; });
            for (int i = 0; i < parts.Count; i++)
            {
                SetPartCategory(parts[i]);
            }

            DisplaySection(ExtraProperty.Broken);
            DisplaySection(ExtraProperty.Damaged);
            DisplaySection(ExtraProperty.NotNeededInConfiguration);
            DisplaySection(ExtraProperty.NeedsCustomReplacement);
            DisplaySection(ExtraProperty.NeedsModification);
            DisplaySection(ExtraProperty.Removed);
            DisplaySection(ExtraProperty.Rusty);
            DisplaySection(ExtraProperty.RustyWood);
            DisplaySection(ExtraProperty.Dirty);
            DisplaySection(ExtraProperty.NONE);
            // The attachments section, when there is one, always comes after all part sections.
            DisplaySection(Inventory.GET_STORED_ATTACHMENTS());
        }

        /// <summary>
        /// A part flagged Damaged goes only into the Damaged section, whatever its faults. A part
        /// with no faults goes into the good section. Any other part is added once per fault, so a
        /// part that is both rusty and dirty appears in both sections.
        /// </summary>
        private void SetPartCategory(Part part)
        {
            if(part.mInfo.GetExtraProp(ExtraProperty.Damaged) == 1)
            {
                SetPartInCategory(part.mInfo, ExtraProperty.Damaged);
                return;
            }

            if (part.Faults.Count == 0)
            {
                SetPartInCategory(part.mInfo, ExtraProperty.NONE);
                return;
            }

            foreach (var fault in part.Faults)
            {
                SetPartInCategory(part.mInfo, fault.Key);
            }
        }

        /// <summary>
        /// Same sorting for an InfoOnPart, except that it relies on IsGood rather than an empty
        /// fault list and has no Damaged shortcut.
        /// </summary>
        private void SetPartCategory(InfoOnPart iop)
        {
            if (iop.IsGood)
            {
                SetPartInCategory(iop, ExtraProperty.NONE);
                return;
            }

            foreach (var fault in iop.Faults)
            {
                SetPartInCategory(iop, fault.Key);
            }
        }

        private void CheckMissingParts()
        {
            // Nothing counts as missing while the current sub-configuration already matches the
            // desired one.
            if (Quest.CURRENT_QUEST.SubConfigIndex == Quest.CURRENT_QUEST.DesiredSubConfigIndex)
                return;

            var list = Quest.CURRENT_GUN.ConfigMissingParts;
            for (int i = 0; i < list.Count; i++)
            {
                // Marks each missing part's InfoOnPart with a Removed fault before listing it in
                // the Removed section.
                list[i].mInfo.AddFault(ExtraProperty.Removed);
                SetPartInCategory(list[i].mInfo, ExtraProperty.Removed);
            }
        }

        private void SetPartInCategory(InfoOnPart iop, ExtraProperty category)
        {
            if (category != ExtraProperty.NONE)
                Debug.Log($"IOP: {iop} cat: {category}.");

            // Later parts of a category only join the existing section; the keys and colour below
            // are set once per category.
            if (partsCategories.ContainsKey(category))
            {
                partsCategories[category].sectionParts.Add(iop);
                return;
            }

            string nameLoc = "";
            string descLoc = "";
            Color c = Color.white;
            // Broken, not-needed and custom-replacement sections share the broken colour, the
            // other fault sections use the dirty colour, and good parts use the good colour. Any
            // other category keeps white and empty keys and is not among the categories passed to
            // DisplaySection.
            switch (category)
            {
                case ExtraProperty.Broken:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_BROKEN";
                    descLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_BROKEN_DESCRIPTION";
                    c = colorBroken;
                    break;
                case ExtraProperty.NotNeededInConfiguration:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_NOT_NEEDED";
                    descLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_NOT_NEEDED_DESCRIPTION";
                    c = colorBroken;
                    break;
                case ExtraProperty.NeedsCustomReplacement:
                    nameLoc = "GunsData/L_FAULT_CUSTOM_REPLACE";
                    descLoc = "GunsData/L_FAULT_CUSTOM_REPLACE_REPLACE";
                    c = colorBroken;
                    break;
                case ExtraProperty.Damaged:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_DAMAGED";
                    descLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_DAMAGED_DESCRIPTION";
                    c = colorDirty;
                    break;
                case ExtraProperty.NeedsModification:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_NEEDS_MODIFICATION";
                    descLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_NEEDS_MODIFICATION_DESCRIPTION";
                    c = colorDirty;
                    break;
                case ExtraProperty.Removed:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_MISSING";
                    descLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_MISSING_DESCRIPTION";
                    c = colorDirty;
                    break;
                case ExtraProperty.Rusty:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_RUSTED";
                    descLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_RUSTED_DESCRIPTION";
                    c = colorDirty;
                    break;
                case ExtraProperty.RustyWood:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_WOOD_RUSTED";
                    descLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_WOOD_RUSTED_DESCRIPTION";
                    c = colorDirty;
                    break;
                case ExtraProperty.Dirty:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_DIRTY";
                    descLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_DIRTY_DESCRIPTION";
                    c = colorDirty;
                    break;
                case ExtraProperty.NONE:
                    nameLoc = "GAME_UI/L_PARTS_SUMMARY_TAB_GOOD";
                    // The empty description key makes the section display hide its description
                    // line.
                    descLoc = "";
                    c = colorGood;
                    break;
                default:
                    break;
            }

            partsCategories.Add(category, new SummarySection(nameLoc, descLoc, c, iop));
        }

        private void DisplaySection(ExtraProperty category)
        {
            // Categories with no parts have no entry here, so they produce no section.
            var section = partsCategories.ContainsKey(category) ? partsCategories[category] : null;
            if (section != null)
            {
                var display = sectionsDisplays.GetObj(sectionsParent);

                if(selectOnClick)
                    display.SetDisplay(section, OnPartHoovered, SelectPartToSell);
                else
                    display.SetDisplay(section, OnPartHoovered, null);
            }

        }

        private void DisplaySection(Dictionary<AtTemplate, int> attachments)
        {
            // When nothing is stored, no attachments header is shown at all.
            if (attachments.Count > 0)
            {
                sectionsDisplays.GetObj(sectionsParent).SetDisplay("GAME_UI/L_ATTACHMENTS_SELECTOR_WINDOW_HEADER", attachments,
                    OnPartHoovered, SelectAttachmentToSell);
            }
        }

        private void OnPartHoovered(SummaryWindowPartDisplay display)
        {
            // Keeps at most one tile marked as selected by hovering.
            if(lastSelectedPartDisplay != null)
                lastSelectedPartDisplay.SetDeselected();

            lastSelectedPartDisplay = null;
            lastSelectedPartDisplay = display;
        }

        /// <summary>
        /// Keeps partsToSell in step with tile toggles, then recomputes the total and the button.
        /// </summary>
        private void SelectPartToSell(InfoOnPart part, bool isSelected)
        {
            // A part listed in several sections is added once per section it is selected in, and
            // each deselection removes one entry; it is counted and sold once.
            if (isSelected)
                partsToSell.Add(part);
            else if (partsToSell.Contains(part))
                partsToSell.Remove(part);

            UpdateSeelingWindow();
        }

        private void SelectAttachmentToSell(AtTemplate attachment, bool isSelected)
        {
            if (isSelected)
                attachmentsToSell.Increment(attachment);
            else if (attachmentsToSell.ContainsKey(attachment))
                attachmentsToSell.Reduction(attachment);

            UpdateSeelingWindow();
        }

        private void UpdateSeelingWindow()
        {
            partsToSellValue = 0;
            // With nothing chosen, the button goes back to leaving the screen.
            if (partsToSell.Count > 0 || attachmentsToSell.Count > 0)
            {
                for (int i = 0; i < partsToSell.Count; i++)
                {
                    // Skips a part already counted at an earlier index, so a part picked in two
                    // sections is priced once.
                    if (partsToSell.IndexOf(partsToSell[i]) != i)
                        continue;
                    // Half the template price, rounded up: a price of 5 gives 3, and a price of 4
                    // gives 2.
                    partsToSellValue += Mathf.CeilToInt(partsToSell[i].mTemplate.Price / 2f);
                }

                foreach (var attachment in attachmentsToSell)
                {
                    // Rounding happens per unit, before multiplying: a price of 7 with 2 units
                    // gives 4 × 2 = 8.
                    partsToSellValue += Mathf.CeilToInt(Attachment.GET_PREFAB(attachment.Key).Price / 2f) * attachment.Value;
                }

                UpdateSellButton();
            }
            else
            {
                SetButtonLeave();
            }
        }

        private void UpdateSellButton()
        {
            LocalizeConfig config = new LocalizeConfig("GAME_UI/B_SELL_PARTS");
            // The MONEY parameter carries the total computed by UpdateSeelingWindow.
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "MONEY", Value = partsToSellValue.ToString() });
            SetButtonMessage(config, ShowConfirmWindow);
        }

        private void ShowConfirmWindow()
        {
            LocalizeConfig config = new LocalizeConfig("GAME_UI/L_CONFIRM_SELL_PARTS");
            config.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "MONEY", Value = partsToSellValue.ToString() });
            // SellParts runs only if the player confirms.
            ManageEvents.ShowConfirmWindowEvent.Invoke(config, SellParts, null);
        }

        private void SellParts()
        {
            for (int i = 0; i < partsToSell.Count; i++)
            {
                // Sells each distinct part once, using the same duplicate check as the price sum.
                if (partsToSell.IndexOf(partsToSell[i]) == i)
                    Inventory.INSTANCE.SellPart(partsToSell[i]);
            }
            foreach (var item in attachmentsToSell)
            {
                for (int i = 0; i < item.Value; i++)
                {
                    Inventory.INSTANCE.SellPart(item.Key);
                }
            }
            // Rebuilds the screen from the updated inventory, which also clears both selections.
            ShowSellParts(onDisable);
            SetButtonLeave();
        }

        private void SetButtonLeave()
        {
            SetButtonMessage(new LocalizeConfig("GAME_UI/B_LEAVE"), () => { gameObject.SetActive(false); onDisable?.Invoke(); });
        }
        
        private void SetButtonMessage(LocalizeConfig config, UnityEngine.Events.UnityAction onClick)
        {
            btnMessage.SetMessage(config);
            // A null action changes only the text and keeps the current listener.
            if (onClick != null)
            {
                // Removing the old listeners first means a click runs only the latest action.
                closeButton.onClick.RemoveAllListeners();
                closeButton.onClick.AddListener(onClick);
            }
        }
    }

    /// <summary>
    /// A group of parts shown under one header; it always holds at least the part that created it.
    /// </summary>
    [Serializable]
    public class SummarySection
    {
        public string sectionNameKey;
        public string sectionDescriptionKey;
        public Color sectionColor;
        public List<InfoOnPart> sectionParts;

        public SummarySection(string nameKey, string descriptionKey, Color color, InfoOnPart iop)
        {
            sectionNameKey = nameKey;
            sectionDescriptionKey = descriptionKey;
            sectionColor = color;
            sectionParts = new List<InfoOnPart> { iop };
        }
    }
}
