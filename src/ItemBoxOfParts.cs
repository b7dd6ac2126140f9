/*
 * Holds part records for the player to collect. The box hides itself on Awake and shows again once
 * AddParts leaves it non-empty. Clicking it stores every part in the Inventory with a notification
 * naming the part's template, then empties and hides the box and refreshes the notifications and
 * the current quest's task window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;

public class ItemBoxOfParts : MonoBehaviour, IClickable, IGoalSprite
{
	public List<InfoOnPart> PartsInside = new List<InfoOnPart>();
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


	void Unpack( )
	{
		for( int i = 0; i < PartsInside.Count; i++ )
		{
			Inventory.STORE( PartsInside[ i ] );
			ManageEvents.AddNewItemNotification.Invoke(new ItemNotificationData(new LocalizeConfig("GAME_UI/L_NOTIFICATION_NEW_PART"), PartsInside[i].mTemplate.PartName));
		}
		// Clearing after storing keeps a second click from adding the same parts again.
		PartsInside.Clear( );
		gameObject.SetActive( false );
		ManageEvents.ShowItemsNotifications.Invoke();
		ManageEvents.ShowCurrentQuestTasksWindow.Invoke(Quest.CURRENT_QUEST);
	}


	public void AddParts( List< InfoOnPart > parts )
	{
		// AddRange throws on a null list; an empty list leaves the box as it was.
		PartsInside.AddRange( parts );

		if( PartsInside.Count > 0 )
			gameObject.SetActive( true );
	}

	public bool OnScan( bool cursorPointing = true )
	{
		if( cursorPointing )
		{
			ManageEvents.SetCursorActive.Invoke();
			LocalizeConfig text = null;
			text = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_COLLECT_PARTS");
			ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData>()
			{
				new KeyDisplayData(RedefinableID.Use, text)
			});
		}

		// Returns true whether or not the cursor points here; only the hint depends on
		// cursorPointing.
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
