/*
 * Base component that runs Init on enable only if the player's progression level and sublevel
 * exactly match the configured pair; subclasses override Init, and ForceInit runs it regardless of
 * level.
 */
using UnityEngine;

namespace UserInterface
{
    public class ConditionForTutorial : MonoBehaviour
    {
        public int PlayerLevel;
        public int PlayerSubLevel;

        protected virtual void OnEnable()
        {
            if (Player.INSTANCE.ProgressionLevel == PlayerLevel && Player.INSTANCE.ProgressionSubLevel == PlayerSubLevel)
            {
                Init();
            }
        }

        protected virtual void Init()
        {
            Debug.LogWarning(string.Format("Implement init for: {0}", this));
        }

        public void ForceInit()
        {
            Debug.Log(string.Format("Forcing init for: {0}", this));
            Init();
        }
    }
}
