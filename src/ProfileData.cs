/*
 * Holds a serializable profile's name and id and builds SaveData headers for it. ManualSave and
 * AutoSave ask Save.SaveLoad for a file name, return it through the out parameter, and stamp the
 * header with the quest's title and the local time. LastSave returns the name of the first save
 * that SaveLoad lists for the profile.
 */
using System;

[Serializable]
public class ProfileData
{
    public string profileName;
    public int profileID;

    public ProfileData()
    {
        
    }

    public ProfileData(string name, int id = 0)
    {
        profileName = name;
        profileID = id;
    }
    
    public SaveData ManualSave(out string saveName, Quest quest)
    {
        saveName = Save.SaveLoad.GetManualSaveName(profileName);
        return new SaveData(saveName, QuestName(quest), SaveDate, false);
    }
    
    public SaveData AutoSave(out string saveName, Quest quest)
    {
        saveName = Save.SaveLoad.GetAutoSaveName(profileName, 4);
        return new SaveData(saveName, QuestName(quest), SaveDate, true);
    }

    string SaveDate
    {
        get
        {
            return DateTime.Now.ToString("dd.MM.yyy - HH:mm");
        }
    }

    string QuestName(Quest quest)
    {
        // A null quest gives an empty title rather than failing.
        if (quest != null)
        {
            return quest.Title;
        }

        return "";
    }

    public string LastSave
    {
        get
        {
            var saves = Save.SaveLoad.GetProfileSaves(profileName);
            if (saves.Count > 0)
            {
                return saves[0].saveName;
            }

            // An empty string means the profile has no saves.
            return "";
        }
    }
}
