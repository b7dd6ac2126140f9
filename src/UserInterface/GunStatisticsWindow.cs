/*
 * Draws a gun's visible statistics as pooled rows, one per statistic type, each placed in the
 * graphic or numeric container named by that type's display setting. ShowGunStatistics resets the
 * rows and gun, then writes absolute values. Later calls layer comparisons onto the same rows:
 * desired against current, mounted-config totals, an attachment preview or a config preview.
 * Update drops an attachment preview one frame after it stops being refreshed, and hides a window
 * shown without stayVisible unless it is shown again each frame.
 */
using System.Collections.Generic;
using static TemplGun;
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class GunStatisticsWindow : WindowWithAutomaticLayout
    {
        [SerializeField]
        private TextMeshProUGUI gunName = null;
        [SerializeField]
        private TextMeshProUGUI gunDescription = null;

        [SerializeField]
        private GameObject singleStatDisplay = null;
        [SerializeField]
        private RectTransform graphicStatsContainer = null;
        [SerializeField]
        private RectTransform numericStatsContainer = null;

        /// <summary>
        /// Created on the first showing and reused afterwards.
        /// </summary>
        private ComponentPool<SingleGunStat> gunStatsPool = default(ComponentPool<SingleGunStat>);
        private Gun currentGun = null;
        private Stats currentGunStats = null;

        /// <summary>
        /// Rows belonging to the current showing; it is cleared together with the pool, so type
        /// lookups never return a row from an earlier gun.
        /// </summary>
        private List<SingleGunStat> currentStatsDisplays = new List<SingleGunStat>();

        /// <summary>
        /// Set by the attachment preview; together with refreshBaseStats it lets Update restore
        /// base values once the preview stops arriving.
        /// </summary>
        private Attachment currentAttachment = null;
        private bool refreshBaseStats = false;

        /// <summary>
        /// When false, Update hides the window in any frame where ShowGunStatistics did not set
        /// currentGun again.
        /// </summary>
        private bool staysVisible = false;

        public void ShowGunStatistics(Gun gun, bool showDescription, bool stayVisible)
        {
            staysVisible = stayVisible;
            if (gunStatsPool == null)
            {
                gunStatsPool = new ComponentPool<SingleGunStat>(singleStatDisplay);
            }
            gunStatsPool.SetPooledActive(false);
            currentStatsDisplays.Clear();

            currentGun = null;
            currentGun = gun;

            currentGunStats = null;
            currentGunStats = currentGun.mTemplate.GunStats;

            if (gunName != null)
            {
                gunName.text = gun.GunName;
            }

            // Layout values differ with and without the description; the description text is
            // written only when it is shown.
            if (showDescription)
            {
                SetLayoutValues(128, 64, 50);
                gunDescription.text = currentGun.mTemplate.GunDescription;
            }
            else
            {
                SetLayoutValues(124, 30, 40);
            }
            if (gunDescription != null)
            {
                gunDescription.gameObject.SetActive(showDescription);
            }

            // Called before the window opens so every row exists when the layout size is
            // recalculated.
            UpdateStatistics();

            // Opens only when inactive, so repeated per-frame calls do not restart the size
            // recalculation.
            if (!gameObject.activeSelf)
            {
                OpenWindow(true);
                StartCoroutine(RecalculateWindowSize());
            }
        }

        /// <summary>
        /// Each row shows the template base plus the gun's own StatValue; for example, base 50 with
        /// a gun value of 5 shows 55. Passing the display setting creates a missing row, along with
        /// its curve.
        /// </summary>
        public void UpdateStatistics()
        {
            for (int i = 0; i < currentGunStats.visibleStats.Length; i++)
            {
                GunStatistics statistics = currentGunStats.visibleStats[i];
                GunStatisticsDisplay display = GunManager.INSTANCE.StatisticsDisplay(statistics.statisticType);
                SingleGunStat statDisplay = GunStatDisplay(statistics.statisticType, display);
                float displayValue = statistics.value + currentGun.StatValue(statistics.statisticType);
                statDisplay.SetStat(displayValue, display, GunManager.INSTANCE.GunStatisticsCurve(statistics.statisticType));
            }
        }

        /// <summary>
        /// The template base is shown as the target, and UpdateStatistic then compares the gun's
        /// current value against it. Without a display setting, types that have no row are skipped.
        /// </summary>
        public void ShowStatisticsDifference()
        {
            if(currentGunStats != null)
            {
                for (int i = 0; i < currentGunStats.visibleStats.Length; i++)
                {
                    GunStatisticsType type = currentGunStats.visibleStats[i].statisticType;
                    GunStatistics statistics = currentGunStats.visibleStats[i];

                    float desiredStat = statistics.value;
                    float currentGunStat = currentGun.StatValue(type);

                    SingleGunStat statDisplay = GunStatDisplay(statistics.statisticType);
                    if (statDisplay != null)
                    {
                        statDisplay.SetStat(desiredStat);
                        statDisplay.UpdateStatistic(type, currentGunStat);
                    }
                }
            }
        }

        /// <summary>
        /// Shows base plus the mounted configuration's modifier; for example, base 50 with a +3
        /// config shows 53. Only existing rows are updated.
        /// </summary>
        public void ShowStatisticsForConfig()
        {
            if (currentGunStats != null)
            {
                for (int i = 0; i < currentGunStats.visibleStats.Length; i++)
                {
                    GunStatistics statistics = currentGunStats.visibleStats[i];
                    float displayValue = statistics.value + currentGun.mTemplate.Configurations[currentGun.CurrentConfig].GetStatisticsModificator(statistics.statisticType);
                    SingleGunStat statDisplay = GunStatDisplay(statistics.statisticType);
                    if (statDisplay != null)
                    {
                        statDisplay.SetStat(displayValue);
                    }
                }
            }
        }

        /// <summary>
        /// Previews an attachment as its own modifier minus that of the attachment in the same
        /// port. For example, a +5 attachment over a +2 one gives +3, and an empty port gives +5.
        /// Flagging refreshBaseStats lets Update restore plain values once the preview stops being
        /// called.
        /// </summary>
        public void UpdateStatistics(Attachment attachment)
        {
            if (attachment != null && currentGunStats != null)
            {
                refreshBaseStats = true;
                currentAttachment = attachment;

                float newValue = 0f;
                for (int i = 0; i < currentGunStats.visibleStats.Length; i++)
                {
                    GunStatisticsType type = currentGunStats.visibleStats[i].statisticType;

                    // CALCULATE POSSIBLE VALUE OF GUN
                    float currentAttachmentStat = attachment.HasStatisticsModificator(type) ? attachment.GetStatisticsModificator(type) : 0f;
                    float portAttachmentStat = 0f;
                    // Looks up whatever the gun has mounted in the port this attachment targets;
                    // null when the port is empty.
                    Attachment currentAttachedInPort = currentGun.PortAttachment(attachment.PortTemplate);
                    if (currentAttachedInPort != null)
                    {
                        portAttachmentStat = currentAttachedInPort.HasStatisticsModificator(type) ? currentAttachedInPort.GetStatisticsModificator(type) : 0f;

                        if(currentAttachedInPort.PortTemplate == attachment.PortTemplate)
                        {
                            // The attachment mounted here is itself previewed (hovered on the
                            // gun, where a hold takes it off): the doubling shows its removal,
                            // e.g. 2 - 4 = -2.
                            portAttachmentStat *= 2;
                        }
                    }

                    newValue = (currentAttachmentStat - portAttachmentStat);
                    GunStatDisplay(type).UpdateStatistic(type, newValue);
                }
            }
        }

        /// <summary>
        /// Previews a config as its modifier minus the mounted config's modifier, with a missing
        /// modifier counted as 0. For example, mounted +2 against +6 gives +4, and comparing the
        /// mounted config with itself gives 0 everywhere.
        /// </summary>
        public void UpdateStatistics(ConfigForGun configToCompare)
        {
            if (currentGun != null && currentGunStats != null && configToCompare != null)
            {
                ConfigForGun configCurrentlyOnGun = currentGun.mTemplate.Configurations[currentGun.CurrentConfig];
                for (int i = 0; i < currentGunStats.visibleStats.Length; i++)
                {
                    GunStatisticsType type = currentGunStats.visibleStats[i].statisticType;

                    // CALCULATE
                    float gunStat = configCurrentlyOnGun.HasStatisticsModificator(type) ? configCurrentlyOnGun.GetStatisticsModificator(type) : 0f;
                    float config = configToCompare.HasStatisticsModificator(type) ? configToCompare.GetStatisticsModificator(type) : 0f;
                    float newValue = config - gunStat;

                    GunStatDisplay(type).UpdateStatistic(type, newValue);
                }
            }
        }

        /// <summary>
        /// Scans all rows and keeps the last one matching the type. A missing row is created only
        /// when a display setting is given; without one the result is null. The container follows
        /// the setting's representation.
        /// </summary>
        private SingleGunStat GunStatDisplay(GunStatisticsType type, GunStatisticsDisplay display = null)
        {
            SingleGunStat statDisplay = null;
            for (int i = 0; i < currentStatsDisplays.Count; i++)
            {
                if (currentStatsDisplays[i].IsStatDisplayType(type))
                {
                    statDisplay = currentStatsDisplays[i];
                }
            }
            if (statDisplay == null && display != null)
            {
                RectTransform displaysContainer = null;
                if (display.statisticRepresentation == GunStatisticRepresentation.Graphic)
                {
                    displaysContainer = graphicStatsContainer;
                }
                else if (display.statisticRepresentation == GunStatisticRepresentation.Numeric)
                {
                    displaysContainer = numericStatsContainer;
                }
                statDisplay = gunStatsPool.GetObj(displaysContainer);
                currentStatsDisplays.Add(statDisplay);
            }
            return statDisplay;
        }

        /// <summary>
        /// Runs each frame. While refreshBaseStats is set, the first frame only clears
        /// currentAttachment; a frame with no new preview then restores base values. The visibility
        /// check likewise nulls currentGun in one frame and hides the window in the next.
        /// </summary>
        private void Update()
        {
            if (refreshBaseStats)
            {
                if (currentAttachment != null)
                {
                    currentAttachment = null;
                }
                else
                {
                    DisplayBaseStatisticsValues();
                }
            }

            if (!staysVisible)
            {
                if (currentGun != null)
                {
                    currentGun = null;
                    return;
                }
                gameObject.SetActive(false);
            }            
        }

        /// <summary>
        /// Rewrites absolute values into the existing rows and clears the refresh flag even when no
        /// gun is set.
        /// </summary>
        private void DisplayBaseStatisticsValues()
        {
            if (currentGun != null && currentGunStats != null)
            {
                for (int i = 0; i < currentGunStats.visibleStats.Length; i++)
                {
                    GunStatistics statistics = currentGunStats.visibleStats[i];
                    GunStatisticsDisplay display = GunManager.INSTANCE.StatisticsDisplay(statistics.statisticType);
                    SingleGunStat statDisplay = GunStatDisplay(statistics.statisticType, display);
                    float displayValue = statistics.value + currentGun.StatValue(statistics.statisticType);
                    statDisplay.SetStat(displayValue);
                }
            }
            refreshBaseStats = false;
        }
    }
}
