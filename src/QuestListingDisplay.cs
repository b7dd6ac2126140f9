/*
 * Fills a quest card with the quest's text, client, gun image and pooled task rows, split into
 * required and optional lists. Setup fills the content while the vertical layout is on and the
 * content is anchored top-centre. FinishSettingDisplay must follow it: it reads the content
 * height, turns the layout off, stretches the content to the card, and sets the card height at
 * once. Later toggles animate the height in Update over 0.3 s, hiding the expand button until the
 * animation finishes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual representation of a quest. Includes the quest name, name of the gun,
/// objective, rewards, client and a list of the phases required to complete the quest.
/// </summary>
public class QuestListingDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI gunName;
    [SerializeField]
    private TextMeshProUGUI questTitle;
    [SerializeField]
    private TextMeshProUGUI questDescription;
    [SerializeField]
    private TextMeshProUGUI qurestReward;
    [SerializeField]
    private TextMeshProUGUI questClientName;
    [SerializeField]
    private TextMeshProUGUI questClientMail;
    [SerializeField]
    private Image gunImage;
    // We are saving a reference to the RectTranform components instead of using
    // somewhere the method GetCompoenet<RectTransform>() to avoid Garbage Collector.
    [SerializeField]
    private RectTransform listingRect;
    [SerializeField]
    private RectTransform questRequiredTasksParent;
    [SerializeField]
    private RectTransform questOptionalTasksParent;
    [SerializeField]
    private RectTransform questContent;
    [SerializeField]
    private VerticalLayoutGroup questLayout;
    /// <summary>
    /// Collapsed card height; stretched content is also kept this much shorter than the card.
    /// </summary>
    private float minWindowHeight = 110.0f;
    /// <summary>
    /// Added to the content height to get the expanded height; a content height of 240 gives a
    /// 350-high card.
    /// </summary>
    private float windowHeightOffset = 110.0f;
    [SerializeField]
    private GameObject questTaskListingPrefab;
    [SerializeField]    
    private Button btnExpand;

    private ComponentPool<QuestTaskListing> poolQuestTasks;
    private bool isExpanded;
    private float maxWindowHeight;
    private float endWindowHeight;
    private Vector2 listingSize = new Vector2();    // Improves performance to avoid allocation
    private Vector2 topCenterAnchors = new Vector2(0.5f, 1f);
    private float expandRate;
    private float expandProgress;
    private float expandTime = 0.3f;
    private bool isExpanding;
    private Action refreshContentSize;


    public void SetQuestData(Quest quest, string reward)
    {
        gunName.text = quest.GunName;
        questTitle.text = quest.Title;
        questDescription.text = I2.Loc.LocalizationManager.GetTranslation("UI_PC/L_PC_GUNSMITH_QUEST_WINDOW_CONTRACT_DESC", true, 0, true, false, null, null, true) + "\n" + quest.Description;
        qurestReward.text = reward;
        questClientName.text = quest.QuestClient.ClientFullName();
        questClientMail.text = quest.QuestClient.Email;
        // If GET_BY_ID returns null, the ?. sets the sprite to null instead of throwing.
        gunImage.sprite =  TemplGun.GET_BY_ID(quest.GunID)?.UISprite;
    }

    public void Setup(Quest quest, string reward, bool isFinished)
    {
        SetQuestData(quest, reward);
        SetQuestTasks(quest, isFinished);
    }

    private void SetQuestTasks (Quest quest, bool isFinished)
    {
        // Created on the first setup and reused by every later setup of this card.
        if (poolQuestTasks == null)
        {
            poolQuestTasks = new ComponentPool<QuestTaskListing>(questTaskListingPrefab);
        }
        // Existing pooled rows are set inactive before GetObj hands rows out for this quest.
        poolQuestTasks.SetPooledActive(false);

        // Enable the (vertical) layout while setting the tasks
        EnableListingContentLayout(true);

        var requiredPhases = quest.QuestPhasesStatus;

        for(int t = 0; t < requiredPhases.Count; t++)
        {
            QuestTaskListing task = null;
            // Only Required and Optional phases get a row; task stays null for any other status,
            // and the call below needs a row.
            if (requiredPhases[t].Status == PhaseStatus.Required)
            {
                task = poolQuestTasks.GetObj(questRequiredTasksParent);
            }
            else if (requiredPhases[t].Status == PhaseStatus.Optional)
            {
                task = poolQuestTasks.GetObj(questOptionalTasksParent);
            }
            task.SetQuestTask(quest.PhaseButtonName(requiredPhases[t].Phase, quest.IsOwnedGun), requiredPhases[t], isFinished);
        }
    }

    public void FinishSettingDisplay(bool showExpanded)
    {
        CalculateWindowDimensions();
        EnableListingContentLayout(false);
        // instant is true here, so the height is set without animation to the expanded or
        // collapsed value.
        ExpandWindow(true, showExpanded);
    }

    private void EnableListingContentLayout(bool enable)
    {
        questLayout.enabled = enable;
        if (enable)
        {
            // With both anchors at one point, sizeDelta is the content's absolute size, which is
            // what CalculateWindowDimensions reads.
            questContent.anchorMin = topCenterAnchors;
            questContent.anchorMax = topCenterAnchors;
        }
        else
        {
            // Stretch anchors make sizeDelta relative to the parent, so -110 leaves the content
            // 110 units shorter than the card.
            questContent.anchorMin = Vector2.zero;
            questContent.anchorMax = Vector2.one;
            questContent.sizeDelta = new Vector2(0, -minWindowHeight);
        }
    }

    private void CalculateWindowDimensions ()
    {
        maxWindowHeight = questContent.sizeDelta.y + windowHeightOffset;
    }

    public void ExpandWindow ()
    {
        // Flips the current state and animates the change.
        ExpandWindow(false, !isExpanded);
    }

    private void ExpandWindow (bool instant, bool isExpanded)
    {
        // The parameter shadows the field; the field is set first so SetExpandButton reads the new
        // state.
        this.isExpanded = isExpanded;
        if (instant)
        {
            SetExpandButton();
            listingSize = listingRect.sizeDelta;
            listingSize.y = isExpanded ? maxWindowHeight : minWindowHeight;
            listingRect.sizeDelta = listingSize;
            refreshContentSize?.Invoke();
        }
        else
        {
            btnExpand.gameObject.SetActive(false);
            endWindowHeight = isExpanded ? maxWindowHeight : minWindowHeight;
            // 1 / 0.3 ≈ 3.33 per second, so expandProgress reaches 1 after about 0.3 s.
            expandRate = 1.0f / expandTime;
            expandProgress = 0.0f;
            isExpanding = true;
        }
    }

    private void Update ()
    {
        if (isExpanding)
        {
            expandProgress += Time.deltaTime * expandRate;
            listingSize = listingRect.sizeDelta;
            // Lerp starts from this frame's height rather than a saved start, so it eases out.
            // Progress 0.5 closes half the remaining gap, and progress 1 lands exactly on
            // endWindowHeight because Lerp clamps t.
            listingSize.y = Mathf.Lerp(listingSize.y, endWindowHeight, expandProgress);
            listingRect.sizeDelta = listingSize;
            refreshContentSize?.Invoke();

            if (expandProgress >= 1.0f)
            {
                isExpanding = false;
                SetExpandButton();
                btnExpand.gameObject.SetActive(true);
            }
        }
    }


    private void SetExpandButton ()
    {
        Vector3 curScale = btnExpand.transform.localScale;
        // A negative x scale mirrors the button graphic while the card is expanded.
        curScale.x = isExpanded ? -1 : 1;
        btnExpand.transform.localScale = curScale;
    }
}
