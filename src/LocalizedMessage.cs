using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;

/// <summary>
/// class for defining various localization sets
/// </summary>
public class LocalizeConfig
{
    /// <summary>
    /// main use localization message key to display
    /// </summary>
    public string messageLocalizationKey;

    /// <summary>
    /// multiply locations joined into one to display - use for example <Style></Style> to add some style
    /// </summary>
    public List<string> messageLocalizationKeys;

    /// <summary>
    /// list of localize params to replace in message
    /// </summary>
    public List<LocalizationParamsManager.ParamValue> localizationParams = new List<LocalizationParamsManager.ParamValue>();

    /// <summary>
    /// create config with single message key
    /// </summary>
    /// <param name="messageKey"></param>
    public LocalizeConfig(string messageKey)
    {
        messageLocalizationKey = messageKey;
        messageLocalizationKeys = new List<string>() { messageKey };
    }

    /// <summary>
    /// create config with key lists
    /// </summary>
    /// <param name="messageKeys"></param>
    public LocalizeConfig (List<string> messageKeys)
    {
        // An empty list is only logged; the next line then throws when reading the first key.
        if (messageKeys.Count < 1)
        {
            Debug.LogError("Trying to create LocalizeConfig with a list, but it has 0 elements!");
        }

        // The first key doubles as the single main key, and the list is kept by reference, so
        // later changes to it show here.
        messageLocalizationKey = messageKeys[0];
        messageLocalizationKeys = messageKeys;
    }

    /// <summary>
    /// create config with key array
    /// </summary>
    /// <param name="messageKeys"></param>
    public LocalizeConfig (params string[] messageKeys)
    {
        // An empty array is logged, then reading the first key throws.
        if (messageKeys.Length < 1)
        {
            Debug.LogError("Trying to create LocalizeConfig with an array, but it has 0 elements!");
        }

        messageLocalizationKey = messageKeys[0];
        messageLocalizationKeys = new List<string>(messageKeys);
    }

    public override string ToString()
    {
        // With two or more keys this prints the "single" text and with one key the "multiple"
        // text.
        if (messageLocalizationKeys.Count >= 2)
        {
            return "LocalizeConfig single: " + messageLocalizationKey;
        } else
        {
            if (messageLocalizationKeys.Count > 0)
            {
                return string.Format("LocalizeConfig multiple count: {0} first: {1}", messageLocalizationKeys.Count, messageLocalizationKeys[0]);
            }
            return "LocalizeConfig with no values";
        }
    }
}

/// <summary>
/// used to set localized message with many posibilities
/// with using revamp, there is another version of this one - LocalizedText
/// </summary>
public class LocalizedMessage : MonoBehaviour
{
    //use multilabel for setting multi localized value
    public Localize messageLabel;

    public LocalizationParamsManager messageParams;

    public TextMeshProUGUI messageTest;

    /// <summary>
    /// set a message with params
    /// </summary>
    /// <param name="config"></param>
    public void SetMessage(LocalizeConfig config)
    {
        // Old parameters are cleared first so values from the previous message do not leak into
        // this one.
        if (messageParams != null)
            messageParams._Params.Clear();
        // Both paths can run for the same config; this one needs the label and a non-empty main
        // key.
        if (config != null && config.messageLocalizationKey != "" && messageLabel != null && messageParams != null)
        {
            messageLabel.SetTerm(config.messageLocalizationKey);

            for (int i = 0; i < config.localizationParams.Count; i++)
            {
                messageParams.SetParameterValue(config.localizationParams[i].Name, config.localizationParams[i].Value);
            }

        }if (config != null && config.messageLocalizationKeys != null && config.messageLocalizationKeys.Count > 0 && messageTest != null && messageParams != null)
        {
            string message = "";
            for (int i = 0; i < config.messageLocalizationKeys.Count; i++)
            {
                // Translations of all keys are joined with no separator, so any spacing must be in
                // the texts.
                message += LocalizationManager.GetTranslation(config.messageLocalizationKeys[i]);
            }
            for (int i = 0; i < config.localizationParams.Count; i++)
            {
                // Here parameters are set without the extra flag used in the label path, then
                // applied to the joined text.
                messageParams.SetParameterValue(config.localizationParams[i].Name, config.localizationParams[i].Value, false);
            }
            LocalizationManager.ApplyLocalizationParams(ref message, messageTest.gameObject);

            messageTest.text = message;
        }
    }
}
