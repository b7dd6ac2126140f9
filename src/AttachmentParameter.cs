/*
 * Serializable name/value pair shown for an attachment. The name is always translated from its
 * key. The value is translated when the value key is non-empty; otherwise the raw parameterValue
 * string is returned.
 */
using UnityEngine;

[System.Serializable]
public class AttachmentParameter
{
    [SerializeField, LocalizedString]
    string parameterNameLocKey;
    public string ParameterName
    {
        get
        {
            return I2.Loc.LocalizationManager.GetTranslation(parameterNameLocKey);
        }
    }

    [SerializeField, LocalizedString]
    string parameterValueLocKey;

    [SerializeField]
    string parameterValue;
    public string ParameterValue
    {
        get
        {
            if (parameterValueLocKey != "")
            {
                return I2.Loc.LocalizationManager.GetTranslation(parameterValueLocKey);
            }
            else
            {
                return parameterValue;
            }
        }
    }

}
