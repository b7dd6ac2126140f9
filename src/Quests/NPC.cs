/*
 * Holds localization keys for an NPC's name and surname, plus an email. Name and Surname are
 * translated on each read, and GetClient builds a new Client from those values on every call.
 */
using UnityEngine;
using Quests;

namespace Quests
{
[CreateAssetMenu(menuName = "Gunsmith/NPC")]
public class NPC : ScriptableObject {

    [LocalizedString]
    public string NameLocKey = "Name";
    [LocalizedString]
    public string SurnameLocKey = "Surname";
    public string Email;

    public string Name
    {
        get { return I2.Loc.LocalizationManager.GetTranslation(NameLocKey); }
    }

    public string Surname
    {
        get { return I2.Loc.LocalizationManager.GetTranslation(SurnameLocKey); }
    }

    public Client GetClient()
    {
        return new Client(Name, Surname, Email);
    }
}
}
