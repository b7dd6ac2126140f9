/*
 * Holds the help pages that HelpWindow reads: a sprite, an optional linked tutorial, a
 * localization key and an optional video resource path. A set marked as scene default registers
 * itself on Player at Start. WaitAndShow raises the help request for this set after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
public class HelpSet : MonoBehaviour
{
	[System.Serializable]
	public class HelpPage
	{
        public Sprite mSprite;
        public UITutorial linkedTutorial;
        /// <summary>
        /// The key used when a page's text key is not set.
        /// </summary>
        public string LocKeyText = "Help/HelpContentMissing";
        /// <summary>
        /// An empty path makes this a sprite or tutorial page; a non-empty one is loaded as a
        /// VideoClip from Resources in HelpWindow.Request.
        /// </summary>
        public string VideoPath = "";
    }

    public List<HelpPage> mContents = new List<HelpPage>();

    [SerializeField] private bool SetAsSceneDefault;

    private void Start()
    {
        if(SetAsSceneDefault)
        {
            Debug.Log($"{this} set as scene default help.");
            Player.INSTANCE.DefaultHelp = this;
        }        
    }

    /// <summary>
    /// True as soon as the set has at least one page.
    /// </summary>
    public bool IsHelpReady
    {
        get
        {
            return mContents.Count > 0;
        }
    }

    public void WaitAndShow(float time)
    {
        Debug.Log($"Wait and show help: {this}, time: {time}.");
        StartCoroutine(WaitAFrameAndShowRoutine(time));
    }

    IEnumerator WaitAFrameAndShowRoutine(float t)
    {
        yield return new WaitForSeconds(t);
        // Runs after t seconds of scaled time and asks to show this set from page 0 right away.
        ManageEvents.HelpRequest.Invoke(this, 0, true);
    }
}
}
