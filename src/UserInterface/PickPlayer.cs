/*
 * Shows the last player name without raising events, then on end of edit stores the typed name in
 * settings and on the player and creates a save profile for it.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    class PickPlayer : MonoBehaviour
    {
        public TMP_InputField playerNameIF;

        private void Awake()
        {
            playerNameIF.SetTextWithoutNotify(Settings.LAST_PLAYER);
            playerNameIF.onEndEdit.AddListener(PlayerNameChanged);
        }

        private void PlayerNameChanged(string playerName)
        {
            Settings.LAST_PLAYER = playerName;
            Player.INSTANCE.Name = playerName;

            SaveLoadManager.INSTANCE.CreateProfile(playerName);
        }
    }
}
