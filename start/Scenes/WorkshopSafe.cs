// The Workshop scene's safe (Storage): an owned gun brought to it is shelved after the confirm window, hidden inside;
// clicked with empty hands it opens its doors and the window of the guns inside (SafeGunSelectorWindow, a
// SafeGunSelector each: pick one and Take it back, or open its details); the gun's details window (GunInfoWindow) and
// its statistics.
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the safe, then its two windows; each window is filled only if Bare lets it be.
        /// </summary>
        static partial void BuildWorkshopSafe()
        {
            // The safe's root has no parent and carries an Animator; the storage and both locators
            // are its children.
            Transform safe = Make.Go("Safe", null, typeof(Animator)).transform;
            Storage storage = WorkTable<Storage>("SafeDoor", 7f, "Workspace/SAFE", safe);
            // Both locators sit at x = 7, the same value that is passed to WorkTable for the safe.
            storage.HiddenParentForStoredItems = Place("SafeInside", new Vector3(7f, 0.8f, 0.8f), safe);
            storage.LocatorAppear = Place("InFrontOfTheSafe", new Vector3(7f, 1f, 0.2f), safe);

            // The window's contents are built only when Bare returns true. Bare hands back the
            // window and the content transform to fill.
            if (Bare("safeGunSelectorWindow", out SafeGunSelectorWindow window, out Transform content))
            {
                Make.Text("Title", content, "GAME_UI/L_GUNS_IN_SAFE");
                GameObject selector = UIPrefab("SafeGun", typeof(SafeGunSelector));
                // The details button is wired through a PersistentCall because the selector is a
                // prefab. The method name is a plain string, so it must match SafeGunSelector's
                // method exactly.
                PersistentCall details = Make.Button("SafeGunDetails", selector.transform, null).gameObject.AddComponent<PersistentCall>();
                details.button = details.GetComponent<Button>();
                details.target = selector.GetComponent<SafeGunSelector>();
                details.method = "ShowGunDetails";
                // btnSelector gets no listener here; it is only handed to the selector component.
                Make.Set(selector.GetComponent<SafeGunSelector>(), "gunName", Make.Text("GunName", selector.transform), "selectorBG", Make.UI<Image>("Selected", selector.transform),
                    "gunImage", Make.UI<Image>("GunImage", selector.transform), "gunSoldIcon", Make.UI<Image>("Sold", selector.transform),
                    "btnSelector", Make.Button("SelectSafeGun", selector.transform, null));
                // TakeGun is added as a runtime listener, which works because the window is a
                // scene object, not a prefab.
                Make.Set(window, "gunSelectorPrefab", selector, "gunSelectorsContainer", Make.UI<VerticalLayoutGroup>("Guns", content).transform,
                    "noGunsInfo", Make.Text("NoGuns", content, "GAME_UI/L_NO_GUNS_IN_SAFE").gameObject,
                    "btnTakeGun", Make.Button("TakeGunFromSafe", content, "GAME_UI/B_TAKE_GUN", window.TakeGun));
                Make.Button("CloseSafe", content, "GAME_UI/B_CLOSE", () => window.gameObject.SetActive(false));
            }

            // A gun's details: its name, description, configuration, attachments, paint and statistics.
            if (Bare("gunInfoWindow", out GunInfoWindow info, out content))
            {
                // content now holds the gun info window's content, since the same variable is
                // reused from the safe window.
                GameObject attachments = Make.UI("Attachments", content, typeof(VerticalLayoutGroup)), colour = Make.UI("Paint", content);
                GameObject attachment = UIPrefab("GunAttachment", typeof(GunAttachmentDisplay));
                Make.Set(attachment.GetComponent<GunAttachmentDisplay>(), "attachmentIcon", Make.UI<Image>("Icon", attachment.transform), "attachmentName", Make.Text("Name", attachment.transform));
                // The statistics window is itself a child of the info window's content; it carries
                // its own CanvasGroup and layout group.
                GunStatisticsWindow stats = Make.UI("GunStatistics", content, typeof(CanvasGroup), typeof(VerticalLayoutGroup), typeof(GunStatisticsWindow)).GetComponent<GunStatisticsWindow>();
                Transform statsContent = Make.UI("Content", stats.transform).transform;
                // The statistics window's visibility, its content window, its resizable transform
                // and its layout group are all set from the objects made just above.
                Make.Set(stats, "visibility", stats.GetComponent<CanvasGroup>(), "window", statsContent.gameObject, "resizableWindow", stats.transform, "windowLayoutGroup", stats.GetComponent<VerticalLayoutGroup>());
                // The configuration text gets a LocalizationParamsManager, so parameters can be
                // filled into its term. The statistics window is filled by Statistics before it is
                // assigned.
                Make.Set(info, "windowName", Make.Text("Name", content), "gunDescription", Make.Text("Description", content), "gunImage", Make.UI<Image>("GunImage", content),
                    "gunConfigNameParamManager", Make.Text("Config", content, "GAME_UI/L_GUN_CONFIGURATION").gameObject.AddComponent<LocalizationParamsManager>(),
                    "statisticsWindow", Statistics(stats, statsContent), "attachmentDisplayPrefab", attachment, "attachmentDisplaysParent", attachments.transform,
                    "gunPaintColorDisplay", Make.UI<Image>("Colour", colour.transform), "attachmentsSection", attachments, "colorSection", colour);
                // Closing uses the window's own CloseWindow, not a plain SetActive(false) like the
                // safe window's close button.
                Make.Button("CloseGunInfo", content, "GAME_UI/B_CLOSE", info.CloseWindow);
            }
        }
    }
}
