/*
 * Describes one letter as an asset: localization keys for its title and content, a sender NPC, and
 * buttons that each carry a command name and an integer argument. A shared static table maps
 * command names to handlers. Systems such as Mafia register into it, and MAIL_BUTTON_CLICK looks a
 * command up and runs it with the button's argument. Title, Content, button text and sender name
 * are translated each time they are read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
    [CreateAssetMenu(menuName = "Gunsmith/Mail")]
    public class Mail : ScriptableObject
    {

        [Serializable]
        public class MailButton
        {
            public bool AddArgumentToText;

            [LocalizedString]
            public string ButtonTextLocKey = "Button";
            public string Command = "Command";
            public int Argument = -1;

            public bool Active = true;
            public bool DisableMailIfButtonExecutes = true;
            public bool DisableSelfIfButtonExecutes = true;

            public MailButton()
            {

            }

            /// <summary>
            /// Copies field by field, so changing the copy does not touch the button stored in the
            /// asset.
            /// </summary>
            public MailButton Copy()
            {
                MailButton n = new MailButton();

                n.ButtonTextLocKey = this.ButtonTextLocKey;
                n.AddArgumentToText = this.AddArgumentToText;
                n.Command = this.Command;
                n.Argument = this.Argument;
                n.Active = this.Active;
                n.DisableMailIfButtonExecutes = this.DisableMailIfButtonExecutes;
                n.DisableSelfIfButtonExecutes = this.DisableSelfIfButtonExecutes;

                return n;
            }

            /// <summary>
            /// Appends the argument when AddArgumentToText is set. For example, a key translated as
            /// Pay with Argument 400 gives Pay 400.
            /// </summary>
            public string BtText
            {
                get
                {
                    string text = I2.Loc.LocalizationManager.GetTranslation(ButtonTextLocKey);
                    if (AddArgumentToText)
                        return string.Format("{0} {1}", text, Argument);
                    return text;
                }
            }
        }

        /// <summary>
        /// Static, so it outlives scenes and is shared by every Mail. MAIL_BUTTON_CLICK passes on
        /// the bool that a handler returns.
        /// </summary>
        public static Dictionary<string, Func<int, bool>> MAIL_COMMANDS = new Dictionary<string, Func<int, bool>>();

        [LocalizedString]
        public string TitleLocKey = "Title";
        [TextArea]
        [LocalizedString]
        public string ContentLocKey = "Content";
        [SerializeField]
        private NPC Sender;
        public List<MailButton> Buttons = new List<MailButton>();

        public int mailID = -1;

        public string Title
        {
            get
            {
                return I2.Loc.LocalizationManager.GetTranslation(TitleLocKey);
            }
        }

        public string Content
        {
            get
            {
                return I2.Loc.LocalizationManager.GetTranslation(ContentLocKey);
            }
        }
        
        public string SenderName
        {
            get
            {
                // Without a sender it logs an error and returns a fixed fallback name instead of
                // throwing.
                if(Sender == null)
                {
                    Debug.LogError("Mail " + TitleLocKey + " has no sender!");
                    return "Sender";
                }
                return Sender.GetClient().ClientFullName();
            }
        }

        public string LetterDate
        {
            get
            {
                return "date";
            }
        }

        /// <summary>
        /// A repeated name replaces the earlier handler after an error log, so the last
        /// registration wins. It always returns true.
        /// </summary>
        public static bool REGISTER_COMMAND(string command, Func<int, bool> action)
        {
            if (MAIL_COMMANDS.ContainsKey(command))
            {
                Debug.LogError("Overwritting: " + command + " there's already one registered before!");
                MAIL_COMMANDS.Remove(command);
            }

            MAIL_COMMANDS.Add(command, action);
            return true;
        }

        /// <summary>
        /// Removing a name that is not there does nothing and still returns true.
        /// </summary>
        public static bool UNREGISTER_COMMAND(string command)
        {
            if (MAIL_COMMANDS.ContainsKey(command))
            {
                MAIL_COMMANDS.Remove(command);
            }
            return true;
        }

        /// <summary>
        /// Logs an error and returns false when the command is unknown.
        /// </summary>
        public static bool MAIL_BUTTON_CLICK(string command, int argument)
        {
            if (MAIL_COMMANDS.ContainsKey(command))
            {
                return MAIL_COMMANDS[command](argument);
            }

            Debug.LogError("No mail command: " + command + " was registered!");
            return false;
        }
    }
}
