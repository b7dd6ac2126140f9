/*
 * Turns game state into serializable snapshots and stores them as gzip-compressed XML under the
 * application's persistent data path. SavePart, SaveFault, SaveAuction, PlayerData and SavedPaint
 * copy fields out of live objects, and SaveFile bundles them with quest and inventory lists into
 * one save; GameProfiles lists the profiles and names the current one. SaveLoad writes a
 * profiles.sgx file plus one directory of .sgx saves per profile, and it picks rotating autosave
 * names and manual-save names. On load it decompresses, deserializes and passes the result through
 * VersionControl.CONTROL. AppVersion parses and orders the dotted version string recorded in
 * PlayerData.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO.Compression;
using Controllers;
using Quests;
using UnityEngine;
using I2.Loc;


/**
 * Manages the saving and loading of save files with compression into profiles.
 * 
 * 
 */
namespace Save
{
    #region Save Part

    /// <summary>
    /// Class that stores informations about a part.
    /// </summary>
    [System.Serializable]
    public class SavePart
    {
        public StatusOfPart status;
        public Coating mCoating;
        public Surface mSurface;
        public Substance substance;
        public SpecificSubstance specificSubstance;
        public MainPaint mMainPaint;
        public SpecificSubstance requiredSubstance;
        public float weathering;
        public string partGunID;
        public string partID;
        public bool isOiled;
        public bool hasToBeDisassembled;

        /// <summary>
        /// Holds one CurrentFactor for each entry of the part's mMinorElements, in list order, so
        /// the index is the only link back to the element; minorRemovesStatuses does the same with
        /// Assembled.
        /// </summary>
        public List<float> minorElementsFactors = new List<float>();

        public List<bool> minorRemovesStatuses = new List<bool>();

        public ExtraProperty damage;
        /// <summary>
        /// XmlSerializer cannot write a dictionary, so extra properties are kept as two lists,
        /// filled from one collection's Keys and Values and paired by index.
        /// </summary>
        public List<ExtraProperty>  extraPropertiesKeys = new List<ExtraProperty>();
        public List<int>   extraPropertiesValues   = new List<int>();
        
        public List<string>   usingPartsID = new List<string>();  //For part info faults

        /// <summary>
        /// The keys come from part.mInfo.Faults, while the values are built from part.Faults, one
        /// SaveFault per entry.
        /// </summary>
        public List<ExtraProperty> faultsKeys = new List<ExtraProperty>();
        public List<SaveFault>     faultsValues = new List<SaveFault>();

        public SavePart() { }
        
        /// <summary>
        /// Snapshot of a live part: enums and flags are copied directly, template IDs are stored as
        /// strings, and the per-element lists are filled in the order of the part's own
        /// collections.
        /// </summary>
        public SavePart(Part part)
        {
            status              = part.mStatus;
            mCoating            = part.mCoating;
            mSurface            = part.mSurface;
            substance           = part.mInfo.mBasicSubstance;
            specificSubstance   = part.mInfo.mSpecificSubstance;
            requiredSubstance   = part.RequiredSubstance;
            mMainPaint          = part.mMainPaint;
            weathering          = part.PaintWeathering;
            partGunID           = part.mTemplate.GunTemplate.GunID;
            partID              = part.mTemplate.PartID;
            isOiled             = part.IsOiled;
            hasToBeDisassembled = part.HasToBeDisassembled;

            for (int i = 0; i < part.mMinorElements.Count; i++)
            {
                minorElementsFactors.Add(part.mMinorElements[i].CurrentFactor);
            }

            for (int i = 0; i < part.mMinorRemoves.Count; i++)
            {
                minorRemovesStatuses.Add(part.mMinorRemoves[i].Assembled);
            }

            extraPropertiesKeys.AddRange(part.mInfo.ExtraProperties.Keys);
            extraPropertiesValues.AddRange(part.mInfo.ExtraProperties.Values);

            faultsKeys.AddRange(part.mInfo.Faults.Keys);
            foreach (var fault in part.Faults)
            {
                faultsValues.Add(new SaveFault(fault.Value));
            }

            // usingPartsID is filled only for a part whose info has a paint, with the PartID of
            // every part listed in partsUsing; otherwise the list stays empty.
            if (part.mInfo.Paint != null)
            {
                for (int i = 0; i < part.mInfo.Paint.partsUsing.Count; i++)
                {
                    usingPartsID.Add(part.mInfo.Paint.partsUsing[i].mTemplate.PartID);
                }
            }

            // When mDamage converts to false, ExtraProperty value 0 is stored and mProperty is not
            // read.
            damage = part.mDamage ? part.mDamage.mProperty : 0;
        }

        /// <summary>
        /// Builds a save entry from part info alone, with status fixed to InTransit; weathering,
        /// flags, damage and all lists keep their defaults.
        /// </summary>
        public SavePart(InfoOnPart info)
        {
            mCoating    = info.mCoating;
            mSurface    = info.mSurface;
            substance   = info.mBasicSubstance;
            specificSubstance = info.mSpecificSubstance;
            mMainPaint  = info.mMainPaint;
            partGunID   = info.mTemplate.GunTemplate.GunID;
            partID      = info.mTemplate.PartID;
            status      = StatusOfPart.InTransit;
        }

    }

    [System.Serializable]
    public class SaveFault
    {
        public string faultName;
        public List<string> whatToDo = new List<string>();
        public bool isFixed;

        public SaveFault() {}

        public SaveFault(Fault fault)
        {
            faultName = fault.FaultName;
            whatToDo  = fault.WhatToDo;
            isFixed   = fault.IsFixed;
        }
    }

    #endregion

    #region Auctions
    [Serializable]
    public struct SaveAuction
    {
        public string PoolID;
        public string AuctionNameKey;
        public string clientName;
        public string clientSurname;
        public string clientMail;
        public int PriceSold;

        /// <summary>
        /// PriceSold starts at -1 because this constructor records no sale price. The client is
        /// flattened into three strings, which Client(SaveAuction) reads back.
        /// </summary>
        public SaveAuction(AuctionItem auctionItem)
        {
            PoolID          = auctionItem.PoolID;
            AuctionNameKey  = auctionItem.NameKey;
            clientName      = auctionItem.QuestClient.Name;
            clientSurname   = auctionItem.QuestClient.Surname;
            clientMail      = auctionItem.QuestClient.Email;
            PriceSold       = -1;
        }
    }
    #endregion

    #region Save File
    /// <summary>
    /// Class serialized to save files.
    /// This encapsulates all serializable data for saving the game.
    /// </summary>
    [System.Serializable]
    public class SaveFile
    {
        #region Data
        public SaveData                 saveData;
        public PlayerData               playerInfo;
        
        //Quests:
        public List<SaveGunContainer>   activeQuests;
        public List<SaveGunContainer>   ownedQuests;
        public List<SaveGunContainer>   availableQuests;
        public List<SaveGunContainer>   finishedQuests;
        
        //Parts:
        public List<SavePart>           inventoryParts;
        public List<SavePart>           boughtParts;
        public List<AtTemplate>         inventoryAttachments;
        public List<AtTemplate>         boughtAttachments;
        
        public List<SaveAuction>        availableGunAuctions; // unlocked / bought, but not started
        
        public string                   scene;
        #endregion

        // Saveable type structure
        public SaveFile() { }

        /// <summary>
        /// Stores every argument as given, so the lists are the caller's instances, not copies.
        /// </summary>
        public SaveFile(SaveData saveData, 
                        PlayerData playerData, 
                        List<SaveGunContainer> activeQuests, 
                        List<SaveGunContainer> ownedQuests,
                        List<SaveGunContainer> availableQuests, 
                        List<SaveGunContainer> finishedQuests,
                        List<SavePart> partInventory,
                        List<SavePart> partBought,
                        List<AtTemplate> attachmentsInventory,
                        List<AtTemplate> attachmentsBought,
                        List<SaveAuction> auctions, 
                        string sceneName)
        {
            this.saveData         = saveData;
            this.playerInfo       = playerData;
            this.activeQuests     = activeQuests;
            this.ownedQuests      = ownedQuests;
            this.availableQuests  = availableQuests;
            this.finishedQuests   = finishedQuests;
            this.inventoryParts   = partInventory;
            this.boughtParts      = partBought;
            
            this.inventoryAttachments   = attachmentsInventory;
            this.boughtAttachments      = attachmentsBought;
            
            this.availableGunAuctions   = auctions;
            
            this.scene            = sceneName;
        }
    }
    #endregion
    
    #region Player Data

    [System.Serializable]
    public class PlayerData
    {
        public int                      money;
        public int                      progressionLevel;
        public int                      progressionSubLevel;
        public int                      questsCompleted;
        public string                   playerName;
        public List<SavedPaint>         paints          = new List<SavedPaint>();
        public List<Consumable>         consumables     = new List<Consumable>();
        public SaveGun                  tempSaveProgressionGun;
        public string                   CurrentProgress = "";
        public GasTankStatus            gasTankStatus;
        public WoodworkingState         woodworkingState;
        public SpecificSubstance        selectedSpecificSubstance;
        public List<PcNotificationType> pcNotifications = new List<PcNotificationType>();
        public List<PlayerLetter>       letters         = new List<PlayerLetter>();
        public string                   currentLevel;
        public float                    timePlayed;

        #region Version Checking

        /// <summary>
        /// Set from Application.version when the snapshot is built, and parsed into an AppVersion
        /// by VersionControl.CONTROL on load.
        /// </summary>
        public string appVersionWhileSaved;
        
        
        public int QuestsFinishedSince;
        public int TimerOnShakedown;
        public bool IsStarted;
        public bool IsFinished;
        public bool IsDealMade;

        #endregion
        
        public List<SaveAuction>    auctionsWon;
        public bool IsCNCUnlocked;

        public PlayerData() { }

        /// <summary>
        /// Copies the player's state at the moment of the call. Paints and consumables are rebuilt
        /// as new SavedPaint and Consumable objects, and auctionsWon goes into a new list whose
        /// SaveAuction structs are copied by value.
        /// </summary>
        public PlayerData(Player player)
        {
            money = player.Money;
            progressionLevel    = player.ProgressionLevel;
            progressionSubLevel = player.ProgressionSubLevel;
            questsCompleted     = player.QuestsCompleted;
            playerName          = player.Name;

            for (int i = 0; i < player.Paints.Count; i++)
            {
                paints.Add(new SavedPaint(player.Paints[i]));
            }

            consumables = new List<Consumable>();
            foreach (var cons in player.GetAllConsumables())
                consumables.Add(new Consumable(cons.ID, cons.Value));

            tempSaveProgressionGun    = player.TempProgressionGunSave;
            gasTankStatus             = player.gasTankStatus;
            selectedSpecificSubstance = player.selectedSpecificSubstance;
            woodworkingState          = player.woodworkingState;
            pcNotifications           = player.pcNotifications;
            letters                   = player.letters;
            // Only the current level's ID string is kept, not the level object.
            currentLevel              = player.CurrentLevel.ID;
            timePlayed                = player.TimePlayed;
            appVersionWhileSaved      = Application.version;

            auctionsWon = new List<SaveAuction>(player.auctionsWon);
            IsCNCUnlocked = player.IsCNCUnlocked;
        }
    }
    #endregion
    
    #region Game Profiles

    [Serializable]
    public class GameProfiles
    {
        public string           currentProfileName;
        public List<ProfileData> profiles = new List<ProfileData>();

        public GameProfiles() { }
        
        /// <summary>
        /// Keeps the given profile list as is; a null current profile leaves currentProfileName as
        /// an empty string instead of null.
        /// </summary>
        public GameProfiles(List<ProfileData> profiles, ProfileData current)
        {
            this.profiles = profiles;
            if (current == null) this.currentProfileName = "";
            else                 this.currentProfileName = current.profileName;
        }
    }

    [Serializable]
    public class SavedPaint
    {
        public string           PatternName;
        public List<Color>      PaintColors;
        public float            PaintGlossiness;
        public float            PaintMetallic;
        /// <summary>
        /// XmlSerializer creates the object through the parameterless constructor, so XML without a
        /// PaintScale element still loads with scale 1.
        /// </summary>
        public float            PaintScale = 1f;

        public SavedPaint() { }

        public SavedPaint(PaintData paint)
        {
            PatternName         = paint.PatternName;
            // Copies the colors into a new list, so later edits to the source's colors do not
            // change the snapshot.
            PaintColors         = new List<Color>(paint.PaintColors);
            PaintGlossiness     = paint.PaintGlossiness;
            PaintMetallic       = paint.PaintMetallic;
            PaintScale          = paint.PaintScale;
        }
    }
    #endregion

    #region Load/Save Logic

    public static class SaveLoad
    {
        /// <summary>
        /// Returns fresh settings on every read. Only CreateTempSaveFiles uses them, to get
        /// readable, indented XML with each attribute on its own line.
        /// </summary>
        static XmlWriterSettings SETTINGS
        {
            get { return new XmlWriterSettings { Indent = true, Async = true, NewLineOnAttributes = true}; }
        }

        static string DIR
        {
            get { return Application.persistentDataPath + "/SavedGame"; }
        }

        static string PROFILE_DIR(string profileName)
        {
            return DIR + "/" + profileName;
        }

        static string PATH
        {
            get { return DIR + "/profiles.sgx"; }
        }

        /// <summary>
        /// DIR holds profiles.sgx and one subdirectory per profile, so profile "main" with file
        /// "autosave_2" maps to &lt;persistentDataPath&gt;/SavedGame/main/autosave_2.sgx. Callers
        /// therefore pass file names without the .sgx extension.
        /// </summary>
        static string PROFILE_PATH(string profileName, string fileName)
        {
            return PROFILE_DIR(profileName) + "/" + fileName + ".sgx";
        }

        /// <summary>
        /// Saves the data of current game into file
        /// </summary>
        public static void SaveGame(SaveFile data, string profileName, string fileName)
        {
            // Creates the profile directory on the first save, and File.Create then replaces any
            // file of the same name. The GZipStream is disposed inside the FileStream's block, so
            // it writes its compressed tail before the file closes.
            if (!Directory.Exists(PROFILE_DIR(profileName)))
                Directory.CreateDirectory(PROFILE_DIR(profileName));

            using (FileStream stream = File.Create(PROFILE_PATH(profileName, fileName)))
            {
                using (GZipStream compStream = new GZipStream(stream, CompressionMode.Compress))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveFile));
                    serializer.Serialize(compStream, data);
                }
            }
        }
        
        /// <summary>
        /// Same gzip-over-XML format as SaveGame, but for the single profiles.sgx file in DIR,
        /// which each call overwrites.
        /// </summary>
        public static void SaveProfiles(GameProfiles profiles)
        {
            if (!Directory.Exists(DIR))
                Directory.CreateDirectory(DIR);

            using (FileStream stream = File.Create(PATH))
            {
                using (GZipStream c = new GZipStream(stream, CompressionMode.Compress))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(GameProfiles));
                    
                    serializer.Serialize(c, profiles);
                }
            }
        }

        /// <summary>
        /// Loads the data from profiles file
        /// </summary>
        public static bool LoadGame(string profileName, string fileName, out SaveFile save)
        {
            Debug.Log("Load game for profile: " + profileName + ", file: " + fileName);
            
            // save stays null on every false return. A missing directory or file returns false
            // after an error log. I/O, gzip or XML errors inside the reading block are not caught
            // here and reach the caller; GetProfileSaves catches them.
            save = null;
            if (!Directory.Exists(PROFILE_DIR(profileName)))
            {
                Debug.LogError("Failed to load game, no directory!");
                return false;
            }

            if (!File.Exists(PROFILE_PATH(profileName, fileName)))
            {
                Debug.LogError("Failed to load game, no file!");
                return false;
            }

            using (FileStream stream = File.Open(PROFILE_PATH(profileName, fileName), FileMode.Open))
            {
                using (GZipStream c = new GZipStream(stream, CompressionMode.Decompress))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveFile));
                    using (XmlReader reader = XmlReader.Create(c))
                    {
                        // CanDeserialize checks that the root element matches SaveFile, so a
                        // readable archive holding another type returns false instead of throwing.
                        if (serializer.CanDeserialize(reader))
                        {
                            SaveFile sg = (SaveFile)serializer.Deserialize(reader);
                            // Every loaded save goes through VersionControl.CONTROL before it is
                            // handed out; that method logs the saved version and returns the same
                            // object.
                            save        = VersionControl.CONTROL(sg);
                            
                            Debug.Log(string.Format("Loaded game progression: {0}, {1}, {2}", save.playerInfo.currentLevel, save.playerInfo.progressionLevel, save.playerInfo.progressionSubLevel));

                            return true;
                        }

                        Debug.LogError("Failed to deserialize: " + fileName + "!");
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the data from profiles file
        /// </summary>
        public static bool LoadProfiles(out GameProfiles profiles)
        {
            // Returns false with profiles left null when the profiles file is absent, so a first
            // launch has no profiles. A file with another root type logs an error and also returns
            // false.
            profiles = null;
            if (Directory.Exists(DIR) && File.Exists(PATH))
            {
                using (FileStream stream = File.Open(PATH, FileMode.Open))
                {
                    using (GZipStream c = new GZipStream(stream, CompressionMode.Decompress))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(GameProfiles));
                        using (XmlReader reader = XmlReader.Create(c))
                        {
                            if (serializer.CanDeserialize(reader))
                            {
                                profiles = (GameProfiles)serializer.Deserialize(reader);
                                return true;
                            }
                            else
                            {
                                Debug.LogError("Failed to deserialize profiles!");
                                return false;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the tempFeedback directory and outputs to the a KVP list.
        /// </summary>
        /// <returns>Tuple list of temp file paths.</returns>
        public static List<KeyValuePair<string,string>> CreateTempSaveFiles(GameProfiles profileData, SaveFile saveData, string[] reportText)
        {
            // A temp save directory.
            string directoryPath    = Application.dataPath + "/tempFeedback";
            string profileFileName  = "profiles.xml";
            string saveFileName     = "save.xml";
            string reportFileName   = "report.txt";
            
            string profilesPath = directoryPath + "/" + profileFileName;
            string savesPath    = directoryPath + "/" + saveFileName;
            string reportPath   = directoryPath + "/" + reportFileName;
            
            string profile  = profileData.currentProfileName;
            string time     = DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss");

            List<KeyValuePair<string, string>> paths = new List<KeyValuePair<string, string>>();
            
            #region Clear directory

            // Deletes only the files directly inside, so the non-recursive Directory.Delete that
            // follows succeeds only while tempFeedback holds no subdirectories; the folder is then
            // recreated empty.
            if (Directory.Exists(directoryPath))
            {
                string[] files = Directory.GetFiles(directoryPath);
                foreach (string file in files)
                {
                    File.Delete(file);
                }

                Directory.Delete(directoryPath);
            }
            Directory.CreateDirectory(directoryPath);

            #endregion

            #region Output temp files
            XmlSerializer     saveSerializer = new XmlSerializer(typeof(SaveFile));
            XmlSerializer     profileEditor  = new XmlSerializer(typeof(GameProfiles));
            
            // Unlike SaveGame, these copies are plain, uncompressed XML written with SETTINGS,
            // next to a report.txt with one line per reportText entry.
            using (XmlWriter writer  = XmlWriter.Create(savesPath, SETTINGS))
            {
                saveSerializer.Serialize(writer,    saveData);
            }

            using (XmlWriter writer2 = XmlWriter.Create(profilesPath, SETTINGS))
            {
                profileEditor.Serialize(writer2, profileData);
            }

            File.WriteAllLines(reportPath, reportText);
            #endregion

            paths.Add(new KeyValuePair<string, string>(profile + "/" + time + "/" + profileFileName, profilesPath));
            paths.Add(new KeyValuePair<string, string>(profile + "/" + time + "/" + saveFileName, savesPath));
            paths.Add(new KeyValuePair<string, string>(profile + "/" + time + "/" + reportFileName, reportPath));
            
            return paths;
        }

        /// <summary>
        /// Tries every file in the profile directory, newest first, and keeps only the saveData of
        /// each loaded save. The extension is stripped and LoadGame adds .sgx again, so a file
        /// named notes.txt is looked up as notes.sgx and skipped. A file that throws while loading
        /// is logged and skipped rather than ending the scan.
        /// </summary>
        public static List<SaveData> GetProfileSaves(string profileName)
        {
            List<SaveData> saveList = new List<SaveData>();
            if (Directory.Exists(PROFILE_DIR(profileName)))
            {
                FileInfo[] files = new DirectoryInfo(PROFILE_DIR(profileName)).GetFiles().OrderByDescending((t) =>
                {
                    // A last-write year of 1700 or earlier falls back to the creation time for
                    // ordering; the manual-save and autosave lists below use the same rule.
                    if (t.LastWriteTime.Year > 1700)
                        return t.LastWriteTime;

                    return t.CreationTime;
                }).ToArray<FileInfo>();

                for (int i = 0; i < files.Length; i++)
                {
                    SaveFile safe;
                    try
                    {
                        if (LoadGame(profileName, Path.GetFileNameWithoutExtension(files[i].Name), out safe))
                        {
                            saveList.Add(safe.saveData);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to load save: " + files[i].Name + ", " + e.Message);
                    }
                }
            }
            return saveList;
        }

        public static string GetLastManualSave(string profileName)
        {
            // Returns the newest manual_save_* name without its extension, or an empty string when
            // the profile has no directory or no manual saves.
            if (Directory.Exists(PROFILE_DIR(profileName)))
            {
                FileInfo[] manualSaves = new DirectoryInfo(PROFILE_DIR(profileName)).GetFiles("manual_save_*").OrderByDescending((t) =>
                {
                    if (t.LastWriteTime.Year > 1700)
                        return t.LastWriteTime;

                    return t.CreationTime;
                }).ToArray<FileInfo>();

                if (manualSaves.Length > 0)
                {
                    return Path.GetFileNameWithoutExtension(manualSaves[0].Name);
                }
            }
            return "";
        }

        public static string GetAutoSaveName(string profileName, int maxFiles)
        {
            if (Directory.Exists(PROFILE_DIR(profileName)))
            {
                // Sorted oldest first, so index 0 is the file that gets replaced.
                FileInfo[] autoSaves = new DirectoryInfo(PROFILE_DIR(profileName)).GetFiles("autosave_*").OrderBy((t) =>
                {
                    if (t.LastWriteTime.Year > 1700)
                        return t.LastWriteTime;

                    return t.CreationTime;
                }).ToArray<FileInfo>();

                // When exactly maxFiles autosaves exist, the oldest is deleted and its name
                // reused; otherwise the name starts from the count and moves past any name in use.
                if (autoSaves.Length == maxFiles)
                {
                    //get filename w/o extension
                    string fname = Path.GetFileNameWithoutExtension(autoSaves[0].Name);
                    // Example with maxFiles 3 and files autosave_0, autosave_1 and autosave_2,
                    // where autosave_1 is the oldest: autosave_1.sgx is deleted and "autosave_1"
                    // is returned for the new save. With only autosave_0 and autosave_2, the count
                    // 2 is tried first, autosave_2 exists, and "autosave_3" is returned. When more
                    // files than maxFiles exist, none is deleted here.
                    RemoveGameSave(profileName, fname);
                    return fname;
                }
                return FIRST_FREE_NAME(profileName, "autosave_", autoSaves.Length);
            }
            // No profile directory means no autosaves yet, so the numbering starts at 0.
            return "autosave_0";
        }

        public static string GetManualSaveName(string profileName)
        {
            if (Directory.Exists(PROFILE_DIR(profileName)))
            {
                // Counts every manual_save_* file; with manual_save_0 and manual_save_1 present
                // the count is 2, and "manual_save_2" is returned if that name is free.
                string[] manualSaves = Directory.GetFiles(PROFILE_DIR(profileName), "manual_save_*");
                // The name starts from the file count and moves past any name already in use.
                return FIRST_FREE_NAME(profileName, "manual_save_", manualSaves.Length);
            }
            return "manual_save_0";
        }

        /// <summary>
        /// The prefix with the first number from index on whose save file does not exist yet.
        /// </summary>
        static string FIRST_FREE_NAME(string profileName, string prefix, int index)
        {
            // Only the .sgx path is checked, so the returned name is free as a save file even if
            // other files share the prefix.
            while (File.Exists(PROFILE_PATH(profileName, prefix + index.ToString())))
                index++;
            return prefix + index.ToString();
        }

        /// <summary>
        /// Removes the game save at specified path
        /// </summary>
        public static void RemoveGameSave(string profileName, string fileName)
        {
            // The local delete and the SteamManager.REMOVE_SAVE call with the same full path both
            // happen only when the .sgx file exists; for a missing file the method does nothing.
            if (Directory.Exists(PROFILE_DIR(profileName)) && File.Exists(PROFILE_PATH(profileName, fileName)))
            {
                File.Delete(PROFILE_PATH(profileName, fileName));
                SteamManager.REMOVE_SAVE(PROFILE_PATH(profileName, fileName));
            }
        }

        public static void RemoveProfile(string profileName)
        {
            if (Directory.Exists(PROFILE_DIR(profileName)))
            {
                // Each file is passed through RemoveGameSave, which rebuilds the path with .sgx. A
                // file with another extension does not match that path, so it is removed only by
                // the recursive Directory.Delete, without the SteamManager call.
                string[] files = Directory.GetFiles(PROFILE_DIR(profileName));
                foreach (string fileName in files)
                {
                    RemoveGameSave(profileName, Path.GetFileNameWithoutExtension(fileName));
                }

                Directory.Delete(PROFILE_DIR(profileName), true);
            }
        }

        public static bool SavedGameExists(string profileName)
        {
            // Any file counts, whatever its name or extension.
            if (Directory.Exists(PROFILE_DIR(profileName)) && Directory.GetFiles(PROFILE_DIR(profileName)).Length > 0)
                return true;
            else
                return false;
        }
    }

    #endregion

    #region Version Control

    internal class VersionControl
    {
        /// <summary>
        /// Parses the version stored in the save and logs it, then returns the same SaveFile
        /// instance unchanged.
        /// </summary>
        public static SaveFile CONTROL(SaveFile s)
        {
            AppVersion savedVersion = new AppVersion(s.playerInfo.appVersionWhileSaved);

            Debug.Log(string.Format("Version control. Saved Version: {0}, nothing to control.", savedVersion));
            
            return s;
        }
        
        static AppVersion mafiaSavesChangedSinceVersion = new AppVersion(0, 10, 10);
        static AppVersion fixMultiplyingHistory         = new AppVersion(0, 10, 7);
    }

    /// <summary>
    /// Four numeric parts, Major.Minor.Build.Revision, compared in that order; both constructors
    /// fill all four and use 0 for any part not given.
    /// </summary>
    [Serializable]
    public struct AppVersion : IComparable<AppVersion>
    {
        public int[] Version;
        public int Major
        {
            get
            {
                return Version[0];
            }
        }

        public int Minor
        {
            get
            {
                return Version[1];
            }
        }

        public int Build
        {
            get
            {
                return Version[2];
            }
        }

        public int Revision
        {
            get
            {
                return Version[3];
            }
        }

        /// <summary>
        /// Copies up to four values and ignores the rest, so new AppVersion(0, 10, 10) becomes
        /// 0.10.10.0.
        /// </summary>
        public AppVersion(params int[] v)
        {
            Version = new int[4];

            for (int i = 0; i < 4; i++)
            {
                if (i < v.Length)
                {
                    Version[i] = v[i];
                }
                else
                {
                    Version[i] = 0;
                }
            }
        }

        public AppVersion(string s)
        {
            string[] split = s.Trim().Split('.');

            Version = new int[4];

            for (int i = 0; i < 4; i++)
            {
                if (i < split.Length)
                {
                    if (!int.TryParse(System.Text.RegularExpressions.Regex.Match(split[i], @"\d+").Value, out Version[i]))
                    {
                        Version[i] = 0;
                    }
                }
                else
                {
                    Version[i] = 0;
                }
            }
        }

        /// <summary>
        /// Compares part by part and returns at the first difference, comparing numbers rather than
        /// text: 0.10.7 is below 0.10.10 because 7 &lt; 10, although the string "0.10.7" sorts
        /// after "0.10.10".
        /// </summary>
        public int CompareTo(AppVersion other)
        {
            for (int i = 0; i < 4; i++)
            {
                if (Version[i] != other.Version[i])
                {
                    return Version[i].CompareTo(other.Version[i]);
                }
            }
            return 0;
        }

        public override string ToString()
        {
            // Always prints four parts, so a version read from "1.2" is printed as 1.2.0.0.
            return string.Format("{0}.{1}.{2}.{3}", Version[0], Version[1], Version[2], Version[3]);
        }
    }

    #endregion
}
