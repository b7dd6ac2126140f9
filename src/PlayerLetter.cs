/*
 * Stores one letter in the player's inbox: title and message localization keys, sender, creation
 * dates, read flag and buttons, optionally linked to a quest mail by its ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Save;

[Serializable] public class PlayerLetter {

	public string letterTitleKey;
	public string letterSender;
	public string letterMessageKey;

	public string letterShortDate;
	public string letterLongDate;

	public bool isRead;
	public List<Quests.Mail.MailButton> buttons = new List<Quests.Mail.MailButton> ();

	private int mailID = -1;

	public PlayerLetter() {
		
	}

	public PlayerLetter (Quests.Mail mail) {

		this.letterTitleKey = mail.TitleLocKey;
		this.letterSender = mail.SenderName;
		this.letterMessageKey = mail.ContentLocKey;

		// Short date uses day-month-year; the long form follows the current culture's default
		// format.
		this.letterShortDate = System.DateTime.Now.ToString ("dd-MM-yyyy");
		this.letterLongDate = System.DateTime.Now.ToString ();

		this.isRead = false;
		this.mailID = mail.mailID;

		this.buttons = new List<Quests.Mail.MailButton> ();

		foreach (Quests.Mail.MailButton b in mail.Buttons) {
			// Each button is stored as its Copy() result rather than the mail's own instance.
			this.buttons.Add (b.Copy ());
		}
	}

	/// <summary>
	/// Leaves mailID at -1, so UnreadIfMail only matches mails whose ID is -1.
	/// </summary>
	public PlayerLetter (string title, string sender, string message, string longDate, string shortDate) {

		this.letterTitleKey = title;
		this.letterSender = sender;
		this.letterMessageKey = message;

		this.letterShortDate = shortDate;
		this.letterLongDate = longDate;

		this.isRead = false;
	}

	public void MarkRead() {
		this.isRead = true;
	}

	public void UnreadIfMail(List<Quests.Mail> mails) {

		for (int i = 0; i < mails.Count; i++) {
				
			// if this is the same mail, mark unread if not already done so.
			if (mailID == mails [i].mailID) {

				isRead = false;

				continue;
			}
		}
	}
}
