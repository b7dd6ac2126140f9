/*
 * Serializable header for one save: file name, quest title, formatted date, and whether autosave
 * made it.
 */
using System;

[Serializable]
public class SaveData
{
    public string saveName;

    public string saveQuestName;

    public string saveDate;

    public bool isAutoSave;

    public SaveData() { }
    public SaveData(string name, string questName, string date, bool auto)
    {
        saveName = name;
        saveQuestName = questName;
        saveDate = date;
        isAutoSave = auto;

    }
}
