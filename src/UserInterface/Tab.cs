using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace UserInterface
{
	/// <summary>
	/// Browser tab whose address and visibility chain through its Parent.
	/// </summary>
	public class Tab : MonoBehaviour
	{
		public Tab Parent;
		[System.Serializable]
		public class TabToImage
		{
			public Tab mTab;
			public Image mImage;
		}
		//should not be empty, serves as root
		public string Address = "abc.com", Extra = "";

		//recursively close all
		public void Close ()
		{
			// Closing also closes every ancestor; Open reopens them.
			if (Parent != null) {
				Parent.Close ();
			}
			gameObject.SetActive (false);
		}

		//recursively bring to front
		public virtual void Open ()
		{
			gameObject.SetActive (true);
			if (Parent) {
				Parent.Open ();
			}
		}

		public virtual string GetAddress ()
		{
			var sb = new StringBuilder ();
			GetAddress (sb);
			// Drops the trailing "/" added by the deepest tab; e.g. root "abc.com", child "/stock"
			// -> "abc.com//stock".
			sb.Remove (sb.Length - 1, 1);
			return sb.ToString ();
		}

		//recursively chain addresses of parent tabs
		void GetAddress (StringBuilder sb)
		{
			if (Parent != null) {
				Parent.GetAddress (sb);
			}
			sb.Append (Address);
			sb.Append (Extra);
			sb.Append ("/");
		}
	}
}
