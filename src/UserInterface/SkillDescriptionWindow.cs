/*
 * A tooltip that shows a skill description, moves itself 30 units lower on y than the given
 * position, and then activates.
 */
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class SkillDescriptionWindow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI descriptionText = null;
        [SerializeField] private RectTransform displayRect;
        private Vector3 offset = new Vector3(0,-30,0);

        public void SetDescription(string description, Vector3 position)
        {
            descriptionText.text = description;    
            this.displayRect.transform.position = position + offset;
            
            gameObject.SetActive(true);
        }
    }
}
