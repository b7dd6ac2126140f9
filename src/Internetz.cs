/*
 * Keeps the quests offered to the player and the items up for auction, builds both from prefabs
 * and pools, and moves quests into play. Awake registers the single shared instance, checks the
 * required prefabs and levels, creates the auction item pool and hooks quest completion to a fresh
 * auction round. Quests are added to AvailableQuests by GenerateQuestFromPrefab, then
 * PlayerTookQuest or a mail request takes them out, spawns a gun case and starts them.
 * GenerateAuctions and the save-restore methods clear and refill AvailableItemsForPurchase from
 * pooled AuctionItem objects. GET_QUEST and every other caller of INSTANCE depend on Awake having
 * run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Script that represents <see cref="TerminalPC"/>
/// </summary>
public class Internetz :  MonoBehaviour
{
    /// <summary>
    /// Quests offered but not yet taken. PlayerTookQuest removes entries, DecreaseQuestsLifetime
    /// removes and destroys expired ones, and ClearAvailableQuests destroys them all.
    /// </summary>
    public List<Quest> AvailableQuests =new List<Quest>();

    /// <summary>
    /// Items currently listed. GenerateAuctions and RestoreAuctionsFromSave clear and refill it
    /// with objects taken from auctionsPool.
    /// </summary>
    public List<AuctionItem> AvailableItemsForPurchase = new List<AuctionItem>();

    /// <summary>
    /// Each read instantiates a new QuestPrefab copy under questParent. It goes through INSTANCE,
    /// so reading it before Awake has set INSTANCE throws a NullReferenceException.
    /// </summary>
    public static Quest GET_QUEST 
        => GameObject.Instantiate(INSTANCE.QuestPrefab, INSTANCE.questParent).GetComponent<Quest>();

    /// <summary>
    /// Set by the first Awake. A second instance logs an error and disables itself, so INSTANCE
    /// keeps pointing at the first.
    /// </summary>
    public static Internetz INSTANCE;
    /// <summary>
    /// Time in seconds between first bid and auction end.
    /// </summary>
    public float AuctionDuration = 60;
    /// <summary>
    /// Time in seconds to countdown before auction finish.
    /// </summary>
    public float auctionCountdownDuration = 5f;

    /// <summary>
    /// Parent for instantiated quests. Awake falls back to this object's transform when it is
    /// unset.
    /// </summary>
    public Transform questParent;

    /// <summary>
    /// Awake falls back to this object's transform when it is unset.
    /// </summary>
    public Transform salesParent;

    /// <summary>
    /// Parent handed to auctionsPool.GetObj for every auction item. It defaults to this transform.
    /// </summary>
    public Transform auctionsParent;

    /// <summary>
    /// Template for auctionsPool. Awake disables the component when it is missing.
    /// </summary>
    public GameObject AuctionItemPrefab;
    /// <summary>
    /// QuestPrefab is required by Awake and used by GET_QUEST. QuestForAuctionPrefab backs the
    /// owned-gun quest built in PlayerBoughtItem.
    /// </summary>
    public GameObject QuestPrefab, QuestForAuctionPrefab;
    /// <summary>
    /// Each prefab is instantiated once, in array order, by GenerateStartingQuestsAndAuctions.
    /// </summary>
    public GameObject[] PrefabsForGeneratingStartQuests;
    /// <summary>
    /// Shared by both DEV_ methods. The Quest is looked up in the prefab's children.
    /// </summary>
    public GameObject DEV_GunTestQuestPrefab;

    /// <summary>
    /// Fallback client sources for quests that have neither a QuestGiver nor a RandomQuestGiver.
    /// </summary>
    public Quests.ClientSet[] QuestRandomClients;

    /// <summary>
    /// Each pool contributes up to its AuctionsPerGenerate items per GenerateAuctions call. Its ID
    /// is also what RestoreAuctionsFromSave matches saved auctions against.
    /// </summary>
    public List<Quests.PoolOfAuctions> PoolsOfAuctions = new List<Quests.PoolOfAuctions>();

    /// <summary>
    /// Ordered progression list. It needs at least one entry, or Awake disables the component. The
    /// increment overload of TryGetLevel steps through it by index.
    /// </summary>
    public List<Quests.Level> PlayerLevels = new List<Quests.Level>();
    /// <summary>
    /// Created in Awake, so it is null if Awake bailed out early.
    /// </summary>
    private ComponentPool<AuctionItem> auctionsPool;

    /// <summary>
    /// History of templates offered by the obsolete generator. It is cleared once it holds as many
    /// entries as DeliveryService.INSTANCE.AllGuns.
    /// </summary>
    List<TemplGun> gunTemplatesUsedInAuctions = new List<TemplGun>();
    /// <summary>
    /// Templates the player flagged. It holds no duplicates, and IsAlertForGuns checks listed items
    /// against it.
    /// </summary>
    List<TemplGun> gunWithAuctionAlert = new List<TemplGun>();

    /// <summary>
    /// Number of slots the obsolete template generator tries to fill.
    /// </summary>
    int maxAuctions = 5;

    /// <summary>
    /// Seconds WaitToJumpToQuest waits before invoking the mail jump command.
    /// </summary>
    public float MailJumpWaitTime = 0.2f;

    #region Quest events

    public ManageEvents.QuestEvent OnCaseSpawned = new ManageEvents.QuestEvent();

    /// <summary>
    /// Invoked when new quest is available in <see cref="Internetz.AvailableQuests"/>.
    /// </summary>
    public ManageEvents.QuestEvent OnNewQuestAvailable = new ManageEvents.QuestEvent();

    /// <summary>
    /// Invoked when <see cref="Player.INSTANCE"/> takes new quest.
    /// </summary>
    public ManageEvents.QuestEvent OnQuestTaken = new ManageEvents.QuestEvent();

    /// <summary>
    /// Called when <see cref="Quest.OnQuestFinished"/>.
    /// </summary>
    public ManageEvents.QuestEvent OnQuestFinished = new ManageEvents.QuestEvent();

    #endregion

    #region Sale events

    /// <summary>
    /// Called when is new <see cref="AuctionItem"/> <see cref="Internetz.AvailableItemsForPurchase"/>.
    /// </summary>
    public ManageEvents.SaleEvent OnNewItemOnSale = new ManageEvents.SaleEvent();

    /// <summary>
    /// Called when <see cref="Player.INSTANCE"/> <see cref="Player.MakeBid"/>.
    /// </summary>
    public ManageEvents.SaleEvent OnBidMade = new ManageEvents.SaleEvent();

    /// <summary>
    /// Called when <see cref="Player.INSTANCE"/> <see cref="Player.OnOverbidden(int)"/>.
    /// </summary>
    public ManageEvents.SaleEvent OnPlayerOverbidden = new ManageEvents.SaleEvent();

    /// <summary>
    /// Invoced when <see cref="Player.BoughtAuction"/>.
    /// </summary>
    public ManageEvents.SaleEvent OnPlayerBoughtItem = new ManageEvents.SaleEvent();

    #endregion

    /// <summary>
    /// Both early returns happen before the pool is created and the listener is added. A rejected
    /// or misconfigured instance therefore neither generates auctions nor reacts to finished
    /// quests.
    /// </summary>
    void Awake()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        else
        {
            Debug.LogError("Trying to instantiate two Internetz!");
            this.enabled = false;
            return;
        }

        if (QuestPrefab == null || AuctionItemPrefab == null || PlayerLevels.Count<1)
        {
            Debug.LogError(this + " doesn't have dependencies!");
            this.enabled = false;
            return;
        }

        auctionsPool = new ComponentPool<AuctionItem>(AuctionItemPrefab);

        if (questParent == null)
        {
            questParent = transform;
        }
        if (salesParent == null)
        {
            salesParent = transform;
        }
        if (auctionsParent == null)
        {
            auctionsParent = transform;
        }
        // Every finished quest triggers a full regeneration of the auction list.
        OnQuestFinished.AddListener(OnQuestWasFinished);
    }

    void Start()
    {

    }

    #region Quests

    /// <summary>
    /// The quests are appended in prefab order because insertToFront is false. A fresh auction
    /// round is then generated.
    /// </summary>
    public void GenerateStartingQuestsAndAuctions()
    {
        foreach (var q in PrefabsForGeneratingStartQuests)
        {
            GenerateQuestFromPrefab(q);
        }

        GenerateAuctions();
    }

    /// <summary>
    /// Removes the quest from the offer list, spawns its case, and takes it with that case. It then
    /// applies initial part quality, reapplies each part's mInfo and sets required phases. Events
    /// fire only after the gun is set up.
    /// </summary>
    public void PlayerTookQuest(Quest quest)
    {
        if (AvailableQuests.Contains(quest))
            AvailableQuests.Remove(quest);

        var spawnedCase = Workspaces.CaseShipping.INSTANCE.SpawnGunCase(quest);

        quest.SetQuestOwner(false);

        Quest.TAKE_QUEST(quest, spawnedCase);

        quest.mGun.SetPartsQuality(quest.PartsInitialQuality, quest.requiresCompleteDisassembly);

        foreach (var p in quest.mGun.Configuration)
        {
            p.SetToInfo(p.mInfo);
        }

        quest.SetGunRequiredPhases();

        OnQuestTaken.Invoke(quest);

        // Opens the task window for the static Quest.CURRENT_QUEST rather than for the quest
        // argument.
        ManageEvents.ShowCurrentQuestTasksWindow.Invoke(Quest.CURRENT_QUEST);
    }

    /// <summary>
    /// Linear search by ID that returns the first match. An exception during the scan, such as a
    /// null entry, is logged and falls through to the failure path, where level is null and the
    /// result is false.
    /// </summary>
    public bool TryGetLevel(string id, out Quests.Level level)
    {
        try
        {
            foreach (var l in PlayerLevels)
            {
                if (l.ID == id)
                {
                    level = l;
                    return true;
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
        level = null;
        Debug.LogError("Failed to get level with id: " + id + "!");
        return false;
    }

    /// <summary>
    /// Outputs level object and return true if <paramref name="level"/> is found.
    /// </summary>
    public bool TryGetLevel(Quests.Level current, int increment, out Quests.Level level)
    {
        // Only indices 0 to Count-2 are checked as current, so the last level never matches and
        // the method returns false. With 4 levels and current at index 1, increment 2 gives index
        // 3 and true, while increment 3 gives 4, which is out of range, so the result is false.
        level = null;
        for (int i = 0; i < PlayerLevels.Count - 1; i++)
        {
            if (current == PlayerLevels[i])
            {
                if(i + increment> -1 && i + increment < PlayerLevels.Count)
                {
                    level = PlayerLevels[i + increment];
                    if(level != null)
                        return true;
                    Debug.LogError($"Try get level failed on level: {i} + {increment}!");
                    return false;
                }
            }
        }

        return false;
    }

    public void DecreaseQuestsLifetime()
    {
        try
        {
            // Iterates backwards so removing the current entry does not shift quests that are not
            // yet visited. An exception stops the loop, leaving the lower-index quests un-aged for
            // this call.
            for (int i = AvailableQuests.Count - 1; i >= 0; i--)
            {
                var q = AvailableQuests[i];
                // Only Normal quests age here. DecreaseLifetime runs only for them, because &&
                // short-circuits, and a true result means the quest expired and is removed and
                // destroyed.
                if (q.mQuestID == Quests.QuestID.Normal && q.DecreaseLifetime())
                {
                    AvailableQuests.Remove(q);
                    Destroy(q.gameObject);
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Builds a standalone test quest that is not parented to questParent or added to
    /// AvailableQuests. With requireRepair, one dirty part is allowed from the root part's
    /// template, and the root is later coated Dirty. Phases are set last, after that coating.
    /// </summary>
    public void DEV_TakeTestQuest(TemplGun t, int subconfig = 0, bool requireRepair = true)
    {
        Debug.Log($"Spawning gun for testing: {t.GunName}, with sub-configuration: {subconfig}, repair: {requireRepair}.");

        Quest q = GameObject.Instantiate(DEV_GunTestQuestPrefab).GetComponentInChildren<Quest>();
        if (requireRepair)
        {
            q.PartsInitialQuality.DirtyParts.NumberOfPartsAffected = 1;
            q.PartsInitialQuality.DirtyParts.PartsCanBeAffected.Add(t.Prefab.GetComponentInChildren<Gun>().mRootPart.mTemplate);
        }

        // The case is spawned from the template here, not from the quest as in PlayerTookQuest.
        ItemGunCase spawnedCase = Workspaces.CaseShipping.INSTANCE.SpawnGunCase(t);

        var g = spawnedCase.mGun;

        q.SetQuestOwner(false);

        q.QuestClient = new Quests.Client("test name", "test surname", "test.normal@mail.example");

        q.mCase = spawnedCase;
        q.SubConfigIndex = subconfig;
        q.DesiredSubConfigIndex = subconfig;
        q.GunID = t.GunID;

        q.RequirePoints = 10f;
        

        g.SetToConfiguration(subconfig);

        foreach (var p in g.Configuration)
        {
            p.SetToInfo(p.mInfo);
        }

        // Quality is applied with complete disassembly forced to true, after the configuration and
        // part refresh.
        g.SetPartsQuality(q.PartsInitialQuality, true);

        Quest.TAKE_QUEST(q, spawnedCase);

        OnQuestTaken.Invoke(q);


        q.RequireWorkshopTesting = false;

        if (requireRepair)
        {
            g.mRootPart.mInfo.mCoating = Coating.Dirty;
            g.mRootPart.SetToInfo();
        }
        q.SetGunRequiredPhases();
    }

    /// <summary>
    /// Like DEV_TakeTestQuest, but it leaves part quality, GunID and required phases untouched and
    /// only configures and takes the quest.
    /// </summary>
    public void DEV_TestShooting(TemplGun t, int subconfig = 0)
    {
        Debug.Log($"Spawning gun for testing: {t.GunName}, with sub-configuration: {subconfig}");

        Quest q = GameObject.Instantiate(DEV_GunTestQuestPrefab).GetComponentInChildren<Quest>();


        ItemGunCase spawnedCase = Workspaces.CaseShipping.INSTANCE.SpawnGunCase(t);

        var g = spawnedCase.mGun;

        q.SetQuestOwner(false);

        q.QuestClient = new Quests.Client("test name", "test surname", "test.shooting@mail.example");

        q.RequireWorkshopTesting = false;

        q.RequirePoints = 10f;

        q.mCase = spawnedCase;
        q.SubConfigIndex = subconfig;
        q.DesiredSubConfigIndex = subconfig;

        g.SetToConfiguration(subconfig);

        foreach (var p in g.Configuration)
        {
            p.SetToInfo(p.mInfo);
        }

        Quest.TAKE_QUEST(q, spawnedCase);

        OnQuestTaken.Invoke(q);
    }

    /// <summary>
    /// Takes <see cref="AuctionItem"/> and makes <see cref="Quest.OwnedItemData"/>.
    /// </summary>
    /// <param name="item"></param>
    public void PlayerBoughtItem(AuctionItem item)
    {
        // Builds an owned-gun quest with zero reward. GunID and sub-configuration are set before
        // SpawnGunCase(q), which receives the quest.
        Quest q = GameObject.Instantiate(QuestForAuctionPrefab, questParent).GetComponent<Quest>();
        q.name = $"Owned {item.name}";

        q.Reward = 0;

        q.SubConfigIndex = item.GunSubConfId;
        q.DesiredSubConfigIndex = item.GunSubConfId;
        q.GunID = item.GunTemplate.GunID;

        q.SetQuestOwner(true);

        q.localizationKeyTitle = item.GunTemplate.LocKeyGunName;

        ItemGunCase spawnedCase = Workspaces.CaseShipping.INSTANCE.SpawnGunCase(q);
        var g = spawnedCase.mGun;
        g.mQuest = q;
        q.mCase = spawnedCase;

        // Wraps the item's quality data in a new PartsQuality before applying it to the gun.
        q.PartsInitialQuality = new PartsQuality(item.PartsInitialQuality);
        q.mGun.SetPartsQuality(q.PartsInitialQuality, q.requiresCompleteDisassembly);

        foreach (var p in q.mGun.Configuration)
        {
            p.SetToInfo(p.mInfo);
        }

        q.localizationKeyGunName = g.mTemplate.LocKeyGunName;

        q.SetGunRequiredPhases();

        // The bought event fires before TAKE_QUEST runs.
        OnPlayerBoughtItem.Invoke(item);

        Quest.TAKE_QUEST(q, spawnedCase);

        // The item is only hidden. It stays in AvailableItemsForPurchase until the next
        // GenerateAuctions, restore or RemoveAuction.
        item.gameObject.SetActive(false);
    }

    /// <summary>
    /// Generates test quest from prefabs.
    /// </summary>
    public void GenerateRandomQuest()
    {
        // Random.value lies in [0,1], so the name number is 0–100, with 100 only when the value is
        // exactly 1. DesiredSubConfigIndex is 0–2, and 3 appears only in that same case.
        Quest q = GET_QUEST;
        var intName = (int)(UnityEngine.Random.value * 100);
        q.name = "Quest: " + intName;
        q.SubConfigIndex = 0;
        q.DesiredSubConfigIndex = (int)(UnityEngine.Random.value * 3);
        AvailableQuests.Add(q);
        Player.INSTANCE.SetNotification(PcNotificationType.newQuest);
        OnNewQuestAvailable.Invoke(q);
    }

    /// <summary>
    /// Populates <see cref="AvailableQuests"/> with <see cref="Instantiate"/> <see cref="Quest"/> prefab.
    /// </summary>
    public Quest GenerateQuestFromPrefab(GameObject prefab, bool insertToFront = false)
    {
        // The instance is placed at this object's position and rotation under questParent. The
        // client comes from QuestGiver first, then RandomQuestGiver, then QuestRandomClients.
        Quest q = Instantiate(prefab, transform.position, transform.rotation, questParent).GetComponent<Quest>();
        if (q.QuestGiver == null)
        {
            if (q.RandomQuestGiver != null)
            {
                q.QuestClient = q.RandomQuestGiver.GetClient();
            }
            else
            {
                q.QuestClient = QuestRandomClients.GetRandomValue().GetClient();
            }
        }
        else
        {
            q.QuestClient = q.QuestGiver.GetClient();
        }

        // With an empty list the quest is appended, which also leaves it at index 0.
        // MailRequestProgressQuest relies on that index.
        if (insertToFront && AvailableQuests.Count > 0 )
            AvailableQuests.Insert(0, q);
        else
            AvailableQuests.Add(q);

        Player.INSTANCE.SetNotification(PcNotificationType.newQuest);
        OnNewQuestAvailable.Invoke(q);

        return q;
    }

    /// <summary>
    /// Clears all <see cref="AvailableQuests"/>.
    /// </summary>
    public void ClearAvailableQuests()
    {
        // DestroyImmediate removes each object at once rather than at frame end, and the list is
        // emptied afterwards.
        for (int i = 0; i < AvailableQuests.Count; i++)
        {
            DestroyImmediate(AvailableQuests[i].gameObject);
        }
        AvailableQuests.Clear();
        Debug.Log("Clearing available quests!");
    }

    #endregion

    #region Adding to auctions

    /// <summary>
    /// To generate new random <see cref="AuctionItem"/> in the world and get its object.
    /// </summary>
    /// <returns>New <see cref="AuctionItem"/> in the world.</returns>
    /// <param name="template">Predefined template to use.</param>
    public AuctionItem GenerateAuctionFromTemplate(TemplGun template)
    {
        // Price is 100 plus 0–100. For example, Random.value 0.37 gives 37 and a price of 137. The
        // key falls back to an empty string when GunName is null.
        AuctionItem item = auctionsPool.GetObj(auctionsParent);

        int random = (int)(UnityEngine.Random.value * 100);

        string desc = "Auction item: " + template.GunName;
        string key = template.GunName ?? "";

        item.GunTemplate = template;
        item.NameKey = key;
        item.DescriptionKey = desc;
        item.Price = 100 + random;
        item.InitializeItem("random");

        AddAuction(item);

        return item;
    }

    /// <summary>
    /// A pooled object receives the prefab's data through Overwrite and is tagged with the pool's
    /// ID.
    /// </summary>
    public AuctionItem GenerateAuctionFromPrefab(AuctionItem prefab, Quests.PoolOfAuctions p)
    {
        AuctionItem item = auctionsPool.GetObj(auctionsParent);

        item.Overwrite(prefab);

        item.InitializeItem(p.ID);

        AddAuction(item);

        return item;
    }

    private void AddAuction(AuctionItem item)
    {
        AvailableItemsForPurchase.Add(item);
    }

    /// <summary>
    /// Removes the item from the listing and hides its object.
    /// </summary>
    public void RemoveAuction(AuctionItem item)
    {
        AvailableItemsForPurchase.Remove(item);
        item.gameObject.SetActive(false);
    }

    #endregion

    #region Events

    void OnQuestWasFinished(Quest q)
    {
        GenerateAuctions();
    }

    #endregion

    #region Mail requests

    /// <summary>
    /// Inserts the current level's progression quest at index 0. If the shipping area has room,
    /// that quest is taken at once. The coroutine then jumps to either the active or the available
    /// quest. The result is true in both cases.
    /// </summary>
    public bool MailRequestProgressQuest(int i)
    {
        Debug.Log($"Mail requests progress quest for level: {Player.INSTANCE.CurrentLevel}");
        GenerateQuestFromPrefab(Player.INSTANCE.CurrentLevel.ProgressionQuestPrefab.gameObject, true);
        bool current = Workspaces.CaseShipping.INSTANCE.IsPlaceFreeForAnotherQuest;
        if (current) 
        {
            PlayerTookQuest(AvailableQuests[0]);
        }
        StartCoroutine(WaitToJumpToQuest(i,current));
        return true;
    }

    /// <summary>
    /// Waits MailJumpWaitTime seconds, then picks the mail command by whether the quest was taken.
    /// </summary>
    private IEnumerator WaitToJumpToQuest(int i, bool current)
    {
        yield return new WaitForSeconds(MailJumpWaitTime);
        if (current)
        {
            Quests.Mail.MAIL_COMMANDS["JumpToQuest"].Invoke(i);
        }
        else
        {
            Quests.Mail.MAIL_COMMANDS["JumpToAvailableQuest"].Invoke(i);
        }
        yield return null;
    }

    /// <summary>
    /// Logs an error and returns false.
    /// </summary>
    public bool MailRequestMafiaQuest(int i)
    {
        Debug.LogError($"Mail request mafia quest: {i} but its not implemented!");
        return false;
    }

    /// <summary>
    /// Clears the listing and deactivates all pooled items, then draws random distinct items from
    /// each pool's GetAvailable result. With AuctionsPerGenerate 3 and only 2 available, 2 are
    /// generated. Afterwards the gun alert notification is set or reset.
    /// </summary>
    public void GenerateAuctions()
    {
        Debug.Log("Generate auctions");
        AvailableItemsForPurchase.Clear();
        auctionsPool.SetPooledActive(false);

        foreach (var p in PoolsOfAuctions)
        {
            var avil = p.GetAvailable(Player.INSTANCE.auctionsWon);
            for (int i = 0; i < p.AuctionsPerGenerate && avil.Count > 0; i++)
            {
                var s = avil[UnityEngine.Random.Range(0, avil.Count)];
                // Removing the picked entry keeps the same item from being drawn twice for one
                // pool.
                avil.Remove(s);
                GenerateAuctionFromPrefab(s, p);
            }

            Debug.LogWarning("Player exceeded all available auctions!");
        }

        if (IsAlertForGuns())
            Player.INSTANCE.SetNotification(PcNotificationType.gunAlert);
        else
            Player.INSTANCE.ResetNotification(PcNotificationType.gunAlert);
    }

    /// <summary>
    /// Fills up to maxAuctions slots from templates not yet used. The candidate list is rebuilt
    /// whenever it runs out within a round.
    /// </summary>
    [Obsolete]
    private void OldTemplateBasedGeneration()
    {
        AvailableItemsForPurchase.Clear();

        auctionsPool.SetPooledActive(false);

        List<TemplGun> usedGuns = new List<TemplGun>();

        List<TemplGun> availableGuns = AvailableGunTemplates(usedGuns);

        for (int i = 0; i < maxAuctions; i++)
        {
            if (availableGuns.Count == 0)
                availableGuns = AvailableGunTemplates(usedGuns);

            if (availableGuns.Count > 0)
            {
                TemplGun g = availableGuns[UnityEngine.Random.Range(0, availableGuns.Count)];
                availableGuns.Remove(g);

                gunTemplatesUsedInAuctions.Add(g);
                usedGuns.Add(g);
                GenerateAuctionFromTemplate(g);
            }
        }
    }

    /// <summary>
    /// Returns a copy of AllGuns minus every template in the history. The history is reset when its
    /// size equals the template count, and usedGuns is added to it before filtering.
    /// </summary>
    List<TemplGun> AvailableGunTemplates(List<TemplGun> usedGuns)
    {
        List<TemplGun> all = new List<TemplGun>(DeliveryService.INSTANCE.AllGuns);

        if(gunTemplatesUsedInAuctions.Count == all.Count)
        {
            gunTemplatesUsedInAuctions.Clear();
        }

        if (usedGuns.Count > 0)
        {
            Debug.Log("used guns for generating " + usedGuns.Count);
            gunTemplatesUsedInAuctions.AddRange(usedGuns);
        }

        for (int i = 0; i < gunTemplatesUsedInAuctions.Count; i++)
        {
            all.Remove(gunTemplatesUsedInAuctions[i]);
        }
        return all;
    }

    /// <summary>
    /// Adding skips templates already present, so the list holds each template at most once.
    /// </summary>
    public void SetAuctionGunAlert(TemplGun gun, bool set)
    {
        if (set && !gunWithAuctionAlert.Contains(gun))
            gunWithAuctionAlert.Add(gun);

        if (!set)
            gunWithAuctionAlert.Remove(gun);
    }

    public bool IsAlertOnGun(TemplGun gun)
    {
        return gunWithAuctionAlert.Contains(gun);
    }

    /// <summary>
    /// True as soon as any listed item's template is flagged.
    /// </summary>
    bool IsAlertForGuns()
    {
        for (int i = 0; i < AvailableItemsForPurchase.Count; i++)
        {
            if (IsAlertOnGun(AvailableItemsForPurchase[i].GunTemplate))
                return true;
        }
        return false;
    }

    #endregion

    #region Save/load

    /// <summary>
    /// After <see cref="Save.LoadGame"/> is completed it will restore all <paramref name="savedAuctions"/>.
    /// </summary>
    /// <param name="savedAuctions"></param>
    public void RestoreAuctionsFromSave(List<Save.SaveAuction> savedAuctions)
    {
        // Each saved entry is matched by pool ID and then by name key. A match is rebuilt on a
        // pooled object with the saved client. Entries with no match are skipped, and the count
        // mismatch is logged as one error at the end.
        auctionsPool.SetPooledActive(false);
        AvailableItemsForPurchase.Clear();

        int restored = 0;
        for (int i = 0; i < savedAuctions.Count; i++)
        {
            Debug.Log($"Try restore auction. Pool: {savedAuctions[i].PoolID}, NameKey: {savedAuctions[i].AuctionNameKey}.");
            foreach(var p in PoolsOfAuctions)
            {
                if(p.ID == savedAuctions[i].PoolID)
                {
                    AuctionItem a;
                    if(p.GetByName(savedAuctions[i].AuctionNameKey, out a))
                    {
                        AuctionItem item = auctionsPool.GetObj(auctionsParent);

                        item.Overwrite(a);

                        item.InitializeItem(p.ID);

                        item.QuestClient = new Quests.Client(savedAuctions[i]);

                        AvailableItemsForPurchase.Add(item);
                        restored++;
                        Debug.Log($"Restored saved auction: {a.NameKey}.");
                    }
                }
            }
        }
        if(restored != savedAuctions.Count)
        {
            Debug.LogError("Failed to restore some auctions!");
        }
    }
    /// <summary>
    /// Destroys the current offers, then rebuilds one quest per saved container in saved order.
    /// </summary>
    public void RestoreAvailableQuestsFromSave(List<Save.SaveGunContainer> savedQuests)
    {
        ClearAvailableQuests();

        for (int i = 0; i < savedQuests.Count; i++)
        {
            Quest q = GET_QUEST;
            q.transform.SetParent(questParent);
            q.RestoreDataFromSave(savedQuests[i]);
            AvailableQuests.Add(q);
        }
    }

    #endregion

}
