using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// used to show buttons over in available elements on "dock"
/// 
/// see also: laser dock
/// </summary>
public class HorizontalButtonArea : MonoBehaviour, IPointerExitHandler
{
    
    public GameObject button; //the button active on hover


    //disable area on exit when button is inactive
    public void OnPointerExit (PointerEventData eventData)
    {
        // The area hides itself on pointer exit only while its button is hidden, so a shown button
        // keeps it open.
        if (!button.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    //set button showing on hover

    public void SetButtonActive (bool active)
    {
        button.SetActive(active);
        
        // Showing the button forces the area on; hiding the button leaves the area as it is.
        if (active)
        {
            gameObject.SetActive(true);
        }
    }
}
