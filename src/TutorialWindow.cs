using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


///<summary> 
/// This Class has the some functions releted to help PageWindow
/// it records windows of each sceden, and works round them 
///</summary>

[System.Obsolete("Switching to many page windowns")]
class TutorialWindow : MonoBehaviour
{
	/// <summary>
	/// CURRENT is the open help window; LAST is reopened on a help request; SCENE_DEFAULT is the
	/// fallback after a clear.
	/// </summary>
	static public TutorialWindow CURRENT {get; private set;}
	static public TutorialWindow LAST {get; private set;}
	static public TutorialWindow SCENE_DEFAULT {get; private set;}
	/// <summary>
	/// Call once; each call adds another pair of listeners.
	/// </summary>
	static public void INIT ()
	{
		SceneManager.sceneLoaded += (Scene s, LoadSceneMode m) => 
		{
			CLEAR_SCENE_DEFAULT();
			CLEAR_REQUEST();
		};
		
		ManageEvents.QuestChangedEvent.AddListener((Quest q) => 
		{
			CLEAR_REQUEST();
		});
	}

	/// <summary>
	/// If a help windows are active it desactive the window return false
	/// if the last hepl window is desactive it active it and return true
	/// if there no help window return false
	/// </summary>
	static public bool HELP_REQUEST ()
	{
		if (CURRENT)
		{
			CURRENT.gameObject.SetActive(false);
			CURRENT = null;
			return false;
		}
		
		if (LAST)
		{
			LAST.gameObject.SetActive(true);
			return true;
		}

		Debug.Log("Nothing to show for a help request");
		return false;
	}

	static public void CLEAR_SCENE_DEFAULT ()
	{
		SCENE_DEFAULT = null;
	}

	static public void CLEAR_REQUEST ()
	{
		CURRENT = null;
		LAST = null;
		// Falls back to the scene default, which is null right after a scene load because it was
		// just cleared.
		LAST = SCENE_DEFAULT;
	}

	void OnEnable ()
	{
		if (CURRENT)
		{
			Debug.LogError("Two Tutorial windows active at the same time!");
			CURRENT = null;
		}
		CURRENT = this;
	}

	void OnDisable ()
	{
		// Every closed window becomes the one reopened by the next help request.
		LAST = this;

		if (CURRENT == this) CURRENT = null;
	}

	public void Request ()
	{
		LAST = null;
		LAST = this;
	}
	
	public void RequestSceneDefault ()
	{
		if (SCENE_DEFAULT)
		{
			Debug.LogError("Two scene default Tutorial Windows?");
			SCENE_DEFAULT = null;
		}

		LAST = null;
		LAST = this;
		SCENE_DEFAULT = this;
	}
}
