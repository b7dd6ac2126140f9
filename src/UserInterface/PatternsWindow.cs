/*
 * Lets the player browse, edit, create and remove their paints, each drawn as a pooled selector in
 * the same order as Player.INSTANCE.Paints. Choosing a selector makes that paint current: it is
 * loaded into the shared preview render texture's material and into the sliders, color previews
 * and painting table, after the previously current paint is regenerated from that texture. Color
 * picker edits go straight to the material, the paint and its selector preview; the paint sprite
 * is rebuilt one frame after the edits stop. New paints come back from the creation window as an
 * ID, where -1 means a plain color paint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Helpers;
using Workspaces;


namespace UserInterface
{
    public class PatternsWindow : WindowWithAutomaticLayout
    {
        [SerializeField] PatternsWindowCreation patternsCreationWindow;

        [Space(15)]
        [SerializeField] private GameObject patterSelectorPrefab;
        [SerializeField] Transform patternSelectorsParent;
        /// <summary>
        /// Kept in the same order as Player.INSTANCE.Paints, so a paint's index also indexes its
        /// selector here, as UpdateCurrentColor relies on.
        /// </summary>
        List<PatternSelector> patternSelectors = new List<PatternSelector>();

        [Space(15)]
        [SerializeField] private SquareColorPickerArea colorPicker;

        [Space(15)]
        [SerializeField] PatternColorPreview[] colorPreviews;
        /// <summary>
        /// The color preview whose color the picker is editing; its ColorIndex picks the shader
        /// color slot and the paint color to change.
        /// </summary>
        PatternColorPreview currentPatternColorPreview;

        [Space(15)]
        [SerializeField] Slider patternGlossinessSlider;
        [SerializeField] Slider patternMetalicSlider;
        [SerializeField] Slider patternScaleSlider;
        [SerializeField] GameObject scaleSliderContainer;

        [Space(15)]
        [SerializeField] Color defaultColor;

        [Header("Debug")]
        [SerializeField] GameObject colorPickerArea;
        [SerializeField] GameObject colorsArea;
        [SerializeField] GameObject slidersArea;
        [SerializeField] GameObject patternsArea;
        [SerializeField] GameObject btnRemove;

        PaintData currentPaint { get; set; }
        /// <summary>
        /// Created on the first ShowPatterns call; its objects are reused each time the list is
        /// rebuilt.
        /// </summary>
        ComponentPool<PatternSelector> patternSelectorsPool;

        /// <summary>
        /// Index of the selector last chosen, used to refresh its preview on color edits and to
        /// pick the paint that RemovePattern deletes.
        /// </summary>
        int selectedPatternDataIndex;

        // Painting table
        bool changingPaintColor;
        /// <summary>
        /// Set on every picker change and cleared by Update, which uses it to notice the first
        /// frame with no change.
        /// </summary>
        bool changingPaintColorLastFrame;
        
        // SHADER PROPERTIES IDs
        int IDPatternTex = Shader.PropertyToID("_PatternTex");
        int IDMode = Shader.PropertyToID("_Mode");
        int IDPaintSmoothness = Shader.PropertyToID("_PaintSmoothness");
        int IDPaintMetallness = Shader.PropertyToID("_PaintMetallness");
        /// <summary>
        /// Five color slots, indexed by a preview's ColorIndex; the i-th color of a paint goes into
        /// slot i.
        /// </summary>
        int[] IDColors = new int[] { 
            Shader.PropertyToID("_Color0"),
            Shader.PropertyToID("_Color1"),
            Shader.PropertyToID("_Color2"),
            Shader.PropertyToID("_Color3"),
            Shader.PropertyToID("_Color4")
        };
        int IDPatScale = Shader.PropertyToID("_PatScale");

        void Awake()
        {
            // The listeners write into currentPaint, so they must only fire while a paint is
            // loaded; SetupSliders sets values without notifying to avoid writing loaded values
            // back.
            patternGlossinessSlider.onValueChanged.AddListener(UpdateCurrentGlossiness);
            patternMetalicSlider.onValueChanged.AddListener(UpdateCurrentMetallic);
            patternScaleSlider.onValueChanged.AddListener(UpdateCurrentScale);
        }
        


        void Update()
        {
            // If we are changing the color in the slider we need to synchronize time with the UI
            // so the color is not being set when its being read, so we wait one frame after we stop reading
            // the slider (the mouse up) and then we update the painting
            if (changingPaintColor)
            {
                // A change this frame only arms the follow-up, so dragging that changes the color
                // every frame keeps postponing the sprite rebuild.
                changingPaintColorLastFrame = true;
                changingPaintColor = false;
            }
            else
            {
                if (changingPaintColorLastFrame)
                {
                    changingPaintColorLastFrame = false;
                    // Reached on the first frame after a frame with no color change, so the sprite
                    // is rebuilt once per burst of edits.
                    currentPaint?.SetPaintSprite();
                }
            }
        }


        public void ShowPatternWindow()
        {
            OpenWindow(true);
            patternsCreationWindow.gameObject.SetActive(false);

            ShowPatterns();
            StartCoroutine(RecalculateWindowSize());
        }



        /// <summary>
        /// Rebuilds the whole selector list from the player's paints and then selects the paint at
        /// patternToSelect, 0 by default.
        /// </summary>
        void ShowPatterns(int patternToSelect = 0)
        {
            if (patternSelectorsPool == null)
                patternSelectorsPool = new ComponentPool<PatternSelector>(patterSelectorPrefab);

            // Hides every pooled selector before the list is refilled, so selectors left from a
            // longer list don't stay visible.
            patternSelectorsPool.SetPooledActive(false);
            patternSelectors.Clear();

            for (int i = 0; i < Player.INSTANCE.Paints.Count; i++)
            {
                AddSelector(Player.INSTANCE.Paints[i], i);
            }

            UpdatePatternPainter(Player.INSTANCE.GetPaintPattern(patternToSelect), patternToSelect);
            
        }

        void AddSelector(PaintData data, int index)
        {
            PatternSelector sel = patternSelectorsPool.GetObj(patternSelectorsParent);
            sel.SetPatternSelector(data, UpdatePatternPainter, index);
            patternSelectors.Add(sel);
        }


        /// <summary>
        /// Switches the current paint and reloads every control for it; a null paint hides the
        /// editing areas and sets up the painting table with type None and index 0.
        /// </summary>
        void UpdatePatternPainter(PaintData paint, int selectorIndex)
        {
            Debug.Log(string.Format("Updating patterns painter with: {0} at: {1}", paint, selectorIndex));
            selectedPatternDataIndex = selectorIndex;
            EnableWindowElement(paint != null);

            PaintingType type = PaintingType.None;
            CustomRenderTexture customRenderTexture = MixPatternTexture.INSTANCE.PreviewRenderTexture;
            int paintIndex = 0;

            // The outgoing paint is regenerated from the preview texture before that texture is
            // reused for the new paint.
            if (currentPaint != null)
            {
                currentPaint.RegenerateTexture(customRenderTexture);
            }

            currentPaint = paint;


            if (currentPaint != null)
            {
                // Change paint texture
                customRenderTexture.material.SetTexture(IDPatternTex, currentPaint.mPatTex);

                // Show painter in 3D
                currentPaint.RealtimeTexture(customRenderTexture);

                // Setup shader sliders
                SetupSliders(currentPaint);

                // Setup colors
                int lastPreviewIndex = 0;
                // Previews beyond the paint's color count are hidden; for a paint with 2 colors,
                // previews 0 and 1 get colors 0 and 1 and slots _Color0 and _Color1.
                for (int i = 0; i < colorPreviews.Length; i++)
                {
                    if (currentPaint.PaintColors.Count > i)
                    {
                        lastPreviewIndex = i;
                        colorPreviews[i].SetColorPreview(currentPaint.PaintColors[i], UpdateSelectedColor, lastPreviewIndex);
                        customRenderTexture.material.SetColor(IDColors[i], currentPaint.PaintColors[i]);
                    }
                    else
                    {
                        colorPreviews[i].gameObject.SetActive(false);
                    }
                }
                // Each load starts with the first color under the picker.
                UpdateSelectedColor(colorPreviews[0]);

                // Setup pattern selectors
                for (int i = 0; i < patternSelectors.Count; i++)
                {
                    patternSelectors[i].SetSelected((i == selectorIndex));
                }

                // Setup painting table
                if (currentPaint.IsColor)
                    type = PaintingType.Color;
                else
                    type = PaintingType.Pattern;

                // The painting table gets the paint's position in the player's list, not the
                // selector index passed in.
                paintIndex = Player.INSTANCE.Paints.IndexOf(currentPaint);
                
            }

            // Called for null paints too, so the table is also reset when nothing is selected.
            PaintingTable.INSTANCE.Setup(type, paintIndex, currentPaint, null);
            StartCoroutine(RecalculateWindowSize());
        }
        



        void EnableWindowElement(bool enable)
        {
            colorPickerArea.SetActive(enable);
            colorsArea.SetActive(enable);
            slidersArea.SetActive(enable);
            patternsArea.SetActive(enable);
            btnRemove.SetActive(enable);
        }

        void SetupSliders(PaintData paint)
        {
            Debug.Log(string.Format("Setup sliders for: {0}. It is color: {1}", paint, paint.IsColor));

            // Without-notify setters keep the sliders from firing UpdateCurrent* and writing these
            // values back into the paint.
            patternMetalicSlider.SetValueWithoutNotify(paint.PaintMetallic);
            patternGlossinessSlider.SetValueWithoutNotify(paint.PaintGlossiness);

            if (paint.IsColor)
            {
                // Only pattern paints use a scale, so color paints hide the scale slider.
                scaleSliderContainer.SetActive(false);
            }
            else
            {
                patternScaleSlider.SetValueWithoutNotify(paint.PaintScale);
                scaleSliderContainer.SetActive(!paint.IsColor);
            }
        }

        
        


        /// <summary>
        /// Marks only the chosen preview as selected and points the picker at its color, with
        /// UpdateCurrentColor as the callback for later picks.
        /// </summary>
        void UpdateSelectedColor(PatternColorPreview selectedPreview)
        {
            currentPatternColorPreview = null;
            currentPatternColorPreview = selectedPreview;
            for (int i = 0; i < colorPreviews.Length; i++)
            {
                colorPreviews[i].SetSelected((colorPreviews[i] == currentPatternColorPreview));
            }
            colorPicker.UpdatePicker(currentPatternColorPreview.PatternColor, UpdateCurrentColor);
        }

        void UpdateCurrentColor(Color color)
        {
            currentPatternColorPreview.SetColor(color);

            // Writing the color into its slot and updating the render texture redraws the preview
            // at once, before the sprite is rebuilt in Update.
            MixPatternTexture.INSTANCE.PreviewRenderTexture.material.SetColor(IDColors[currentPatternColorPreview.ColorIndex], color);
            MixPatternTexture.INSTANCE.PreviewRenderTexture.Update();
            
            changingPaintColor = true;
            currentPaint.ChangeColor(currentPatternColorPreview.ColorIndex, color);
            // Indexes by selector position, which matches the paint's position because selectors
            // are built in Paints order.
            patternSelectors[selectedPatternDataIndex].ShowPatternPreview(currentPaint);
        }






        /// <summary>
        /// The slider handlers change currentPaint directly and rely on the sliders being hidden
        /// while no paint is selected.
        /// </summary>
        void UpdateCurrentGlossiness(float f)
        {
            currentPaint.ChangeGlossines(f);
        }

        void UpdateCurrentMetallic(float f)
        {
            currentPaint.ChangeMetalic(f);
        }

        void UpdateCurrentScale(float f)
        {
            currentPaint.ChangeScale(f);
        }









        /// <summary>
        /// CreatePattern is passed as the callback that gets the chosen ID when the create button
        /// is pressed.
        /// </summary>
        public void ShowNewPatternCreationWindow()
        {
            patternsCreationWindow.ShowCreationWindow(CreatePattern);
        }

        

        void CreatePattern(int patternID)
        {
            PaintData paint;

            // -1 comes from the color option and adds a paint with defaultColor; any other ID
            // indexes the pattern list.
            if (patternID == -1)
                Player.INSTANCE.AddPaintColor(defaultColor, out paint);
            else
                Player.INSTANCE.AddPaintPattern(PatternsCollection.GET_PATTERNS_AS_A_LIST()[patternID], out paint);

            // Only pattern paints wait for sprite generation; color paints skip it.
            StartCoroutine(UpdatePatternsWindow(paint, patternID > -1));
        }

        /// <summary>
        /// Adds the new paint's selector after its sprite is ready and then selects it,
        /// regenerating the previous paint first.
        /// </summary>
        IEnumerator UpdatePatternsWindow(PaintData result, bool generateSprite)
        {
            if (currentPaint != null)
            {
                currentPaint.RegenerateTexture(MixPatternTexture.INSTANCE.PreviewRenderTexture);
            }
            currentPaint = result;
                 
            if (generateSprite)
                yield return StartCoroutine(Player.INSTANCE.GeneratePaintSprite(result));

            patternsCreationWindow.gameObject.SetActive(false);
            AddSelector(result, Player.INSTANCE.Paints.IndexOf(result));
            // Cleared so that UpdatePatternPainter doesn't regenerate the new paint from a preview
            // texture that still holds the previous paint.
            currentPaint = null;
            UpdatePatternPainter(result, Player.INSTANCE.Paints.IndexOf(result));
            StartCoroutine(RecalculateWindowSize());
        }

        public void RemovePattern()
        {
            ManageEvents.ShowConfirmWindowEvent?.Invoke(new LocalizeConfig("GAME_UI/L_CONFIRM_REMOVE_PAINT"), ConfirmRemovePattern, null);
        }

        void ConfirmRemovePattern()
        {
            // RemovePaint returns the index to select next, which ShowPatterns uses after
            // rebuilding the list without the removed paint.
            Player.INSTANCE.RemovePaint(selectedPatternDataIndex, out int existingSelectorIndex);
            ShowPatterns(existingSelectorIndex);
            StartCoroutine(RecalculateWindowSize());
        }
    }
}
