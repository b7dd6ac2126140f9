/*
 * Keeps a pool of goal pins in step with global events. Each pin points at one clickable.
 * UpdatePins rebuilds the pin list. EnablePinsForWorkspace toggles the listed pins, and DisablePin
 * hides the pin whose clickable was unlocked. Awake builds the pool before subscribing the four
 * handlers, so no event can arrive without a pool, and OnDestroy removes the same four handlers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class GoalIndicators : MonoBehaviour
    {
        [SerializeField]
        private GameObject indicatorPin = null;
        /// <summary>
        /// Created in Awake from the serialized prefab rather than at field initialisation, since
        /// the prefab reference is only assigned by then.
        /// </summary>
        private ComponentPool<GoalIndicatorPin> indicatorsPool = default(ComponentPool<GoalIndicatorPin>);
        void Awake()
        {
            indicatorsPool = new ComponentPool<GoalIndicatorPin>(indicatorPin);
            indicatorsPool.SetPooledActive(false);
            ManageEvents.UpdatePins.AddListener(UpdatePins);
            ManageEvents.AddPin.AddListener(AddPin);
            ManageEvents.EnablePins.AddListener(EnablePinsForWorkspace);
            ManageEvents.InteractionUnlockEvent.AddListener(DisablePin);
        }

        void OnDestroy()
        {
            ManageEvents.UpdatePins.RemoveListener(UpdatePins);
            ManageEvents.AddPin.RemoveListener(AddPin);
            ManageEvents.EnablePins.RemoveListener(EnablePinsForWorkspace);
            ManageEvents.InteractionUnlockEvent.RemoveListener(DisablePin);
        }

        /// <summary>
        /// Holds only pins whose SetPinTarget accepted their clickable; GetPin and
        /// EnablePinsForWorkspace see nothing else.
        /// </summary>
        private List<GoalIndicatorPin> pins = new List<GoalIndicatorPin>();
        private void UpdatePins(List<IClickable> clickable)
        {
            Debug.Log("Update Pins for: " + Extensions.ToStringElements(clickable) + ".");
            // Turns all pooled pins off and empties the list before re-adding, so a null or empty
            // list leaves no pins listed.
            indicatorsPool.SetPooledActive(false);
            pins.Clear();
            if (clickable != null)
            {
                for (int i = 0; i < clickable.Count; i = i + 1)
                {
                    AddPin(clickable[i]);
                }
            }
        }

        private void AddPin(IClickable clickable)
        {
            GoalIndicatorPin obj = indicatorsPool.GetObj(transform);
            if (obj.SetPinTarget(clickable))
            {
                pins.Add(obj);
            }
            // While a workspace is current, a new pin starts hidden; EnablePinsForWorkspace can
            // turn listed pins back on later.
            if (Player.CURRENT_WORKSPACE)
            {
                obj.gameObject.SetActive(false);
            }
        }

        private void EnablePinsForWorkspace(bool enable)
        {
            for (int i = 0; i < pins.Count; i = i + 1)
            {
                pins[i].EnablePin(enable);
            }
        }

        /// <summary>
        /// Hides only the first listed pin whose IsPin matches; a clickable without a pin is
        /// ignored.
        /// </summary>
        private void DisablePin(IClickable clickable)
        {
            GoalIndicatorPin pin = GetPin(clickable);
            if (pin != null)
            {
                pin.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Linear search returning the first pin that reports the clickable as its own, or null
        /// when none does.
        /// </summary>
        private GoalIndicatorPin GetPin(IClickable clickable)
        {
            for (int i = 0; i < pins.Count; i = i + 1)
            {
                if (pins[i].IsPin(clickable))
                {
                    return pins[i];
                }
            }
            return null;
        }
    }
}
