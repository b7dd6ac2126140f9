/*
 * Fills a read-only panel for one gun with its name, mounted configuration sprite and name,
 * description, one pooled row per attachment, paint swatch, and statistics. ShowGunInfo registers
 * CloseWindow with the player's cancel reservation before showing. CloseWindow removes that
 * reservation, runs the caller's close callback and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.Events;
using TMPro;
using static TemplGun;

namespace UserInterface
{
    public class GunInfoWindow : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI windowName = null;

        [SerializeField]
        private TextMeshProUGUI gunDescription = null;

        [SerializeField]
        private Image gunImage = null;

        [SerializeField]
        private LocalizationParamsManager gunConfigNameParamManager = null;

        [SerializeField]
        private GunStatisticsWindow statisticsWindow = null;

        [SerializeField]
        private GameObject attachmentDisplayPrefab = null;

        [SerializeField]
        private Transform attachmentDisplaysParent = null;

        [SerializeField]
        private Image gunPaintColorDisplay = null;

        [SerializeField]
        private GameObject attachmentsSection = null;

        [SerializeField]
        private GameObject colorSection = null;

        private ComponentPool<GunAttachmentDisplay> attachmentDisplays = null;

        private System.Action onCloseWindow = null;

        public void ShowGunInfo(Gun gun, System.Action onClose)
        {
            onCloseWindow = onClose;

            // Pool created on first use; rows from an earlier gun are turned off before new ones
            // are taken.
            if (attachmentDisplays == null)
            {
                attachmentDisplays = new ComponentPool<GunAttachmentDisplay>(attachmentDisplayPrefab);
            }
            attachmentDisplays.SetPooledActive(false);

            TemplGun gunTemplate = gun.mTemplate;
            ConfigForGun config = gunTemplate.Configurations[gun.CurrentConfig];

            windowName.text = gun.GunName;
            gunImage.sprite = config.UISprite;
            gunDescription.text = gunTemplate.GunDescription;
            // Supplies the config name to the CONFIG_NAME parameter of the localized label.
            gunConfigNameParamManager.SetParameterValue("CONFIG_NAME", config.Name);

            List<Attachment> attachments = gun.GetAttachments;

            // The attachments section is hidden when the gun has none, so no rows are drawn.
            attachmentsSection.SetActive(attachments.Count > 0);
            if (attachments.Count > 0)
            {
                for (int i = 0; i < attachments.Count; i++)
                {
                    attachmentDisplays.GetObj(attachmentDisplaysParent).ShowAttachment(attachments[i]);
                }
            }

            // C# requires the out values to be assigned even when the gun is unpainted, so the
            // swatch is always written; the section visibility alone decides whether it shows.
            colorSection.SetActive(gun.IsGunPainted(out Sprite paintSprite, out Color paintColor));
            gunPaintColorDisplay.sprite = paintSprite;
            gunPaintColorDisplay.color = paintColor;


            statisticsWindow.ShowGunStatistics(gun, false, true);
            statisticsWindow.ShowStatisticsDifference();

            // Cancel input now closes the panel; CloseWindow removes the same delegate so the
            // reservation does not outlive the panel.
            Player.RESERVE_CANCEL(CloseWindow);
            gameObject.SetActive(true);
        }

        public void CloseWindow()
        {
            Player.REMOVE_RESERVATION_FOR_CANCEL(CloseWindow);
            // The close callback is optional; a null one is skipped.
            onCloseWindow?.Invoke();
            gameObject.SetActive(false);
        }
    }
}
