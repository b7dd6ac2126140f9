using UnityEngine;
using UnityEngine.Events;

namespace Helpers
{
/// <summary>
/// Flips Value and raises OnValueTrue or OnValueFalse to match the new value. While the component
/// is disabled, Fire does nothing.
/// </summary>
public class CycleValue : MonoBehaviour
{
    public bool Value;

    public UnityEvent OnValueTrue;
    public UnityEvent OnValueFalse;

    public void Fire()
    {
        if (!enabled)
            return;

        Value = !Value;

        if (Value)
            OnValueTrue.Invoke();
        else
            OnValueFalse.Invoke();
    }

    public void FireValue(bool turnOn)
    {
        // Sets the opposite value first so that Fire's flip lands on turnOn. For example, true is
        // first set to false, then flipped back to true, and OnValueTrue runs.
        Value = !turnOn;
        Fire();
    }
}
}
