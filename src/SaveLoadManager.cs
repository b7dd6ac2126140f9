/*
 * Owns the player's profiles and the save-and-restore cycle. Awake loads the stored profile list
 * and the selected profile, and profile changes are written back through SaveProfiles. Saving
 * builds a SaveData header from the current profile and snapshots the live game (player, quests,
 * inventory, shipping box, auctions and scene) into a SaveFile. It writes that file through
 * SaveLoad and keeps it in saveData. Loading reads a SaveFile into saveData and flags the player
 * as loading; the RestoreGameState coroutine later rebuilds the game from it and clears the flag.
 * In the workshop, F5, F9 and a timer drive manual saves, manual loads and autosaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Save;

using UnityEngine;
using UnityEngine.SceneManagement;

using UserInterface;

using Object = UnityEngine.Object;

public class SaveLoadManager : MonoBehaviour
{
    public static SaveLoadManager INSTANCE;
    
    public List<ProfileData> profiles { get; private set; } = new List<ProfileData>();

    /// <summary>
    /// Null until a profile is chosen or created, and again after the current profile is removed;
    /// ManualSave and AutoSave create a default profile when it is null, while the load methods and
    /// SaveToSend use it directly.
    /// </summary>
    private ProfileData currentProfile;

    private List<SaveData> gameSaves = new List<SaveData>();

    
    /// <summary>
    /// The last SaveFile written or loaded; when it is null, GameLoaded is false and
    /// RestoreGameState does nothing.
    /// </summary>
    Save.SaveFile saveData;

    /// <summary>
    /// Seconds between autosaves (900 is 15 minutes), and the time accumulated in the workshop
    /// since the last one.
    /// </summary>
    private float autosaveCooldown = 900f, currentTime = 0f;


    void Awake()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }
        
        if (SaveLoad.LoadProfiles(out GameProfiles gameProfiles))
        {
            profiles = gameProfiles.profiles;
            // GetProfileData returns null when the stored name matches no profile, which leaves no
            // current profile.
            currentProfile = GetProfileData(gameProfiles.currentProfileName);
        }

        string lastAppVersionKey = "lastAppVersion";
        string lastAppVersion = PlayerPrefs.GetString(lastAppVersionKey, "");
        if (lastAppVersion != "")
        {
            if (lastAppVersion != Application.version)
            {
                //if update detected.
            }
        }
        // The running version is stored on every launch, so the next launch compares against it.
        PlayerPrefs.SetString(lastAppVersionKey, Application.version);
    }

    void Update()
    {


        // The hotkeys and the autosave timer run only while the workshop is loaded, so the timer
        // does not advance elsewhere.
        if (PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
        {
            // The hotkeys respond only when no menu is open.
            if (MainMenu.INSTANCE.CurrentType == MenuType.none)
            {
                if (Input.GetKeyDown(KeyCode.F5))
                {
                    ManualSave();
                }

                if (Input.GetKeyDown(KeyCode.F9))
                {
                    LoadMaunalSave();
                }
            }

            currentTime += Time.deltaTime;
            // At 60 fps the 900 seconds take about 54,000 frames; after it fires, the timer
            // restarts from 0 and any overshoot is dropped.
            if (currentTime >= autosaveCooldown)
            {
                currentTime = 0;
                AutoSave();
            }
        }
    }

    public bool IsProfile
    {
        get { return profiles.Count > 0; }
    }

    public bool ProfileNameExists(string name)
    {
        if (profiles.Count == 0)
        {
            return false;
        }

        foreach (ProfileData profile in profiles)
        {
            if (profile.profileName == name)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsCurrentProfile(string profileName)
    {
        if (currentProfile == null)
        {
            return false;
        }

        return currentProfile.profileName == profileName;
    }

    public string CurrentProfileName
    {
        get
        {
            if (currentProfile == null)
            {
                return "";
            }

            return currentProfile.profileName;
        }
    }

    public void SaveProfiles()
    {
        // This local shadows the property, so this.profiles is the list being saved.
        GameProfiles profiles = new GameProfiles(this.profiles, currentProfile);
        SaveLoad.SaveProfiles(profiles);
    }

    public ProfileData CreateProfile(string profileName)
    {
        // The new id is the profile count at creation (a third profile gets 2); the profile
        // becomes current, and SetPlayerProfile persists the list.
        ProfileData profileData = new ProfileData(profileName, profiles.Count);

        profiles.Add(profileData);
        currentProfile = profileData;
        SetPlayerProfile(currentProfile.profileName);
        
        return profileData;
    }

    public void RemoveProfile(string profileName)
    {
        // Walks backwards so RemoveAt does not skip the following element; every profile with the
        // name is removed, and the current profile is cleared if it is among them.
        for (int i = profiles.Count - 1; i >= 0; i--)
        {
            if (profiles[i].profileName == profileName)
            {
                if (profiles[i] == currentProfile)
                {
                    currentProfile = null;
                }

                profiles.RemoveAt(i);
            }
        }

        // The profile list is written before SaveLoad removes that profile's stored data.
        SaveProfiles();
        SaveLoad.RemoveProfile(profileName);
    }
    
    /// <summary>
    /// An unknown name leaves the current profile unchanged.
    /// </summary>
    public void SetProfile(string profileName)
    {
        for (int i = 0; i < profiles.Count; i++)
        {
            if (profiles[i].profileName == profileName)
            {
                currentProfile = profiles[i];
                SetPlayerProfile(currentProfile.profileName);
                
                return;
            }
        }
    }

    public void SetProfile(int profileIndex)
    {
        // An index at or above the count is ignored.
        if (profileIndex >= profiles.Count)
        {
            return;
        }
        currentProfile  = profiles[profileIndex];
        SetPlayerProfile(currentProfile.profileName);
    }

    /// <summary>
    /// Every profile switch updates Settings.LAST_PLAYER, the player's name and the stored profile
    /// list.
    /// </summary>
    void SetPlayerProfile(string profileName)
    {
        Settings.LAST_PLAYER = profileName;
        Player.INSTANCE.Name = profileName;
        SaveProfiles();
    }

    public ProfileData GetProfileData(string profileName)
    {
        for (int i = 0; i < profiles.Count; i++)
        {
            if (profiles[i].profileName == profileName)
            {
                return profiles[i];
            }
        }

        return null;
    }

    public bool IsNameInUse(string profileName)
    {
        for (int i = 0; i < profiles.Count; i++)
        {
            if (profiles[i].profileName == profileName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// When current is true, only the current profile is checked, giving false if there is none;
    /// when false, any profile with a save gives true.
    /// </summary>
    public bool SavedGameExists(bool current)
    {
        if (current)
        {
            return currentProfile != null && SaveLoad.SavedGameExists(currentProfile.profileName);
        }

        foreach (ProfileData profile in profiles)
        {
            if (SaveLoad.SavedGameExists(profile.profileName))
            {
                return true;
            }
        }

        return false;
    }

    public bool GameLoaded
    {
        get { return saveData != null; }
    }

    /// <summary>
    /// Returns a new empty list when there is no profile; otherwise it returns SaveLoad's list for
    /// the current profile.
    /// </summary>
    public List<SaveData> SavedGames
    {
        get
        {
            if (currentProfile != null)
            {
                return SaveLoad.GetProfileSaves(currentProfile.profileName);
            }
            return new List<SaveData>();
        }
    }

    public void ManualSave()
    {
        try
        {
            // Guarantees a current profile before it is dereferenced, creating a "Player" profile
            // if needed.
            CheckProfileBeforeSave();
            // ProfileData.ManualSave supplies the file name; SaveGameToFiles takes the snapshot
            // and writes it.
            SaveData data = currentProfile.ManualSave(out string fileName, Quest.CURRENT_QUEST);
            SaveGameToFiles(data, currentProfile.profileName, fileName);
        }
        catch (Exception e)
        {
            // Any exception is logged and shown in an information window rather than propagated,
            // so a failed save leaves the game running.
            string errorMessage = $"Autosave failed! Exception: {e}!";
            Debug.LogError(errorMessage);
            ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig(errorMessage), null);
        }
    }

    public void AutoSave()
    {
        try
        {
            CheckProfileBeforeSave();
            // Same flow as ManualSave, but the file name and header come from the profile's
            // autosave naming.
            SaveData data = currentProfile.AutoSave(out string fileName, Quest.CURRENT_QUEST);
            SaveGameToFiles(data, currentProfile.profileName, fileName);
        }
        catch (Exception e)
        {
            string errorMessage = $"Autosave failed! Exception: {e}!";
            Debug.LogError(errorMessage);
            ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig(errorMessage), null);
        }
    }

    void CheckProfileBeforeSave()
    {
        if (currentProfile == null)
        {
            CreateProfile("Player");
            Debug.LogError("create default profile");
        }
    }

    public List<KeyValuePair<string, string>> SaveToSend(string reportText)
    {
        return SaveToSend(new[] { reportText });
    }

    /// <summary>
    /// Takes a header from ProfileData.ManualSave and snapshots the current state without writing a
    /// save slot. It passes the profiles, that snapshot and the report lines to
    /// SaveLoad.CreateTempSaveFiles, whose pairs are returned; the file name is discarded, and a
    /// current profile must exist.
    /// </summary>
    public List<KeyValuePair<string, string>> SaveToSend(string[] reportText)
    {
        string fileName;
        return SaveLoad.CreateTempSaveFiles(new GameProfiles(profiles, currentProfile), SaveDataFromCurrentGameState(currentProfile.ManualSave(out fileName, Quest.CURRENT_QUEST)), reportText);
        
    }

    public void SaveBeforeShootingRange()
    {
        Debug.Log("Saving game before leaving for shooting range");
        AutoSave();
    }

    public void SaveAfterShootingRange()
    {
        // No new save is made; UpdateShootingRangePoints patches the last save instead.
        Debug.Log("Saving game after shooting range. Savedata exists: " + (saveData != null));
        UpdateShootingRangePoints();
    }

    Save.SaveFile SaveDataFromCurrentGameState(SaveData data)
    {
        // Outside the workshop, range points are first written into the last save; inside it, the
        // saving indicator is shown.
        if (!PersistingSceneSwitcher.IS_WORKSHOP_LOADED)
        {
            Debug.LogWarning("Save outside of workshop, this is not validated yet!");
            UpdateShootingRangePoints();
        }
        else
        {
            ManageEvents.ShowSavingIndicator.Invoke();
        }

        PlayerData playerData = new PlayerData(Player.INSTANCE);
        // Mafia quest state goes into playerData before that data is stored in the file.
        Quests.Mafia.SAVE(playerData);

        List<SaveGunContainer> activeGunCases = new List<SaveGunContainer>();
        // Active and owned quests are stored with the flag set to true, available and finished
        // quests with false.
        for (int i = 0; i < Quest.ACTIVE_QUESTS.Count; i++)
        {
            activeGunCases.Add(new SaveGunContainer(Quest.ACTIVE_QUESTS[i], true));
            Debug.Log($"Saving... gun case: {Quest.ACTIVE_QUESTS[i].mGun.gameObject}");
        }

        List<SaveGunContainer> ownedGuns = new List<SaveGunContainer>();
        for (int i = 0; i < Quest.OWNED_QUESTS.Count; i++)
        {
            ownedGuns.Add(new SaveGunContainer(Quest.OWNED_QUESTS[i], true));
            Debug.Log($"Saving... owned gun: {Quest.OWNED_QUESTS[i].mGun.gameObject}");
        }
        
        List<SaveGunContainer> availableGunCases = new List<SaveGunContainer>();
        for (int i = 0; i < Internetz.INSTANCE.AvailableQuests.Count; i++)
        {
            availableGunCases.Add(new SaveGunContainer(Internetz.INSTANCE.AvailableQuests[i], false));
            Debug.Log($"Saving... available quests: {Internetz.INSTANCE.AvailableQuests[i].gameObject}");
        }

        List<SaveGunContainer> finishedGunCases = new List<SaveGunContainer>();
        for (int i = 0; i < Quest.FINISHED_QUESTS.Count; i++)
        {
            finishedGunCases.Add(new SaveGunContainer(Quest.FINISHED_QUESTS[i], false));
            Debug.Log($"Saving... finished quests: {Quest.FINISHED_QUESTS[i].gameObject}");
        }

        List<SavePart> inventoryParts = new List<SavePart>();
        foreach (InfoOnPart part in Inventory.GET_AVAILABLE_PARTS(false, null).PartsInInventory)
        {
            inventoryParts.Add(new SavePart(part));
            Debug.Log($"Saving... inventory part: {part}");
        }

        List<AtTemplate> inventoryAttachments = new List<AtTemplate>();
        // Each template's count is expanded into repeated entries, so {A: 3} becomes A, A, A,
        // which RestoreGameState stores one at a time.
        foreach (KeyValuePair<AtTemplate, int> atmWithCount in Inventory.GET_STORED_ATTACHMENTS())
        {
            for (int i = 0; i < atmWithCount.Value; i++)
            {
                inventoryAttachments.Add(atmWithCount.Key);
            }

            Debug.Log($"Saving... inventory attachment: {atmWithCount.Key}");
        }

        // Outside the workshop (the feedback's save from the main menu) its shipping table is gone: no box of bought parts.
        List<SavePart> boughtParts = new List<SavePart>();
        foreach (InfoOnPart part in Workspaces.ShippingTable.INSTANCE?.PartsInBox ?? new List<InfoOnPart>())
        {
            boughtParts.Add(new SavePart(part));
        }

        List<AtTemplate> boughtAttachments = new List<AtTemplate>();
        foreach (AtTemplate atm in Workspaces.ShippingTable.INSTANCE?.AttachmentsInBox ?? new List<AtTemplate>())
        {
            boughtAttachments.Add(atm);
        }

        List<SaveAuction> auctions = new List<SaveAuction>();
        for (int i = 0; i < Internetz.INSTANCE.AvailableItemsForPurchase.Count; i++)
        {
            auctions.Add(new SaveAuction(Internetz.INSTANCE.AvailableItemsForPurchase[i]));
            Debug.Log($"Saving... auction: " + Internetz.INSTANCE.AvailableItemsForPurchase[i].NameKey);
        }

        // The string "null" is stored when no scene is tracked.
        string currentScene = "null";
        Scene? s = PersistingSceneSwitcher.SCENE_LOADED;
        if (s.HasValue)
        {
            currentScene = s.Value.name;
        }

        return new SaveFile(data, playerData, activeGunCases, ownedGuns, availableGunCases, finishedGunCases,
            inventoryParts, boughtParts, inventoryAttachments, boughtAttachments, auctions, currentScene);
    }

    void SaveGameToFiles(SaveData data, string profileName, string fileName)
    {
        // An empty name stops before any snapshot, so neither the game file nor the profile list
        // is written.
        if (fileName.Length < 1)
        {
            Debug.LogError("File name too short!");
            return;
        }
        
        Save.SaveFile saveData = SaveDataFromCurrentGameState(data);
        SaveLoad.SaveGame(saveData, profileName, fileName);

        // The profile list is saved again after each game save.
        SaveProfiles();

        this.saveData = null;
        // Keeping the snapshot just written lets UpdateShootingRangePoints patch it instead of
        // reloading from disk.
        this.saveData = saveData;
        Debug.Log($"<color=blue>Saved file: {fileName}</color>");
    }

    /// <summary>
    /// Patches range results into the last save. Each range gun whose quest has points is matched
    /// to an active quest entry by QuestID and object name. Its points are copied, the entry is
    /// marked FieldTestCompleted once the points reach requirePoints, and the save is rewritten.
    /// </summary>
    public void UpdateShootingRangePoints()
    {
        if (saveData == null)
        {
            // On success, LoadGameData also sets Player.IsGameLoading.
            LoadGameData(currentProfile.profileName, currentProfile.LastSave);
            if (saveData == null)
            {
                Debug.Log("Couldn't load last save to update shooting range points.");
                return;
            }
        }

        StringBuilder text = new StringBuilder(string.Format("Updating shooting range points. For save on level: {0}, {1} Found quests:", saveData.playerInfo.progressionLevel, saveData.playerInfo.progressionSubLevel));

        // Outside the range (the feedback's save from the main menu) there are no range guns to count.
        foreach (Gun tg in Shooting.ShootingRange.INSTANCE?.AvailableGuns ?? new List<Gun>())
        {
            Quest q = tg.mQuest;
            if (q && q.PointsFromShooting > 0)
            {
                foreach (SaveGunContainer activeGuns in saveData.activeQuests)
                {
                    // Only the first entry matching both quest number and object name is updated.
                    if (activeGuns.questNumber == q.QuestID && activeGuns.questObjectName == q.name)
                    {
                        activeGuns.pointsFromShooting = q.PointsFromShooting;
                        // With requirePoints 50, 60 points complete the field test; 40 points
                        // leave the phase unchanged.
                        if (activeGuns.pointsFromShooting >= activeGuns.requirePoints)
                        {
                            activeGuns.phase = Phase.FieldTestCompleted;
                            activeGuns.diary.GunFieldTested();
                        }
                        text.Append(string.Format(" {0} points: {1}", q.name, q.PointsFromShooting));
                        break;
                    }
                }
            }
        }

        text.Append(".");
        Debug.Log(text);
        
        // Overwrites the file named by the profile's LastSave with the patched data.
        SaveLoad.SaveGame(saveData, currentProfile.profileName, currentProfile.LastSave);
    }

    public void RemoveSave(SaveData save)
    {
        // Only the file is removed; saveData in memory is left as it is.
        SaveLoad.RemoveGameSave(currentProfile.profileName, save.saveName);
    }

    public void ResetSave()
    {
        Debug.Log("SaveLoadManager removes save data.");
        // Makes GameLoaded false and turns RestoreGameState into a no-op.
        saveData = null;
    }

    public bool LoadLastSave()
    {
        Debug.Log("Load last save.");
        // An empty LastSave means the profile has no saves.
        if (currentProfile.LastSave == "")
        {
            Debug.LogError("Load last save, but no saves detected!");
            return false;
        }
        return LoadGameData(currentProfile.profileName, currentProfile.LastSave);
    }
    
    private void LoadMaunalSave()
    {
        Debug.Log("Load manual save.");
        // The workshop reloads only when the load succeeds; the restore then runs from saveData.
        if (LoadGameData(currentProfile.profileName, SaveLoad.GetLastManualSave(currentProfile.profileName)))
        {
            PersistingSceneSwitcher.INSTANCE.ReloadWorkshop();
        }
    }

    public void LoadDataFromShootingRange()
    {
        // Resetting the timer gives a full 900 seconds before the next autosave after returning
        // from the range.
        currentTime = 0f;
        
        LoadLastSave();
    }
    
    public bool LoadCurrentProfileGame(SaveData savedData)
    {
        return LoadGameData(currentProfile.profileName, savedData.saveName);
    }

    bool LoadGameData(string profileName, string fileName)
    {
        saveData = null;
        // saveData receives whatever LoadGame outputs, even when it returns false.
        if (!SaveLoad.LoadGame(profileName, fileName, out saveData))
            return false;
        // The workshop, and with it the current quest's gun, is unloaded before the save is restored:
        // quest tracking waits for the restore, which clears the flag.
        Player.INSTANCE.IsGameLoading = true;
        return true;
    }

    /// <summary>
    /// Restores in this order: player data, active quests, owned quests, finished quests, Internetz
    /// quests and auctions, inventory, then the shipping box. The active and owned quests are
    /// awaited because they yield frames. Only after all of that do the events fire and
    /// IsGameLoading clear; paint sprite generation then starts without being awaited.
    /// </summary>
    public IEnumerator RestoreGameState()
    {
        if (saveData != null)
        {
            Debug.Log($"<b>Restoring Game State from Save Data.</b>");

            Player.INSTANCE.RestorePlayerData(saveData.playerInfo);
            yield return StartCoroutine(RestoreActiveQuests(saveData.activeQuests));
            yield return StartCoroutine(RestorePlayerOwnedQuests(saveData.ownedQuests));
            RestoreFinishedQuests(saveData.finishedQuests);
            
            Internetz.INSTANCE.RestoreAvailableQuestsFromSave(saveData.availableQuests);
            Internetz.INSTANCE.RestoreAuctionsFromSave(saveData.availableGunAuctions);
            
            // The inventory is cleared first, so the saved items are not added on top of what is
            // already there.
            Inventory.INSTANCE.Clear();
            
            for (int i = 0; i < saveData.inventoryParts.Count; i++)
            {
                InfoOnPart part = new InfoOnPart();
                part.RestoreFromSave(saveData.inventoryParts[i]);
                Inventory.STORE(part);
            }

            for (int i = 0; i < saveData.inventoryAttachments.Count; i++)
            {
                Inventory.STORE(saveData.inventoryAttachments[i]);
            }
            
            Workspaces.ShippingTable.INSTANCE.RestoreBoughtItems(saveData.boughtParts, saveData.boughtAttachments);
            ManageEvents.QuestRestored.Invoke(Quest.CURRENT_QUEST);
            ManageEvents.GameReadyEvent.Invoke();
            Player.INSTANCE.IsGameLoading = false;
            
            StartCoroutine(Player.INSTANCE.GeneratePaintsSprites());
        }
    }
    
    /// <summary>
    /// For each active quest, takes a quest object from Internetz and fills it from the save. It
    /// spawns the gun case under the locator with the same index and registers the quest. Index i
    /// also selects the GunCases slot, so the saved count must fit both arrays.
    /// </summary>
    IEnumerator RestoreActiveQuests(List<SaveGunContainer> quests)
    {
        for (int i = 0; i < quests.Count; i++)
        {
            Quest quest = Internetz.GET_QUEST;
            quest.RestoreDataFromSave(quests[i]);

            ItemGunCase gunCase =
                Instantiate(DeliveryService.GET_GUN_PREFAB(TemplGun.GET_BY_ID(quest.GunID), quest.GunSpecialDamage),
                    Workspaces.CaseShipping.INSTANCE.LocatorsForGunCases[i]).GetComponent<ItemGunCase>();
            Quest.SET_QUEST(quest, gunCase, true);

            // Only a quest flagged active at save time and not in phase NONE becomes
            // CURRENT_QUEST; if several are flagged, the last one wins.
            if (quests[i].wasActiveAtSave && quest.CurrentPhase != Phase.NONE)
            {
                Quest.CURRENT_QUEST = quest;
            }

            // One frame passes after instantiation before the case is stored, and another before
            // its state is restored.
            yield return null;

            Debug.Log($"Restore gun case {gunCase} at {i}.");
            Workspaces.CaseShipping.INSTANCE.GunCases[i] = gunCase;

            yield return null;

            // Quests in phase NONE skip the case restore but still get their gun data and a place
            // on the shipping table.
            if (quest.CurrentPhase != Phase.NONE)
            {
                yield return StartCoroutine(gunCase.RestoreFromSave(quests[i]));
            }

            Workspaces.ShippingTable.INSTANCE.SetGunCase(gunCase);
            gunCase.mGun.RestoreDataFromSave(quest, quests[i].gun);

            // The phase decides which station receives the gun: assembly, testing, field pickup,
            // customization or painting; any other phase leaves it only on the shipping table.
            if (quest.CurrentPhase == Phase.Disassembly ||
                quest.CurrentPhase == Phase.Configuration ||
                quest.CurrentPhase == Phase.DumpToConfig ||
                quest.CurrentPhase == Phase.RemoveModify ||
                quest.CurrentPhase == Phase.Procurement ||
                quest.CurrentPhase == Phase.Assembly ||
                quest.CurrentPhase == Phase.AssemblyComplete ||
                quest.CurrentPhase == Phase.Maintenance)
            {
                Workspaces.AssemblyTable.INSTANCE.SetupGun(gunCase.mGun);
                // Woodworking blocks are restored only when the player's woodworking state is not
                // NONE.
                if (Player.INSTANCE.woodworkingState != WoodworkingState.NONE)
                {
                    Workspaces.WoodworkingOps.INSTANCE.RestoreBlockState(quest.mGun);
                }
            }
            else if (quest.CurrentPhase == Phase.TestOperation ||
                     quest.CurrentPhase == Phase.TestOperationCompleted)
            {
                Workspaces.TestingTable.INSTANCE.SetupGun(gunCase.mGun);
            }
            else if (quest.CurrentPhase == Phase.CarryField ||
                     quest.CurrentPhase == Phase.FieldTestCompleted)
            {
                Shooting.PickupStorage.INSTANCE.SetupGun(gunCase.mGun);
            }
            else if (quest.CurrentPhase == Phase.Customization ||
                     quest.CurrentPhase == Phase.CustomizationComplete)
            {
                Workspaces.CustomizationTable.INSTANCE.SetupGun(gunCase.mGun);
            }
            else if (quest.CurrentPhase == Phase.CustomPainting ||
                     quest.CurrentPhase == Phase.CustomPaintingComplete)
            {
                Workspaces.PaintingTable.INSTANCE.SetupGun(gunCase.mGun);
            }
        }
    }
    
    /// <summary>
    /// Every owned gun case spawns at locator 4, is registered with the flag false, has its state
    /// restored and is then shelved in storage.
    /// </summary>
    IEnumerator RestorePlayerOwnedQuests(List<SaveGunContainer> quests)
    {
        for (int i = 0; i < quests.Count; i++)
        {
            Quest quest = Internetz.GET_QUEST;
            quest.RestoreDataFromSave(quests[i]);
            
            TemplGun gunTemplate = TemplGun.GET_BY_ID(quest.GunID);
            ItemGunCase gunCase = Instantiate(DeliveryService.GET_GUN_PREFAB(gunTemplate,
                    quest.GunSpecialDamage), Workspaces.CaseShipping.INSTANCE.LocatorsForGunCases[4])
                .GetComponent<ItemGunCase>();
            Quest.SET_QUEST(quest, gunCase, false);

            yield return StartCoroutine(gunCase.RestoreFromSave(quests[i]));
            gunCase.mGun.RestoreDataFromSave(quest, quests[i].gun);

            Workspaces.Storage.INSTANCE.Shelve(quest);
        }
    }

    void RestoreFinishedQuests(List<SaveGunContainer> quests)
    {
        // The list is cleared first, so restored entries do not add to those from the current
        // session.
        Quest.FINISHED_QUESTS.Clear();
        for (int i = 0; i < quests.Count; i++)
        {
            Quest quest = Internetz.GET_QUEST;
            quest.RestoreDataFromSave(quests[i]);
            Quest.SET_QUEST_FINISHED(quest);
        }
    }
}
