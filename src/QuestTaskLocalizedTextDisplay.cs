/*
 * Puts a localization config on a task label. It sets the term from the config's first key and
 * pushes each parameter into the label's parameter manager; a null config leaves the label
 * unchanged.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

/// <summary>
/// How to localize task message
/// </summary>
public class QuestTaskLocalizedTextDisplay : MonoBehaviour
{
    [SerializeField] private Localize displayLabel = default;
    [SerializeField] private LocalizationParamsManager displayParams = default;

    public void SetLocalizedText(LocalizeConfig config)
    {
        if (config == null) return;

        displayLabel.SetTerm(config.messageLocalizationKey);

        for (int i = 0; i < config.localizationParams.Count; i++)
        {
            displayParams.SetParameterValue(config.localizationParams[i].Name, config.localizationParams[i].Value);
        }
    }
}
