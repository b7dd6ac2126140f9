/*
 * Shows the pages of a HelpSet one at a time, navigated with arrow buttons, horizontal input or
 * one toggle per page. Request turns the set's pages into HelpValue entries, localizes the text
 * and loads video clips from Resources, caching them by path. It then enables one toggle per page
 * and optionally shows the window, or hides it if already visible. Display(int, bool) clamps the
 * index and picks a tutorial, video or image layout, then updates the arrows and toggles. Tutorial
 * pages blocked outside the workspace are skipped. Cached clips are unloaded in OnDestroy.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;


namespace UserInterface
{
    public class HelpWindow : MonoBehaviour
    {       
        /// <summary>
        /// One page. The constructors set either a sprite or a clip, never both; linkedTutorial is
        /// only set by the third constructor.
        /// </summary>
        public struct HelpValue
        {
            public Sprite mSprite;
            public VideoClip mClip;
            public string mText;
            public UITutorial linkedTutorial;
            public HelpValue(Sprite sprite, string text)
            {
                mSprite = sprite;
                mClip = null;
                mText = text;
                linkedTutorial = null;
            }
            public HelpValue(VideoClip clip, string text)
            {
                mSprite = null;
                mClip = clip;
                mText = text;
                linkedTutorial = null;
            }
            public HelpValue(Sprite sprite, string text, UITutorial tutorial)
            {
                mSprite = sprite;
                mClip = null;
                mText = text;
                linkedTutorial = tutorial;
            }
        }

        [SerializeField] private Image mImage;
        [SerializeField] private TextMeshProUGUI mText;
        [SerializeField] private Button BtLeft;
        [SerializeField] private Button BtRight;
        [SerializeField] private Button BtStartTutorial;
        /// <summary>
        /// The toggle at index i stands for page i, so the list needs at least as many toggles as
        /// the largest help set has pages, or Request and Display index past its end.
        /// </summary>
        [Tooltip("Toggles should not be grouped with Toggle Group!")]
        [SerializeField] private List<Toggle> mToggles;
        [SerializeField] private VideoPlayer mVideoPlayer;

        /// <summary>
        /// Current page, kept between calls so Display() with no argument reshows it.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// The set last converted; a repeated Request with the same set reuses content and toggle
        /// states.
        /// </summary>
        private HelpSet current { get; set; }
        private List<HelpValue> content = new List<HelpValue>();
        /// <summary>
        /// Clips keyed by resource path, shared across help sets and unloaded together in
        /// OnDestroy.
        /// </summary>
        private Dictionary<string, VideoClip> loadedClips = new Dictionary<string, VideoClip>();
        private InputAxis horizontal;
        private InputAxis help;

        private void Awake()
        {
            for (int i = 0; i < mToggles.Count; i++)
            {
                // A copy of the loop variable, so each listener keeps its own page index instead
                // of sharing the single for-loop variable.
                int temp = i;
                mToggles[i].onValueChanged.AddListener((bool b) =>
                {
                    // Turning a toggle on shows its page. Turning the active one off is undone
                    // without notify, so a toggle can't be unchecked. This path doesn't pass
                    // pageChanged, so no page sound plays.
                    if (b)
                        Display(temp);
                    else
                        mToggles[temp].SetIsOnWithoutNotify(true);
                });                
            }
            horizontal = InputAxis.GET(RedefinableID.Horizontal);
            help = InputAxis.GET(RedefinableID.Help);
            BtStartTutorial.onClick.AddListener(TutorialButtonClick);
        }

        private void OnDestroy()
        {
            foreach (var clip in loadedClips)
            {                
                Resources.UnloadAsset(clip.Value);
            }
        }

        private void Update()
        {
            if (horizontal.Down)
            {
                // Down fires once per press; a positive value moves right, anything else moves
                // left.
                if (horizontal.Value > 0)
                    DisplayRight();
                else
                    DisplayLeft();
            }
            // The help key closes the window only while the main menu is not open.
            if(help.Down && !MainMenu.INSTANCE.InMenu)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            // A window enabled before any Request has no pages, so it disables itself again at
            // once.
            if(content.Count == 0)
            {
                Debug.LogError($"Trying to open {this} without supplying any values!");
                gameObject.SetActive(false);
                return;
            }
            RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.openTutorial]);
        }

        private void OnDisable()
        {
            RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.closeTutorial]);
        }

        public void Display()
        {
            Display(index);
        }

        public void Display(int i, bool pageChanged = false)
        {
            // With no content the call returns before the window is activated.
            if (content.Count == 0)
                return;

            gameObject.SetActive(true);
            // Out-of-range indexes are clamped: with 3 pages, i = 3 gives index 2 and i = -1 gives
            // 0. The log prints the old index. The page sound only plays for a valid index, so
            // arrow presses past either end are silent.
            if (i < 0)
            {
                Debug.Log($"Invalid index for help window: {index}, values: {content.Count}.");
                index = 0;
            }
            else if (i >= content.Count)
            {
                Debug.Log($"Invalid index for help window: {index}, values: {content.Count}.");
                index = content.Count - 1;
            }
            else
            {
                index = i;
                if (pageChanged)
                {
                    // No sound for a blocked tutorial page, because that page is skipped right
                    // below.
                    if (!content[index].linkedTutorial || !content[index].linkedTutorial.BlockTutorialOutOfWorkspace())
                    {
                        RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.changeTutorialPage]);
                    }
                }
            }

            Debug.Log($"Display Help: {index}. Tutorial: {content[index].linkedTutorial}, clip: {content[index].mClip}.");
            // Tutorial layout: the page text goes on the start button's label and the body text is
            // cleared.
            if (content[index].linkedTutorial != null)
            {
                // Tutorial pages blocked outside the workspace hide their toggle and move on to
                // the next page. A blocked last page steps back to the nearest page that is not
                // blocked.
                if(content[index].linkedTutorial.BlockTutorialOutOfWorkspace())
                {
                    // The toggle stays hidden until Request gets a different set, because only
                    // then are the toggles re-enabled.
                    mToggles[index].gameObject.SetActive(false);
                    if (index + 1 < content.Count)
                    {
                        // Recurses forward through blocked pages: with pages 1 and 2 blocked out
                        // of 0 to 3, Display(1) ends on page 3.
                        Display(index + 1);
                        return;
                    }
                    int previous = index - 1;
                    // A blocked last page walks back past every blocked tutorial page; if none is
                    // left, the window closes.
                    while (previous >= 0 && content[previous].linkedTutorial != null && content[previous].linkedTutorial.BlockTutorialOutOfWorkspace())
                        previous--;
                    if (previous >= 0)
                        Display(previous);
                    else
                        gameObject.SetActive(false);
                    return;
                }

                mImage.sprite = content[index].mSprite;
                mImage.gameObject.SetActive(true);
                mVideoPlayer.gameObject.SetActive(false);
                BtStartTutorial.gameObject.SetActive(true);
                BtStartTutorial.GetComponentInChildren<TextMeshProUGUI>().text = content[index].mText;
                mText.text = "";
            }
            else if (content[index].mClip != null)
            {
                // Video layout: the clip plays in the player and the tutorial button is hidden.
                mVideoPlayer.gameObject.SetActive(true);
                mVideoPlayer.clip = content[index].mClip;
                mVideoPlayer.Play();
                mImage.gameObject.SetActive(false);
                mText.text = content[index].mText;
                BtStartTutorial.gameObject.SetActive(false);
            }
            else
            {
                // Image layout, also used for a video page whose clip failed to load.
                mImage.sprite = content[index].mSprite;
                mImage.gameObject.SetActive(true);
                mVideoPlayer.gameObject.SetActive(false);
                mText.text = content[index].mText;
                BtStartTutorial.gameObject.SetActive(false);
            }


            // The left arrow is hidden on the first page and the right arrow on the last.
            BtLeft.gameObject.SetActive(index > 0);
            BtRight.gameObject.SetActive(index + 1 < content.Count);

            // Clears every toggle without notify so their listeners don't call Display again, then
            // marks only the current page.
            foreach (var toggle in mToggles)
            {
                toggle.SetIsOnWithoutNotify(false);
            }
            mToggles[index].SetIsOnWithoutNotify(true);
        }

        void TutorialButtonClick()
        {
            Debug.Log($"Tutorial button for: {index}, content count = {content.Count}.");
            // The window is hidden before the tutorial opens; any exception from opening is logged
            // and not passed on.
            try
            {
                gameObject.SetActive(false);
                content[index].linkedTutorial.Open();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void DisplayLeft()
        {
            // pageChanged is true, so a valid step plays the page sound.
            Display(index - 1, true);
        }

        public void DisplayRight()
        {
            Display(index + 1, true);
        }

        public void Request(HelpSet data, int startOnPage = 0, bool displayImmediately  = true)
        {
            if (data == null)
            {
                Debug.LogError($"{this} request without data!");
                return;
            }

            // Set before the content is rebuilt; Display clamps it if it is past the new page
            // count.
            index = startOnPage;

            // Reference comparison: only a different set rebuilds content and toggles.
            if(current != data)
            {
                Debug.Log($"Updating help window with: {data.mContents.Count} pages.");
                content = new List<HelpValue>();
                foreach (var c in data.mContents)
                {
                    string text = I2.Loc.LocalizationManager.GetTranslation(c.LocKeyText, true, 0, true, true);
                    // A non-empty VideoPath makes a video page, and the entry's sprite and
                    // tutorial are not used.
                    if (c.VideoPath != null && c.VideoPath.Length > 0)
                    {
                        HelpValue val;
                        if (loadedClips.ContainsKey(c.VideoPath))
                        {
                            val = new HelpValue(loadedClips[c.VideoPath], text);
                        }
                        else
                        {
                            // If loading fails, null is cached under the path, and the page falls
                            // to the image layout with no sprite.
                            VideoClip clip = Resources.Load<VideoClip>(c.VideoPath);
                            loadedClips.Add(c.VideoPath, clip);
                            val = new HelpValue(clip, text);
                        }

                        content.Add(val);
                    }
                    else
                    {
                        HelpValue val = new HelpValue(c.mSprite, text, c.linkedTutorial);
                        content.Add(val);
                    }
                }

                // Hides every toggle, then enables the first N for N pages.
                foreach (var toggle in mToggles)
                {
                    toggle.gameObject.SetActive(false);
                }
                for (int i = 0; i < data.mContents.Count; i++)
                {
                    mToggles[i].gameObject.SetActive(true);
                }

                current = data;
            }
                        
            if(displayImmediately)
            {
                // A Request while the window is visible closes it, so the same call opens and
                // closes help. Otherwise the window is shown at index.
                if(gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                    return;
                }
                Display();
            }
        }
    }
}
