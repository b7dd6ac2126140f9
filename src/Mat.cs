/*
 * Shows this mat only while the current quest's gun uses the same template; it starts inactive and
 * hides when there is no quest.
 */
using UnityEngine;

public class Mat : MonoBehaviour {
    public TemplGun gun;

    private void Awake () {
        ManageEvents.QuestChangedEvent.AddListener(OnQuestChanged);
        gameObject.SetActive(false);
    }

    private void OnDestroy () {
        ManageEvents.QuestChangedEvent.RemoveListener(OnQuestChanged);
    }

    private void OnQuestChanged(Quest quest) {
        if (!quest) {
            gameObject.SetActive(false);
            return;
        }
        // A quest without a gun leaves the mat as it is.
        if (quest.mGun) {
            gameObject.SetActive(quest.mGun.mTemplate.GunID == gun.GunID);
        }
    }
}
