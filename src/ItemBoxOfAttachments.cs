/*
 * Holds attachment templates for the player to collect. The box hides itself on Awake and shows
 * again once AddAttachment leaves it non-empty. Clicking it stores every template in the Inventory
 * with a notification, empties and hides the box, then refreshes the notifications and the current
 * quest's task window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;

public class ItemBoxOfAttachments : MonoBehaviour, IClickable, IGoalSprite
{
	public List<AtTemplate> AttsInside = new List<AtTemplate>();
	[SerializeField]
	private Sprite itemIcon;


	void Awake( )
	{
		gameObject.SetActive( false );
	}


	public bool OnClick( )
	{
		Unpack( );
		return true;
	}


	void Unpack()
	{
		Debug.Log( "Unpacking attachments from " + name + " " );
		for( int i = 0; i < AttsInside.Count; i++ )
		{
			Inventory.STORE( AttsInside[ i ] );
			// The notification text uses the name from the template's prefab, so each template
			// must have one.
			ManageEvents.AddNewItemNotification.Invoke(new ItemNotificationData(new LocalizeConfig("GAME_UI/L_NOTIFICATION_NEW_ATTACHMENT"), Attachment.GET_PREFAB( AttsInside[ i ] ).attachmentName));
		}
		// Clearing after the loop keeps a second click from storing the same attachments twice.
		AttsInside.Clear( );
		gameObject.SetActive( false );
		ManageEvents.ShowItemsNotifications.Invoke();
		ManageEvents.ShowCurrentQuestTasksWindow.Invoke(Quest.CURRENT_QUEST);
	}


	public void AddAttachment( AtTemplate attachment )
	{
		// AtTemplate.None is skipped, yet the count check below still reactivates a box that is
		// already non-empty.
		if( !( attachment == AtTemplate.None ) )
			AttsInside.Add( attachment );

		if( AttsInside.Count > 0 )
			gameObject.SetActive( true );
	}

	public bool OnScan( bool cursorPointing = true )
	{
		if( cursorPointing )
		{
			ManageEvents.SetCursorActive.Invoke();
			LocalizeConfig text = null;
			text = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_COLLECT_ATTACHMENTS");
			ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>()
			{
				new KeyDisplayData(RedefinableID.Use, text)
			});
		}

		// Returns true even when the cursor isn't pointing; only the hint depends on it.
		return true;
	}


	public bool OnPress( int id )
	{
		return false;
	}


	public bool OnGrab( )
	{
		return false;
	}
	
	public Sprite GetGoalSprite() 
	{
		return itemIcon;
	}

	public Transform GetGoalTransformOverride()
	{
		return transform;
	}
}
