// The painting table, where a contract's gun is painted with the player's paints (colours and patterns, Player.Paints),
// gets stickers, is weathered or has its paint removed; and its window in the workshop's UI (GameUI.paintingWindow):
// the tools (Paint, Stickers, Weathering, RemovePaint, RemoveStickers), the paints with the colour picker and the
// sliders, the window that creates a new paint from a colour or a pattern, the stickers, the weathering slider with the
// condition that each of its values names.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;
using Workspaces;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// Fills the painting area and the painting window that GameUI already holds. GameUI, the
        /// window and a CreateBlendMaterial are found with FindObjectOfType, so they must already
        /// be in the scene when this runs.
        /// </summary>
        static partial void BuildWorkshopPainting()
        {
            Transform area = Area("PaintingArea");
            // c is the table's point. The gun's spot, the hands and the lift point are all placed
            // from c, so moving the table only needs c changed.
            Vector3 c = new Vector3(1.5f, 0.9f, 2.2f);
            PaintingTable table = Station<PaintingTable>("PaintingTable", area, c, "Workspace/PAINTING_TABLE", 0.6f);
            table.GunPlacementLocator = Place("PaintingTableTop", Along(c, 1f, 0f, -0.05f), area);
            table.InteractionLocator = Place("PaintingHands", c, area);
            Make.Set(table, "GunMidpointLocator", Place("PaintingLift", Along(c, 0.9f, 0f, 0.1f), area));
            // The sticker collection's type is found by its full name in Player's assembly, so the
            // string must match the class name exactly, with no namespace here. Its list field is
            // then set by name.
            Component stickers = Make.Go("Stickers", area).AddComponent(typeof(Player).Assembly.GetType("StickerCollection"));
            Make.Set(stickers, "Stickers", GameData.Stickers);
            // The sticker mark goes onto the one CreateBlendMaterial found in the scene, not onto
            // anything under the area.
            Make.Set(Object.FindObjectOfType<BlendTools.CreateBlendMaterial>(), "StickerPossibleMark", GameData.StickerMark);
            // The area is activated last, after every locator and field is set, so components that
            // start up on activation find them filled.
            area.gameObject.SetActive(true);

            // paintingWindow is read by its field name from the scene's GameUI. Everything below
            // fills that existing window rather than creating a new one.
            PaintingWindow window = Make.Get<PaintingWindow>(Object.FindObjectOfType<GameUI>(), "paintingWindow");
            Transform tools = Make.UI("Tools", window.transform).transform;
            // Each tool button gets its own UnityEvent with the one listener passed in. The label
            // key comes from the selector type's name, upper-cased without culture rules:
            // PaintingSelectorType.removePaint gives "GAME_UI/B_PAINTING_REMOVEPAINT".
            PaintingTypeButton ToolButton(string name, PaintingSelectorType type, UnityAction onClick)
            {
                PaintingTypeButton button = Make.UI(name, tools, typeof(Image), typeof(PaintingTypeButton)).GetComponent<PaintingTypeButton>();
                Make.Text("Label", button.transform, "GAME_UI/B_PAINTING_" + type.ToString().ToUpperInvariant());
                UnityEvent click = new UnityEvent();
                click.AddListener(onClick);
                // Make.Set returns the button it filled, so it serves as the return value.
                // "hoover" is the field's name exactly as the component spells it.
                return Make.Set(button, "hoover", Make.Hidden("Hover", button.transform), "buttonImage", button.GetComponent<Image>(), "selectorType", type, "onClick", click);
            }
            // LayoutWindow hands back the window and, through content, the transform that the
            // paints' parts below are put under.
            PatternsWindow patterns = LayoutWindow<PatternsWindow>("Paints", window.transform, out Transform content);
            PatternsWindowCreation creation = Make.Hidden("NewPaint", window.transform, typeof(PatternsWindowCreation)).GetComponent<PatternsWindowCreation>();
            WeatheringWindow weathering = Make.Hidden("Weathering", window.transform, typeof(WeatheringWindow)).GetComponent<WeatheringWindow>();
            StickersWindow stickersWindow = Make.Hidden("StickersList", window.transform, typeof(StickersWindow)).GetComponent<StickersWindow>();
            // The five tool buttons go into paintingButtons in this order: paint, sticker,
            // weathering, remove paint, remove stickers. The four tool sprites are all the blank
            // sprite.
            Make.Set(window, "patternsWindow", patterns, "weatheringWindow", weathering, "stickersWindow", stickersWindow,
                "paint", GameData.BlankSprite, "stickers", GameData.BlankSprite, "removePaint", GameData.BlankSprite, "removeStickers", GameData.BlankSprite,
                "paintingButtons", new[] { ToolButton("PaintTool", PaintingSelectorType.paint, window.ShowPatternSelection),
                    ToolButton("StickersTool", PaintingSelectorType.sticker, window.ShowStickersSelection), ToolButton("WeatheringTool", PaintingSelectorType.weathering, window.ShowWeathering),
                    ToolButton("RemovePaintTool", PaintingSelectorType.removePaint, window.RemovePaint), ToolButton("RemoveStickersTool", PaintingSelectorType.removeSticker, window.RemoveStickers) });

            // The paints: one selector each, the chosen paint's colours (a preview each, the one picked is edited by the
            // picker), its gloss, metal and pattern scale, New (the creation window) and Remove.
            GameObject colorPicker = Make.UI("ColorPicker", content), colors = Make.UI("Colors", content), sliders = Make.UI("Sliders", content);
            GameObject paintsList = Make.UI("PaintsList", content), scale = Make.UI("Scale", sliders.transform);
            // Creates a Slider under the given parent. It is used here for the colour sliders and
            // for gloss, metal and pattern scale.
            Slider Slider(string name, Transform parent) => Make.UI<Slider>(name, parent);
            // The slider and the image of each colour slider are created as siblings in
            // colorPicker, not as children of the PaintingColorSlider.
            PaintingColorSlider ColorSlider(string name, ColorSliderType type)
                => Make.Set(Make.UI<PaintingColorSlider>(name, colorPicker.transform), "sliderType", type, "slider", Slider("Slider", colorPicker.transform), "image", Make.UI<Image>("Image", colorPicker.transform));
            SquareColorPicker square = Make.UI<SquareColorPicker>("SaturationBrightness", colorPicker.transform);
            // The square picker is its own handle container, so the handle moves within the
            // square's own rect.
            Make.Set(square, "pickerImage", square.gameObject.AddComponent<Image>(), "handleRect", Make.UI("Handle", square.transform).transform, "handleContainerRect", square.transform);
            // The area links the saturation and brightness square with the hue and alpha sliders;
            // the three are all children of colorPicker.
            SquareColorPickerArea pickerArea = Make.Set(colorPicker.AddComponent<SquareColorPickerArea>(), "colorPicker", square, "hueSlider", ColorSlider("Hue", ColorSliderType.hue),
                "alphaSlider", ColorSlider("Alpha", ColorSliderType.alpha));
            // Five previews are made. This whole array becomes the patterns window's
            // colorPreviews.
            PatternColorPreview[] previews = new PatternColorPreview[5];
            for (int i = 0; i < previews.Length; i++)
            {
                previews[i] = Make.UI<PatternColorPreview>("Color" + i, colors.transform);
                // Each preview's button has no label and no click set here; only its background
                // and preview image are wired besides.
                Make.Set(previews[i], "previewBG", previews[i].gameObject.AddComponent<Image>(), "preview", Make.UI<Image>("Preview", previews[i].transform),
                    "button", Make.Button("PickColor" + i, previews[i].transform, null));
            }
            // The button's GameObject is kept so the patterns window can receive it as btnRemove.
            GameObject remove = Make.Button("RemovePaint", content, "GAME_UI/B_REMOVE_PAINT", patterns.RemovePattern).gameObject;
            Make.Button("NewPaint", content, "GAME_UI/B_NEW_PAINT", patterns.ShowNewPatternCreationWindow);
            // Selector with a null parent builds a prefab, so the window gets a template to copy
            // for each paint. "patterSelectorPrefab" is the field's spelling. The default colour
            // is red.
            Make.Set(patterns, "patternsCreationWindow", creation, "patterSelectorPrefab", Selector("Paint", null).gameObject, "patternSelectorsParent", paintsList.transform,
                "colorPicker", pickerArea, "colorPreviews", previews, "patternGlossinessSlider", Slider("Gloss", sliders.transform),
                "patternMetalicSlider", Slider("Metal", sliders.transform), "patternScaleSlider", Slider("PatternScale", scale.transform), "scaleSliderContainer", scale,
                "defaultColor", Color.red, "colorPickerArea", colorPicker, "colorsArea", colors, "slidersArea", sliders, "patternsArea", paintsList, "btnRemove", remove);

            // A new paint: a plain colour or one of the patterns, Create adds it to the player's paints.
            PatternSelector color = Selector("PlainColor", creation.transform);
            // The plain colour choice is a scene object, not a prefab, so a listener added at
            // runtime is enough for its button.
            Make.Get<Button>(color, "button").onClick.AddListener(creation.SelectColor);
            // The pattern selector is again a prefab made by Selector. The Create button gets no
            // click here.
            Make.Set(creation, "patterSelectorPrefab", Selector("Pattern", null).gameObject, "patternSelectorsParent", Make.UI("Patterns", creation.transform).transform,
                "colorSelector", color, "buttonCreate", Make.Button("CreatePaint", creation.transform, "GAME_UI/B_CREATE_PAINT"));

            GameObject sticker = UIPrefab("Sticker", typeof(Image), typeof(StickerSelector));
            Button pick = Make.Button("PickSticker", sticker.transform, null);
            // A PersistentCall is used instead of AddListener because runtime listeners do not
            // travel with a prefab when it is instantiated. Each copy's button then calls that
            // copy's SelectSticker.
            Make.Set(sticker.AddComponent<PersistentCall>(), "button", pick, "target", sticker.GetComponent<StickerSelector>(), "method", nameof(StickerSelector.SelectSticker));
            Make.Set(sticker.GetComponent<StickerSelector>(), "selectorOutline", sticker.GetComponent<Image>(), "stickerImage", Make.UI<Image>("Image", sticker.transform),
                "stickerName", Make.Text("Name", sticker.transform));
            Make.Set(stickersWindow, "stickerSelectorPrefab", sticker, "stickerSelectorsContainer", Make.UI("List", stickersWindow.transform).transform);

            // The condition that the slider's value names: a quarter of its range each, the last one taking in the top.
            System.Type interval = typeof(WeatheringWindow).GetNestedType("WeatheringInterval", System.Reflection.BindingFlags.NonPublic);
            string[] conditions = { "Auctions/Condition_New", "Auctions/Condition_Good", "Auctions/Condition_Bad", "Auctions/Condition_VeryBad" };
            System.Array intervals = System.Array.CreateInstance(interval, conditions.Length);
            // The bounds are i/4 to (i+1)/4, with 1.01 as the last top. New covers 0 to 0.25, Good
            // 0.25 to 0.5, Bad 0.5 to 0.75, VeryBad 0.75 to 1.01. A slider value of exactly 1
            // therefore still lies below the last top. Adding a condition means changing both the
            // 4 and the 3.
            for (int i = 0; i < conditions.Length; i++)
                intervals.SetValue(Make.Set(System.Activator.CreateInstance(interval), "intervalFrom", i / 4f, "intervalTo", i < 3 ? (i + 1) / 4f : 1.01f,
                    "intervalNameLocKey", conditions[i], "intervalSprite", GameData.BlankSprite), i);
            // The intervals array, built from the nested type, is assigned to the window's
            // intervals field as it stands.
            Make.Set(weathering, "weatheringSlider", Slider("WeatheringSlider", weathering.transform), "intervals", intervals,
                "conditionStatus", Make.Text("Condition", weathering.transform), "weatheringPreview", Make.UI<Image>("Preview", weathering.transform));
        }

        /// <summary>A paint's or a pattern's selector (a prefab without a parent): its button, the background that marks it
        /// chosen, its preview.</summary>
        private static PatternSelector Selector(string name, Transform parent)
        {
            // A null parent puts the selector under a new prefab root of the same name. A given
            // parent keeps it in the scene. Either way it gets its own Image, which serves as
            // selectionBG, and colorSelected is white.
            PatternSelector selector = Make.UI(name, parent ?? Make.Prefab(name).transform, typeof(Image), typeof(PatternSelector)).GetComponent<PatternSelector>();
            return Make.Set(selector, "button", Make.Button("Pick" + name, selector.transform, null), "selectionBG", selector.GetComponent<Image>(),
                "patternPreview", Make.UI<Image>("Preview", selector.transform), "colorSelected", Color.white);
        }
    }
}
