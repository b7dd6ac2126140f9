/*
 * Client holds a quest client's name, surname and mail text and renders it two ways: a localized
 * label of one or two lines, and a plain full name. ClientSet is a ScriptableObject that draws a
 * random name and surname from its arrays and builds a mail string from them. The SaveAuction
 * constructor rebuilds a client from the three strings a saved auction keeps.
 */
using System.Text;
using I2.Loc;
using UnityEngine;
using Save;

namespace Quests
{
    public class Client
    {
        public string Name          = "";
        public string Surname       = "";
        public string Email         = "";

        public Client() { }

        public Client(string n, string s, string m)
        {
            Name = n;
            Surname = s;
            Email = m;            
        }

        /// <summary>
        /// Reverses the SaveAuction(AuctionItem) constructor, which copies QuestClient's three
        /// fields into clientName, clientSurname and clientMail.
        /// </summary>
        public Client(SaveAuction s)
        {
            Name    = s.clientName;
            Surname = s.clientSurname;
            Email   = s.clientMail;         
        }

        public override string ToString()
        {
        	return Name + " " + Surname + " " + Email;
        }

	    /// <summary>
	    /// Starts with the localized client label and the name. The surname is added only when it
	    /// is non-empty, and so is a second line with the localized mail label and the address, so
	    /// a client with only a name yields a single line.
	    /// </summary>
	    public string ToFormattedString()
	    {
		    StringBuilder emailBuilder = new StringBuilder(LocalizationManager.GetTranslation("UI_PC/L_PC_GUNSMITH_QUEST_WINDOW_CLIENT"));
		    emailBuilder.Append(" ");
		    emailBuilder.Append(Name);
 
		    if (Surname.Length > 0)
		    {
			    emailBuilder.Append(" ");
			    emailBuilder.Append(Surname);
		    }

		    if (Email.Length > 0)
		    {
			    emailBuilder.AppendLine();
				emailBuilder.Append(LocalizationManager.GetTranslation("UI_PC/L_PC_GUNSMITH_QUEST_WINDOW_MAIL"));
				emailBuilder.Append(" ");
			    emailBuilder.Append(Email);
		    }

		    return emailBuilder.ToString();
	    }

	    public string ClientFullName()
	    {
		    StringBuilder builder = new StringBuilder(Name);
		    if (Surname != null && Surname.Length > 0)
		    {
			    builder.Append(" ");
			    builder.Append(Surname);
		    }

		    return builder.ToString();
	    }
    }

    [CreateAssetMenu(menuName = "Gunsmith/ClientSet")]
    public class ClientSet : ScriptableObject
    {
        public string[]         Names;
        public string[]         Surnames;
        public string[]         MailProviders = {"gmail.com"};


        public Client GetClient()
        {
            string c_Name       = Names.GetRandomValue();
            string c_Surname    = Surnames.GetRandomValue();
            string c_Mail;

            string _mail_pr     = MailProviders.GetRandomValue();
            // Random.value splits three ways: below 0.2 gives name.surname.provider, 0.2 up to 0.4
            // gives namesurname.provider, and the rest use the third form. For "Anna", "Berg" and
            // "gmail.com" the first two forms give "Anna.Berg.gmail.com" and "AnnaBerg.gmail.com".
            float _factor       = Random.value;
            
            if (_factor < 0.2f)
            {
                c_Mail = c_Name + "." + c_Surname + "." + _mail_pr;
            }
            else if (_factor < 0.4f)
            {
                c_Mail = c_Name + c_Surname + "." + _mail_pr;
            }
            else
            {
                // Keeps at most four letters of the name and adds a number from the integer
                // Random.Range(1, 99), which excludes the upper bound, so 1 to 98; "Alexander",
                // "Berg" and 42 give "AlexBerg42.gmail.com".
                string mail = c_Name;
                if(c_Name.Length > 4)
                    mail = c_Name.Substring(0, 4);
                int number = Random.Range(1, 99);
                
                c_Mail = string.Format("{0}{1}{2}.{3}", mail, c_Surname, number, _mail_pr);
            }
            
            return new Client(c_Name,c_Surname,c_Mail);
        }
    }
}
