/*
 * Lets a text field set the player's progression level. Each edit is parsed and, if valid, written
 * to Player, and the player's skills are then refreshed.
 */
using UnityEngine;
using TMPro;

namespace Helpers
{
[RequireComponent(typeof(TMP_InputField))]
class DEV_SetProgression : MonoBehaviour
{
    TMP_InputField ProgLevelIF;

    private void Awake()
    {
        ProgLevelIF = GetComponent<TMP_InputField>();

        ProgLevelIF.onValueChanged.AddListener(DEV_SetPlayerProgressionLevel);
    }

    public void DEV_SetPlayerProgressionLevel(string s)
    {
        int x = -1;

        // Reads the field's text rather than s. Non-numeric input is ignored and stays in the
        // field. A negative number is replaced by the current level without firing this listener
        // again.
        if (int.TryParse(ProgLevelIF.text, out x))
        {
            if (x > -1)
                DEV_SetPlayerProgressionLevel(x);
            else
                ProgLevelIF.SetTextWithoutNotify(Player.INSTANCE.ProgressionLevel.ToString());
        }
    }

    public void DEV_SetPlayerProgressionLevel(int i)
    {
        Debug.Log(string.Format("Setting player progression to: {0}", i));

        Player.INSTANCE.ProgressionLevel = i;
        // Refreshes the skills after the level is written, so they reflect the new value.
        Player.INSTANCE.SetSkills();
    }
}
}
