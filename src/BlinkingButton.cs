/*
 * While enabled, pulses the object's scale and Image colour back and forth with LeanTween, and
 * cancels those tweens when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkingButton : MonoBehaviour
{
    [SerializeField] private Vector3 buttonScaleTo = new Vector3(1.2f, 1.2f, 1.2f);
    [SerializeField] private float tweenTime = 0.25f;
    [SerializeField] private Color colorFrom = default;
    [SerializeField] private Color colorTo = default;

    private Image img;

    private void Awake()
    {
        img = GetComponent<Image>();
    }
    
    private void OnEnable()
    {
        img.color = colorFrom;
        // Snaps the scale back to one at once, so each enable starts the pulse from normal size.
        gameObject.LeanScale(Vector3.one, 0f);
        LeanTween.scale(gameObject, buttonScaleTo, tweenTime).setLoopPingPong();
        LeanTween.value(gameObject, setColorCallback, colorFrom, colorTo, tweenTime).setLoopPingPong();
    }

    private void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }

    private void setColorCallback(Color c)
    {
        Color colTemp = c;
        // Alpha is forced to 1, so only the colour channels pulse.
        colTemp.a = 1;
        img.color = colTemp;
    }
}
