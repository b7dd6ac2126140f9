/*
 * Plays FMOD UI sounds when the pointer clicks or enters this object's Selectable, with the sounds
 * chosen per object in the inspector.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Controllers;

public class PlaySoundUI : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    #region Unity_Fields

    [SerializeField]
    private UISounds onClickSound = UISounds.onClick;
    [SerializeField]
    private UISounds onEnterSound = UISounds.onEnter;

    #endregion Unity_Fields

    #region Private_Fields

    private Selectable selectable;

    #endregion Private_Fields

    #region Unity_Callbacks

    private void Awake()
    {
        selectable = GetComponent<Selectable>();
        // A disabled component receives no pointer events from the EventSystem, so the handlers
        // below never run with a null selectable.
        if (!selectable)
        {
            Debug.LogError(string.Format("{0} hasn't selectable component", this));
            enabled = false;
        }
    }

    #endregion Unity_Callbacks

    #region Interfaces_Methods

    public void OnPointerClick(PointerEventData eventData)
    {
        // Right and middle clicks are ignored; UISounds.NONE mutes that event.
        if (eventData.button == PointerEventData.InputButton.Left && onClickSound != UISounds.NONE && selectable.interactable)
        {
            // The enum is mapped to an FMOD event through AudioController's dictionary; a sound
            // with no entry there throws KeyNotFoundException.
            RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[onClickSound]);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Unlike the click sound, the enter sound plays for any pointer, though controls that are
        // not interactable still stay silent.
        if (onEnterSound != UISounds.NONE && selectable.interactable)
        {
            RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[onEnterSound]);
        }
    }

    #endregion Interfaces_Methods
}
