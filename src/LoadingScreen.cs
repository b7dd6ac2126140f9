/*
 * Shows a loading overlay with a random backdrop for the target scene, up to five rotating
 * localized tips with page indicators, and a progress bar fed from PersistingSceneSwitcher.
 * ShowLoadingScreen picks the tips and image and sets isActive. Update then cycles tips, on a
 * timer or on horizontal input, and raises the bar. The overlay hides a frame after a non-workshop
 * scene loads; for the workshop it waits for the game-ready event. LoadingTipData holds a tip's
 * localization key and its display time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField]
    private Image loadingImage;
    [SerializeField]
    private Slider progressBar;
    [SerializeField]
    private float fakeLoadingSpeed = 0.1f;
    [SerializeField]
    private TextMeshProUGUI tipDisplay;
    [SerializeField]
    private List<LoadingScreenTipIndicator> tipIndicators;
    [SerializeField]
    private List<LoadingTipData> tips;

    /// <summary>
    /// Tips picked for the current showing; currentTip indexes into this list.
    /// </summary>
    private List<LoadingTipData> selectedTips = new List<LoadingTipData>();
    private int maxTips = 5;
    private int maxImages = 5;
    private string workshopImagesPath = "LoadingScreen/Workshop/WS_Loading";
    private string shootingRangeImagesPath = "LoadingScreen/ShootingRange/SR_Loading";
    private string cqbImagesPath = "LoadingScreen/CQB/CQB_Loading";

    private int currentTip;
    private float displayTime;
    private bool isActive;

    /// <summary>
    /// The first instance becomes the shared one; later instances still subscribe to both events
    /// below.
    /// </summary>
    public static LoadingScreen INSTANCE = null;

    private void Awake ()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        SceneManager.sceneLoaded += OnSceneLoaded;
        ManageEvents.GameReadyEvent.AddListener(OnWorkshopReady);
    }


    public void ShowLoadingScreen(string loadingSceneName)
    {
        progressBar.value = 0;

        currentTip = 0;

        // SelectTips must run before DisplayTip, which reads selectedTips[0]; with an empty tips
        // list that read throws.
        SelectTips();
        DisplayTip();
        EnableIndicators(selectedTips.Count);

        string path = workshopImagesPath;
        // Any scene name other than the shooting range or CQB falls back to the workshop images.
        if (loadingSceneName.Equals(PersistingSceneSwitcher.ShootingRangeSceneName))
        {
            path = shootingRangeImagesPath;
        }
        else if (loadingSceneName.Equals(PersistingSceneSwitcher.CQBSceneName))
        {
            path = cqbImagesPath;
        }

        DisplayImage(path);
        

        loadingImage.gameObject.SetActive(true);
        isActive = true;
    }


    private void SelectTips ()
    {
        selectedTips.Clear();
        // Draws min(5, tips.Count) distinct indexes: 3 tips give all 3 in random order, 12 tips
        // give 5.
        var indexes = NonRepeatedIntigers(tips.Count, Mathf.Min(maxTips, tips.Count));
        for(int t = 0; t < indexes.Count; t++)
        {
            selectedTips.Add( tips[indexes[t]]);
        }    
    }


    /// <summary>
    /// Partial shuffle in which each pick removes its index from the pool so none repeats. For
    /// example, max 4 and amount 2: pool [0,1,2,3], random slot 2 gives 2, pool [0,1,3], random
    /// slot 2 gives 3. amount must not exceed max.
    /// </summary>
    private List<int> NonRepeatedIntigers(int max, int amount)
    {
        List<int> indexRange = Enumerable.Range(0, max).ToList();
        List<int> retListing = new List<int>();

        for(int a = 0; a < amount; a++)
        {
            int maxCount = indexRange.Count;
            int randIndex = UnityEngine.Random.Range(0, maxCount);
            retListing.Add(indexRange[randIndex]);
            indexRange.RemoveAt(randIndex);
        }
        return retListing;
    }


    private void EnableIndicators (int amount)
    {
        for(int i = 0; i < tipIndicators.Count; i++)
        {
            // Shows only the first amount indicators, one per selected tip, and hides the rest.
            tipIndicators[i].gameObject.SetActive(i < amount);
        }
    }

    private void DisplayImage(string path)
    {
        // The int overload of Random.Range excludes its upper bound, so rand runs from 1 to 5 and
        // is appended to the base path.
        int rand = UnityEngine.Random.Range(0, maxImages) + 1;
        string imgPath = path + rand.ToString();

        // Resources.Load returns null when no sprite exists at that path, which leaves the image
        // blank.
        loadingImage.sprite = Resources.Load<Sprite>(imgPath);
        Debug.Log("Loading screen load at path: " + imgPath);
    }


    private void DisplayTip ()
    {
        LoadingTipData data = selectedTips[currentTip];
        tipDisplay.text =  data.Tip;
        // Resets the countdown, so each tip gets its full time whether it was reached by the timer
        // or by input.
        displayTime = data.displayTime;
        SetTipIdicator();
    }


    private void SetTipIdicator ()
    {
        for(int i = 0; i < tipIndicators.Count; i++)
        {
            tipIndicators[i].SetSelected(i == currentTip);
        }
    }


    private void Update ()
    {
        if (isActive)
        {
            // Down is checked so one press moves one tip; a positive axis value moves forward and
            // any other value moves back.
            if (InputAxis.GET(RedefinableID.Horizontal).Down)
            {
                ChangeTip(InputAxis.GET(RedefinableID.Horizontal).Value > 0);
            }
        
            // A tip whose displayTime is 0 or less never advances on its own, only on input.
            if (displayTime > 0)
            {
                displayTime -= Time.deltaTime;
                if (displayTime <= 0)
                {
                    ChangeTip(true);
                }
            }

            // Max keeps the bar from moving backward if the reported progress drops.
            progressBar.value = Mathf.Max(progressBar.value, PersistingSceneSwitcher.INSTANCE.LoadingProgress);
        }
    }


    void ChangeTip(bool next)
    {
        if (next)
        {
            currentTip++;
            // Wraps around: with 3 tips, next from 2 goes to 0 and previous from 0 goes to 2.
            if (currentTip > selectedTips.Count - 1)
            {
                currentTip = 0;
            }
        }
        else
        {
            currentTip--;
            if (currentTip < 0)
            {
                currentTip = selectedTips.Count - 1;
            }
        }
        
        DisplayTip();
    }


    private void OnSceneLoaded (Scene scene, LoadSceneMode mode)
    {
        // The workshop scene is skipped here; OnWorkshopReady hides the screen for it instead.
        if (PersistingSceneSwitcher.WorkshopSceneName != scene.name)
        {
            StartCoroutine(WaitAFrameAndHide());
        }
    }


    private void OnWorkshopReady ()
    {
        StartCoroutine(WaitAFrameAndHide());
    }


    private IEnumerator WaitAFrameAndHide ()
    {
        // The overlay is hidden a frame after the trigger, and the bar, sprite and isActive are
        // reset a frame after that, so Update still runs during the hidden frame.
        yield return null;

        loadingImage.gameObject.SetActive(false);
        yield return null;
        progressBar.value = 0;
        loadingImage.sprite = null;
        isActive = false;
    }
}

[Serializable]
public class LoadingTipData
{
    [SerializeField]
    private string tipLocKey;
    public float displayTime;
    public string Tip { get {
            // Looked up through I2 Localization on every read rather than stored, so the text
            // matches the language current at that moment.
            return I2.Loc.LocalizationManager.GetTranslation(tipLocKey, true, 0, true, true, null, null, true);
        }
    }

    public LoadingTipData (string locKey, float time)
    {
        tipLocKey = locKey;
        displayTime = time; 
    }
}
