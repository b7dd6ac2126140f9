/*
 * Lists shop attachments for a chosen gun, attachment group or search text, and carries out
 * single-attachment purchases. Awake checks the serialized references, builds a listing pool from
 * ListingPrefab, hooks search-as-you-type and creates one button per gun template that has
 * compatible attachments. Every Display overload ends in the list overload, which reuses pooled
 * listings for the given attachments; the gun and group overloads also set the selection tab's
 * address suffix. UserBuy stores the attachment in attachmentsToBuy and then either opens the
 * budget window with ConfirmBuyAttachment as its callback or calls it directly with null, so
 * ConfirmBuyAttachment relies on that list being filled first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
namespace UserInterface
{
	public class ShopForAttachments : MonoBehaviour
	{
		[SerializeField]
		public Browser mBrowser;
		[SerializeField]
		public Transform ListingsParent, GunGroupsParent;
		[SerializeField]
		public GameObject ListingPrefab, GunGroupOriginal;
		[SerializeField]
		public AttProductTab ProductTab;
		[SerializeField]
		public Tab SelectionTab;
		[SerializeField]
		public TMP_InputField IFSearch;
		ComponentPool<AttListing> pool;
		private void Awake()
		{
			if (!ListingPrefab || !ListingsParent || !mBrowser || !GunGroupsParent || !IFSearch)
			{
				Debug.LogError(this + " doesn't have dependencies!");
				// When disabled here, pool stays unassigned and neither the search listener nor
				// the gun buttons are set up.
				enabled = false;
			}
			else
			{
				pool = new ComponentPool<AttListing>(ListingPrefab);
				IFSearch.onValueChanged.AddListener(UserSearch);
				GenerateGunButtons();
			}
		}
		void GenerateGunButtons()
		{
			foreach (var templ in TemplGun.ALL_GUNS)
			{
				// Guns with no compatible attachments get no button.
				if (templ.CompatibleAttachments.Count > 0)
				{
					var grp = Instantiate(GunGroupOriginal, GunGroupsParent);
					var btn = grp.GetComponentInChildren<Button>();
					var img = grp.GetComponentInChildren<Image>();
					var txt = grp.GetComponentInChildren<TextMeshProUGUI>();
					var temp = templ;
					// Each button's handler captures its own template, so a click shows that gun's
					// compatible attachments.
					btn.onClick.AddListener(() => { Display(temp); });
					if (templ.UISprite)
					{
						img.sprite = templ.UISprite;
					}
					txt.text = templ.GunName;
				}
			}
			// The original group object only serves as the template to clone, so it is hidden
			// after all clones exist.
			GunGroupOriginal.SetActive(false);
		}
		public void UserPicksAttachment(Attachment a)
		{
			ProductTab.Display(a);
			mBrowser.GoTo(ProductTab);
		}
		public void Display(TemplGun t)
		{
			Debug.Log(string.Format("{0} display: {1}.", this, t.GunID));
			Display(t.CompatibleAttachments);
			// Tab appends Extra right after its Address when the address is built; a gun named X
			// yields &t="X".
			SelectionTab.Extra = "&t=\"" + t.GunName + "\"";
			mBrowser.RefreshAddress();
		}
		public void Display(AttGroup g)
		{
			Display(Attachment.GET_PREFABS(g));
			SelectionTab.Extra = "_" + g;
			mBrowser.RefreshAddress();
		}
		public void Display(List<Attachment> ats)
		{
			Debug.Log(string.Format("{0} display: {1} attachments.", this, ats.Count));
			// Listings from the previous display are switched off before reuse, so only the new
			// set shows.
			pool.SetPooledActive(false);
			foreach (var at in ats)
			{
				pool.GetObj(ListingsParent).Setup(at);
			}
		}
		List<Attachment> attachmentsToBuy = new List<Attachment>();
		public void UserBuy(Attachment attachment)
		{
			Debug.Log($"Buying a new part from template: {attachment}");
			attachmentsToBuy.Clear();
			attachmentsToBuy.Add(attachment);
			var cq = Quest.CURRENT_QUEST;
			// The budget window appears only during a quest whose desired configuration contains
			// this attachment's port template; otherwise the whole price is charged to the player.
			if (cq != null && cq.DesiredAtConfig.Contains(attachment.PortTemplate))
			{
				ManageEvents.ShowAttachmentsBudgetWindow.Invoke(attachment, ConfirmBuyAttachment, cq);
			}
			else
			{
				ConfirmBuyAttachment(null);
			}
		}
		/// <summary>
		/// Splits the cost between the quest parts budget and the player's money. Example: budget
		/// 100, used 80, a budget attachment priced 50 gives budgetLeft 20, so 20 comes from the
		/// budget (used becomes 100) and the excess 30 from the player.
		/// </summary>
		void ConfirmBuyAttachment(List<Attachment> budgetAttachments)
		{
			var remainder = 0; // cash that needs to be drawn from player for purchase, once all attachments - budget attachments are accounted for
			var btotal = 0; // what will be drawn from budget
			var attachmentsToCalculate = new List<Attachment>(attachmentsToBuy);
			var cq = Quest.CURRENT_QUEST;
			if (cq != null && budgetAttachments != null)
			{
				for (int i = 0; i < budgetAttachments.Count; i++)
				{
					btotal += budgetAttachments[i].Price;
					attachmentsToCalculate.Remove(budgetAttachments[i]);
				}
				var budgetLeft = cq.PartsBudget - cq.PartsBudgetUsed;
				if (btotal > budgetLeft)
				{
					remainder += btotal - budgetLeft;
					btotal = budgetLeft;
				}
				cq.PartsBudgetUsed = cq.PartsBudgetUsed + btotal;
			}
			// Attachments not picked for the budget are charged at full price.
			for (int i = 0; i < attachmentsToCalculate.Count; i++)
			{
				remainder += attachmentsToCalculate[i].Price;
			}
			Player.INSTANCE.Money -= remainder;
			for (int i = 0; i < attachmentsToBuy.Count; i++)
			{
				Workspaces.ShippingTable.INSTANCE.AttachmentBought(attachmentsToBuy[i].PortTemplate);
				ManageEvents.AttachmentBought.Invoke(attachmentsToBuy[i]);
			}
		}
		public void UserSearch(string s)
		{
			// Input shorter than two characters leaves the current listings in place.
			if (s.Length < 2)
			{
				return;
			}
			var prefabset = Attachment.GET_PREFABS(s);
			mBrowser.GoTo(SelectionTab);
			SelectionTab.Extra = "_&search";
			Display(prefabset);
			// Focus returns to the field with the caret after the typed text, so typing can
			// continue after the tab change.
			IFSearch.ActivateInputField();
			IFSearch.caretPosition = s.Length;
		}
	}
}
