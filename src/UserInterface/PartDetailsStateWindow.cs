/*
 * Shows a part's name, description, image, status and repair hints in one of two modes. With
 * stayVisible, the window stays open, receives raycasts and recalculates its layout in a
 * coroutine. Otherwise, it acts as a hover panel that must be shown again every frame, because
 * Update clears the shown part and hides the window on the first frame in which no new part
 * arrived. Status is chosen in order: removed parts show missing, parts of unknown status during
 * disassembly show unknown, and other parts show the last unfixed fault or good, with hints taken
 * from every fault.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class PartDetailsStateWindow : WindowWithAutomaticLayout
    {
        [SerializeField] private TextMeshProUGUI partName = null;
        [SerializeField] private TextMeshProUGUI partDescription = null;
        [SerializeField] private TextMeshProUGUI partStatus = null;
        [SerializeField] private Image partBG = null;
        [SerializeField] private Image partImage = null;
        [SerializeField] private Color colorBroken;
        [SerializeField] private Color colorDirty;
        [SerializeField] private Color colorGood;
        [SerializeField] private GameObject hintPrefab = null;
        [SerializeField] private RectTransform hintsContainer = null;

        private Part currentPart = null;
        private ComponentPool<PartStateHintDisplay> hintsPool = null;

        private bool staysVisible;

        public void ShowPartWindow(Part part, bool stayVisible)
        {
            // Read by Update to decide whether the window closes by itself.
            staysVisible = stayVisible;

            // Raycasts are enabled only in the stay-visible mode.
            EnableWindowRaycast(stayVisible);

            OpenWindow(staysVisible);

            ShowWindow(part);

            if (stayVisible)
            {
                // The stay-visible mode recalculates in a coroutine, while the hover mode
                // recalculates immediately.
                StartCoroutine(RecalculateWindowSize());
            }
            else
            {
                RecalculateWindow();
            }
        }

        private void ShowWindow(Part part)
        {
            currentPart = part;
            partName.text = currentPart.mTemplate.PartName;
            partDescription.text = currentPart.mTemplate.Description;
            partImage.sprite = currentPart.mTemplate.UISprite;
            // These defaults apply when no branch below changes them: good status, good color and
            // no hints.
            string status = LocalizationManager.GetTranslation("GAME_UI/L_PARTS_SUMMARY_TAB_GOOD", true, 0, true);
            Color statusColor = colorGood;
            List<string> hints = new List<string>();

            if(part.mStatus == StatusOfPart.Removed) 
            {
                status = LocalizationManager.GetTranslation("GAME_UI/L_PARTS_SUMMARY_TAB_MISSING", true, 0, true);
                statusColor = colorBroken;
                hints.Add(LocalizationManager.GetTranslation("GAME_UI/L_PARTS_SUMMARY_TAB_MISSING_DESCRIPTION", true, 0, true));
            }       
            else if(Quest.CURRENT_PHASE == Phase.Disassembly && part.IsStatusUnknown())
            {
                // An unknown status is shown only during disassembly; in other phases, such parts
                // fall through to the fault list.
                status = LocalizationManager.GetTranslation("GAME_UI/L_PARTS_SUMMARY_TAB_UNKNOWN", true, 0, true);
                statusColor = Color.white;
                hints.Add(LocalizationManager.GetTranslation("GAME_UI/L_PARTS_SUMMARY_TAB_UNKNOWN_DSC", true, 0, true));
            }
            else
            {
                // Later unfixed faults overwrite earlier ones, so the last unfixed fault in
                // iteration order names the status; if all faults are fixed, the status stays
                // good.
                foreach (KeyValuePair<ExtraProperty, Fault> item in part.Faults)
                {
                    if (!item.Value.IsFixed)
                    {
                        status = item.Value.FaultName;
                        statusColor = GetFaultColor(item.Key);
                    }
                    
                    // Hints are collected from fixed faults too.
                    hints.AddRange(item.Value.WhatToDo);
                }
            }

            SetPartStatus(status, statusColor, hints.ToArray());
        }

        /// <summary>
        /// Maps a fault property to the broken or dirty color; any property not listed falls back
        /// to the good color.
        /// </summary>
        private Color GetFaultColor (ExtraProperty property)
        {
            switch(property)
            {
                case  ExtraProperty.NotNeededInConfiguration:
                    return colorBroken;
                    
                case ExtraProperty.NeedsModification:
                    return colorDirty;
                    
                case ExtraProperty.NeedsCustomReplacement:
                    return colorBroken;
                   
                case ExtraProperty.Removed:
                    return colorBroken;
                   
                case ExtraProperty.Dry:
                    return colorDirty;
                   
                case ExtraProperty.Broken:
                    return colorBroken;
                    
                case ExtraProperty.Rusty:
                    return colorDirty;
                    
                case ExtraProperty.RustyWood:
                    return colorDirty;
                    
                case ExtraProperty.Dirty:
                    return colorDirty;
                    
                case ExtraProperty.Bare:
                    return colorDirty;
                    
                case ExtraProperty.BareWood:
                    return colorDirty;
                    
                case ExtraProperty.BarrelMuzzleCrownDinged:
                    return colorDirty;
                    
                case ExtraProperty.BarrelBent:
                    return colorDirty;
            }

            return colorGood;
        }

        private void SetPartStatus (string status, Color color, string[] hints)
        {
            partStatus.text = status;
            partStatus.color = color;
            // The status text and the background share one color.
            partBG.color = color;

            if (hintsPool == null)
            {
                // The pool is created on first use and reused afterwards.
                hintsPool = new ComponentPool<PartStateHintDisplay>(hintPrefab);
            }

            // Hides hints from the previous part before entries are reused.
            hintsPool.SetPooledActive(false);

            if (hints != null)
            {
                for (int i = 0; i < hints.Length; i++)
                {
                    // Each hint string is passed through GetTranslation before it is shown, with
                    // one pooled entry per hint.
                    hintsPool.GetObj(hintsContainer).SetHint(LocalizationManager.GetTranslation(hints[i], true, 0, true));
                }
            }
        }

        private void Update()
        {
            // In hover mode, the window lives one frame per ShowPartWindow call: a set part is
            // cleared and the window survives this frame, and if no call sets a part again before
            // the next Update, the window is deactivated.
            if (!staysVisible)
            {
                if (currentPart != null)
                {
                    currentPart = null;
                    return;
                }

                gameObject.SetActive(false);
            }
        }
    }
}
