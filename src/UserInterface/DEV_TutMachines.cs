/*
 * Enables ObjToEnable once, after a quest whose title contains PieceOfQuestTitle (ignoring case)
 * has been taken and the PC event object is then disabled. Awake subscribes to quest events, a
 * matching quest adds a disable listener, and the first disable removes both listeners.
 */
using UnityEngine;

namespace UserInterface
{
    class DEV_TutMachines : MonoBehaviour
    {
        public string PieceOfQuestTitle = "Advanced";
        public GameObject ObjToEnable;
        public Misc.EventOnEnable PCEventOnEnable;

        private void Awake()
        {
            if (ObjToEnable == null)
            {
                Debug.LogError(string.Format("{0} doesn't have dependencies", this));
            }

            Internetz.INSTANCE.OnQuestTaken.AddListener(OnQuestTaken);
        }

        void OnQuestTaken(Quest q)
        {
            if (q.Title.ToLowerInvariant().Contains(PieceOfQuestTitle.ToLowerInvariant()))
            {
                PCEventOnEnable.EventDisable.AddListener(OnDisablePCShowInfo);
            }
        }

        void OnDisablePCShowInfo()
        {
            PCEventOnEnable.EventDisable.RemoveListener(OnDisablePCShowInfo);

            ObjToEnable.SetActive(true);
            Internetz.INSTANCE.OnQuestTaken.RemoveListener(OnQuestTaken);
        }

    }
}
