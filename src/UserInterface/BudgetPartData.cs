/*
 * Pairs a part template with whether the quest requires it; required parts start ticked in the
 * budget popup.
 */
using UnityEngine;

namespace UserInterface
{
    public class BudgetPartData
    {
        public Template partTemplate;
        public bool isRequired;

        public BudgetPartData(Template template, bool required)
        {
            partTemplate = template;
            isRequired = required;
        }
    }
}
