// The Player scene's parts that a new game and a loaded one rest on: the contracts' data on Internetz, the delivery
// service with the guns and their templates, the materials, the paint patterns and their mixer (these wake once, as
// the Player scene is never unloaded: the delivery service's Template.LOAD_ALL_TEMPLATES can't run twice), the
// loading screen; and the main menu's load window with its slots.
using System;
using System.Collections.Generic;
using BlendTools;
using Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;

namespace Start
{
    public static partial class Scenes
    {
        static partial void BuildPlayerContracts(Internetz internetz)
        {
            GameData.Build();
            GameData.BuildRangeGames();
            internetz.PlayerLevels.Clear();
            internetz.PlayerLevels.AddRange(GameData.Levels);
            internetz.PrefabsForGeneratingStartQuests = GameData.StartingContracts.ToArray();
            internetz.QuestForAuctionPrefab = GameData.QuestForAuction;
            internetz.QuestRandomClients = new[] { GameData.Clients };
            internetz.PoolsOfAuctions.Add(GameData.Auctions);

            DeliveryService delivery = Make.Go<DeliveryService>("DeliveryService");
            delivery.AllGuns = GameData.Guns;
            delivery.TemplatesNotInGunPrefabs = GameData.ExtraTemplates;
            delivery.AllAttachmentPrefabs = GameData.AttachmentPrefabs.ToArray();

            CreateBlendMaterial materials = Make.Go<CreateBlendMaterial>("Materials");
            materials.GunBlend = Shader.Find("Gunsmith/GunBlend");
            materials.FactorBlend = Shader.Find("Gunsmith/FactorBlend");
            materials.Standard = GameData.StandardShader;
            materials.PaintedGun = GameData.PaintedShader;
            foreach (string field in new[] { "AluminiumRough", "AluminiumMatt", "AluminimumPolished", "WoodRough", "WoodShaped", "WoodMatt", "WoodPolished",
                "BarePolymer", "BareDefault", "SteelRough", "SteelMatt", "SteelPolished", "SteelOxyMatt", "SteelOxyPolished", "WithRemover" })
                Make.Set(materials, field, new Material(GameData.StandardShader) { name = field });

            Make.Go<PatternsCollection>("Patterns").availablePatterns = GameData.Patterns;
            MixPatternTexture mixer = Make.Go<MixPatternTexture>("PatternMixer");
            List<CustomRenderTexture> textures = new List<CustomRenderTexture>();
            for (int i = 0; i < 3; i++)
                textures.Add(new CustomRenderTexture(256 << i, 256 << i) { material = new Material(Shader.Find("Gunsmith/MixPattern")) });
            Make.Set(mixer, "textures", textures);
        }

        /// <summary>The loading screen: an image with the progress bar, the tip and its dots, over everything.</summary>
        static partial void BuildPlayerLoadingScreen()
        {
            Canvas canvas = Make.Canvas("LoadingScreen", typeof(LoadingScreen));
            canvas.sortingOrder = 100;
            Image image = Make.Hidden("LoadingImage", canvas.transform, typeof(Image)).GetComponent<Image>();
            Slider bar = Make.UI<Slider>("Progress", image.transform);
            bar.interactable = false;
            TextMeshProUGUI tip = Make.Text("Tip", image.transform);
            List<LoadingScreenTipIndicator> dots = new List<LoadingScreenTipIndicator>();
            for (int i = 0; i < 5; i++)
            {
                LoadingScreenTipIndicator dot = Make.UI<LoadingScreenTipIndicator>("Dot", image.transform);
                Make.Set(dot, "indicatorImage", dot.gameObject.AddComponent<Image>(), "indicatorSelected", GameData.BlankSprite, "indicatorDeselected", GameData.BlankSprite);
                dots.Add(dot);
            }
            Make.Set(canvas.GetComponent<LoadingScreen>(), "loadingImage", image, "progressBar", bar, "tipDisplay", tip,
                "tipIndicators", dots, "tips", GameData.LoadingTips);
        }

        /// <summary>The load window: the current profile's saves, newest first, each a slot that loads it when clicked
        /// and has a Remove button that deletes it after the confirm window; the profiles dropdown; Back.</summary>
        static partial void BuildMainMenuLoadGame(GameObject window)
        {
            GameLoadingWindow loading = window.AddComponent<GameLoadingWindow>();
            loading.selectables = new List<Selectable>();
            Make.Text("Title", window.transform, "MAIN_MENU_UI/L_LOAD_GAME");
            GameObject list = Make.UI("Saves", window.transform, typeof(ScrollRect), typeof(VerticalLayoutGroup), typeof(MoveScroll));
            MoveScroll scroll = list.GetComponent<MoveScroll>();
            scroll.scroll = list.GetComponent<ScrollRect>();
            scroll.scroll.content = scroll.scroll.viewport = (RectTransform)list.transform;
            scroll.layoutGroup = list.GetComponent<VerticalLayoutGroup>();

            GameObject slotPrefab = UIPrefab("SavedGameSlot", typeof(Image), typeof(SavedGameSlot));
            SavedGameSlot slot = slotPrefab.GetComponent<SavedGameSlot>();
            TextMeshProUGUI autosave = Make.Text("Autosave", slotPrefab.transform, "MAIN_MENU_UI/L_AUTOSAVE");
            Make.Set(slot, "saveQuestName", Make.Text("QuestName", slotPrefab.transform), "saveData", Make.Text("Date", slotPrefab.transform), "autosave", autosave);
            Button remove = Make.Button("Remove", slotPrefab.transform, "MAIN_MENU_UI/B_REMOVE_SAVE");
            PersistentCall call = remove.gameObject.AddComponent<PersistentCall>();
            call.button = remove;
            call.target = slot;
            call.method = nameof(SavedGameSlot.RemoveSave);

            GameObject profiles = Make.UI("Profile", window.transform, typeof(Image), typeof(GameLoadProfileDropdown));
            TMPDropdownNavigation dropdown = Make.UI<TMPDropdownNavigation>("ProfilesDropdown", profiles.transform);
            dropdown.onSelect = new UnityEngine.Events.UnityEvent();
            dropdown.onDeselect = new UnityEngine.Events.UnityEvent();
            dropdown.captionText = Make.Text("Caption", dropdown.transform);
            dropdown.dropdownArrow = (RectTransform)Make.UI("Arrow", dropdown.transform).transform;
            Make.Set(profiles.GetComponent<GameLoadProfileDropdown>(), "profileIcon", Make.UI<Image>("Icon", profiles.transform),
                "dropdownArrow", Make.UI<Image>("Arrow", profiles.transform), "sectionBG", Make.UI<Image>("Background", profiles.transform),
                "sectionBar", Make.UI<Image>("Bar", profiles.transform), "profileName", Make.Text("CurrentProfile", profiles.transform),
                "dropdownLabel", Make.Text("Label", profiles.transform, "MAIN_MENU_UI/L_PROFILE"), "blocker", Make.Hidden("Blocker", profiles.transform),
                "profilesDropdown", dropdown);
            Button back = Make.Button<ButtonNavigation>("Back", window.transform, "MAIN_MENU_UI/B_BACK", loading.BackToMenu);
            Make.Set(loading, "scroll", scroll, "slotsParent", list.transform, "savedGameSlotPrefab", slotPrefab,
                "profilesDropdown", profiles.GetComponent<GameLoadProfileDropdown>(), "btnBack", back);
        }
    }

    /// <summary>A button's call to a method of a component in the same prefab (what a scene's persistent listener
    /// does): Instantiate copies the references, so each copy's button calls its own component.</summary>
    public class PersistentCall : MonoBehaviour
    {
        public Button button;
        public MonoBehaviour target;
        public string method;

        private void Awake() => button.onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, method));
    }
}
