/*
 * UI components that each add one named field to a WWWForm, read from the control they sit on. A
 * caller gathers feedback by calling Collect on each component. The base Collect adds nothing, and
 * the input-field and star variants also add nothing while they hold no answer.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Loggly
{
    public class Feedback : MonoBehaviour
    {
        public string FieldName = "Field";

        public virtual void Collect(WWWForm form)
        {

        }


    }

    [RequireComponent(typeof(TMP_InputField))]
    class FeedbackIF : Feedback
    {
        public override void Collect(WWWForm form)
        {
            string s = GetComponent<TMP_InputField>().text;
            // Empty text adds no field, so the form leaves this question out.
            if (s.Length > 0) form.AddField(FieldName, s);
        }
    }

    [RequireComponent(typeof(Slider))]
    class FeedbackSlider : Feedback
    {
        public override void Collect(WWWForm form)
        {
            // F0 rounds to a whole number, so a slider value of 3.6 is sent as "4".
            form.AddField(FieldName, GetComponent<Slider>().value.ToString("F0"));
        }
    }

    [RequireComponent(typeof(Toggle))]
    class FeedbackTG : Feedback
    {
        public override void Collect(WWWForm form)
        {
            form.AddField(FieldName, GetComponent<Toggle>().isOn ? "yes" : "no");
        }
    }

    public class FeedbackStars : Feedback
    {
        public Color ColorPicked = Color.yellow;
        public Color ColorNotPicked = Color.white;
        public Button[] StarBts;
        /// <summary>
        /// -1 means no star has been clicked yet, and Collect then adds no field.
        /// </summary>
        int value = -1;

        void Start()
        {
            for(int i = 0; i < StarBts.Length; i++)
            {
                // A copy of i is needed so each listener keeps its own index, because all the
                // closures share the single loop variable of a for loop.
                int x = i;
                StarBts[i].onClick.AddListener(() => {
                    // Clicking the third star (x = 2) stores 3 and colours stars 0 to 2 as picked
                    // and the rest as not picked.
                    value = x + 1;
                    SetColors(x);
                    Debug.Log($"{FieldName}: {value}.");
                });
            }
        }

        void SetColors(int picked)
        {
            for (int i = 0; i < StarBts.Length; i++)
            {
                StarBts[i].image.color = picked >= i ? ColorPicked : ColorNotPicked;
            }
        }

        public override void Collect(WWWForm form)
        {
            if (value > -1)
                form.AddField(FieldName, value.ToString("F0"));
        }
    }
}
