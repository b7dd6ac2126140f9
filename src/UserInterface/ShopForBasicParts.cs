/*
 * A parts shop with filters, text search, paging, a basket and checkout. Filter builds filtered
 * from shop-visible templates matching the group, gun-tag and gun-template filters;
 * SearchByPartialName narrows that into searched; Display and DisplayPage show one page of
 * searched through pooled listings. Filter setters set refresh so the next Update reruns the whole
 * chain once, while typing only reruns search and display on the current filtered list. Basket
 * maps templates to counts; ConfirmOrder expands it into partsToBuy, may route quest-gun parts
 * through the budget window, and BuyParts charges the player, empties the basket and hands the
 * parts to the shipping table.
 */
using FMODUnity;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
namespace UserInterface
{
	public class ShopForBasicParts : MonoBehaviour
	{
		public Browser mBrowser;
		public Transform ListingsParent, PagingParent, BasketLParent;
		public GameObject ListingPrefab, PagingBtnPrefab, BasketLPrefab;
		public TMP_InputField SearchIF;
		public List<TextMeshProUGUI> BasketItemsCountTxts;
		public GameObject NothingFound;
		public Tab ShopTab, ViewTab, ConfirmationTab;
		public TextMeshProUGUI TotalPriceTxt, ConfirmationTxt;
		public RectTransform BasketContainer;
		public GameObject basketBuyButton;
		public Image ViewImg;
		public TextMeshProUGUI ViewPartName, ViewFullInfo, ViewPrice;
		public LocalizedMessage partInfo, priceInfo;
		/// <summary>
		/// Counts can drop to zero and stay as entries until PruneZeroes removes them.
		/// </summary>
		public Dictionary<Template, int> Basket { get; set; }
		private PtGroup? filterByGroup { get; set; }
		private TagOfGun? filterByGun { get; set; }
		private TemplGun filterByGunName { get; set; }
		private string searchString { get; set; }
		private List<Template> filtered { get; set; }
		private List<Template> searched { get; set; }
		private Template viewing {get; set;}

		ComponentPool<PartListing> listingPool;
		ComponentPool<PagingButton> pagingPool;
		ComponentPool<BasketListing> basketPool;
		public string searchPrompt = "Type to search";
		/// <summary>
		/// Listings per page; DisplayPage shows indices page*MaxListingsPerPage up to the next
		/// multiple.
		/// </summary>
		public int MaxListingsPerPage = 100;
		public int BasketBaseHeight = 700;
		public int BasketItemHeight = 70;
		/// <summary>
		/// Page buttons beyond this count are replaced by a single overflow button.
		/// </summary>
		public int MaxPages = 14;

		public List<Transform> BasketReparentLast = new List<Transform> ();
		public bool DEBUG = true;
		/// <summary>
		/// Starts true so the first Update fills the listing.
		/// </summary>
		public bool refresh = true;

		private void Awake ()
		{
			// Missing references are only logged; setup below proceeds regardless.
			if (!ListingPrefab || !ListingsParent || !NothingFound || !PagingBtnPrefab || !PagingParent || !SearchIF || !BasketLParent || !BasketLPrefab || !mBrowser) {
				Debug.LogError (this + " doesn't have dependencies!");
			}
			listingPool = new ComponentPool<PartListing> (ListingPrefab);
			Basket = new Dictionary<Template, int> ();
			//collection of filtered templates by gun/group only
			filtered = new List<Template> ();
			//storage of search results
			searched = new List<Template> ();
			//filtering by type of gun
			filterByGun = null;
			// An empty search string makes SearchByPartialName pass filtered through unchanged.
			searchString = "";
			//create pool of buttons for paging
			pagingPool = new ComponentPool<PagingButton> (PagingBtnPrefab);
			//create pool of buttons for basket
			basketPool = new ComponentPool<BasketListing> (BasketLPrefab);


			//register events
			//search as you type
			SearchIF.onValueChanged.AddListener (UserRequestSearchByPartialName);
		}

		void Start ()
		{

		}
		void RefreshAddress ()
		{
			// Example: group value 3, gun tag shown as X, page 2 gives "/stock&c='3'&t='X'&p2".
			var sb = new StringBuilder ("/stock");
			if (filterByGroup.HasValue) {
				sb.Append (string.Format ("&c='{0}'", (int)filterByGroup.Value));
			}
			if (filterByGun != null) {
				sb.Append (string.Format ("&t='{0}'", filterByGun));
			}
			if (filterByGunName != null) {
				sb.Append ("&name='" + filterByGunName.GunID + "'");
			}
			if (searchString.Length > 0) {
				sb.Append ("&s='" + searchString + "'");
			}
			// currentPage is zero-based.
			sb.Append (string.Format ("&p{0}", currentPage));
			ShopTab.Extra = sb.ToString ();
			mBrowser.RefreshAddress ();
		}
		private int pageCount = 1;
		void Update ()
		{
			// The flag is cleared before the work, so each request causes one refresh.
			if (refresh) {
				refresh = false;
				Debug.Log (string.Format ("Refreshing shop: {0}, {1}", SearchIF.text, filterByGun));
				Filter ();
				SearchByPartialName ();
				Display ();
			}
		}
		List<Template> partsToBuy = new List<Template> ();
		void OnEnable ()
		{
			// Clearing the text fires the value-changed listener from Awake when the field held
			// text, resetting the search.
			SearchIF.text = "";
		}
		/// <summary>
		/// Lists shop templates for the gun's parts marked Removed, bypassing the filters, and
		/// returns whether any were found. A null gun returns false and leaves the listing
		/// untouched. Clearing refresh keeps Update from overwriting this list.
		/// </summary>
		public bool DisplayWishlist (Gun g)
		{
			Debug.Log (string.Format ("Shop displaying wishlist for: {0}", g));
			refresh = false;
			if (g == null) {
				return false;
			}
			searched.Clear ();
			foreach (var p in g.Configuration) {
				if (p.mStatus == StatusOfPart.Removed) {
					var tmpl = p.mTemplate.ShopTemplate;
					if (tmpl != null) {
						// searched is cleared first, so repeated calls do not append to earlier
						// results.
						searched.Add (tmpl);
					}
				}
			}
			Display ();
			// The address carries a hash of the gun's name rather than the name.
			ShopTab.Extra = string.Format ("/stock&req='{0}'", Animator.StringToHash (g.name));
			mBrowser.RefreshAddress ();
			return searched.Count > 0;
		}
		/// <summary>
		/// True only in the procurement phase with a current gun having at least one part that is
		/// not good or is removed.
		/// </summary>
		bool IsWishlist ()
		{
			var g = Quest.CURRENT_GUN;
			if (g && Quest.CURRENT_PHASE == Phase.Procurement) {
				var wished = new List<Template> ();
				foreach (var p in g.Configuration) {
					if (!p.IsGood || p.mStatus == StatusOfPart.Removed) {
						wished.Add (p.mTemplate);
					}
				}
				if (wished.Count > 0) {
					return true;
				}
			}
			return false;
		}
		public void UserClearFilterByGun ()
		{
			Debug.Log ("Shop clear sort by gun types.");
			this.filterByGun = null;
			refresh = true;
			RefreshAddress ();
		}
		public void UserSetFilterByGun (TagOfGun t)
		{
			Debug.Log (string.Format ("Shop sort by gun types: {0}.", t));
			this.filterByGun = t;
			refresh = true;
			RefreshAddress ();
		}
		public void UserSetFilterByGroup (PtGroup p)
		{
			Debug.Log (string.Format ("Shop sort by group: {0}.", p));
			this.filterByGroup = p;
			refresh = true;
			RefreshAddress ();
		}
		public void UserClearFilterByGroup ()
		{
			Debug.Log ("Shop clear filter by group.");
			this.filterByGroup = null;
			refresh = true;
			RefreshAddress ();
		}
		public void UserSetFilterByGunName (TemplGun templ)
		{
			Debug.Log ("Shop sort by gun name: " + templ.GunName + ".");
			this.filterByGunName = templ;
			refresh = true;
			RefreshAddress ();
		}
		public void UserClearFilterByGunName ()
		{
			Debug.Log ("Shop clear filter by gun name.");
			this.filterByGunName = null;
			refresh = true;
			RefreshAddress ();
		}
		public void UserRequestSearchByPartialName ()
		{
			//when user stops typing, re-do the search
			UserRequestSearchByPartialName (SearchIF.text);
		}
		/// <summary>
		/// Search is lower-cased and applied to the existing filtered list without refiltering;
		/// Display then returns to page 0.
		/// </summary>
		public void UserRequestSearchByPartialName (string typed)
		{
			//when user stops typing, re-do the search
			searchString = typed.ToLowerInvariant ();
			SearchByPartialName ();
			//search results are in searched
			Display ();
			RefreshAddress ();
		}
		//filter by gun type and group
		void Filter ()
		{
			if (DEBUG) {
				var sb = new StringBuilder ("Filters: ");
				if (filterByGroup != null) {
					sb.Append (string.Format ("Group: {0}", filterByGroup));
				}
				if (filterByGun != null) {
					sb.Append (string.Format ("Gun type: {0}", filterByGun));

				}
				if (filterByGunName != null) {
					sb.Append ("Gun name: " + filterByGunName.GunName);
				}
				if (searchString.Length > 0) {
					sb.Append (" search: ");
					sb.Append (searchString);
				}
				Debug.Log (sb.ToString ());
			}
			filtered.Clear ();
			// Filters combine with AND: a template is kept only if it is visible and matches every
			// filter that is set.
			foreach (var t in Template.ALL_TEMPLATES) {
				if (!t.VisibleInShop) {
					continue;
				}
				if (filterByGroup != null) {
					if (t.mGroup != filterByGroup) {
						continue;
					}
				}
				if (filterByGun != null) {
					if (!t.GunTemplate.HasAnyTag ((TagOfGun)filterByGun)) {
						continue;
					}
				}
				if (filterByGunName != null) {
					if (t.GunTemplate != filterByGunName) {
						continue;
					}
				}
				filtered.Add (t);
			}
			// Any filter change returns the listing to the first page.
			currentPage = 0;
		}//Filter

		void SearchByPartialName ()
		{
			searched.Clear ();
			// Fewer than two characters counts as no search.
			if (searchString.Length < 2) {
				searched.AddRange (filtered);
				return;
			}
			string[] words;
			// Every word must match; "red barrel" keeps only templates matching both "red" and
			// "barrel".
			if (searchString.Contains (' ')) {
				words = searchString.Split (' ');
			} else {
				words = new string[] { searchString };
			}
			foreach (var t in filtered) {
				var allWordsContained = true;
				foreach (var word in words) {
					if (!t.ContainsPartialName (word)) {
						allWordsContained = false;
					}
				}
				if (allWordsContained) {
					searched.Add (t);
				}
			}
		}

		void Display ()
		{
			refresh = false;
			if (DEBUG) {
				Debug.Log (string.Format ("{0} displaying wares {1}. Gun: {2}, Group: {3}, Search: {4}", this, searched.Count, filterByGun, filterByGroup, searchString));
			}
			// Shows the empty-result notice exactly when nothing remains to list.
			NothingFound.SetActive (searched.Count == 0);
			SetPageNaviVisibility ();
			DisplayPage (0);
		}

		int currentPage;

		public void DisplayPage (int page)
		{
			if (DEBUG) {
				Debug.Log (string.Format ("Displaying page: {0} total wares: {1}", page, searched.Count));
			}
			listingPool.SetPooledActive (false);
			//buttons with listings for each ware
			currentPage = page;
			Debug.Log ($"{searched.Count} {(1 + page) * MaxListingsPerPage}");
			// Example: 250 results, 100 per page, page 2 shows indices 200 to 249.
			for (int i = page * MaxListingsPerPage; i < searched.Count && i < (1 + page) * MaxListingsPerPage; i++) {
				//place previews for all successfully filtered, count at maximum MaxListingsPerPage per page
				var plcb = listingPool.GetObj (ListingsParent);
				var t = searched [i];
				plcb.Setup (t);
			}
			RefreshAddress ();
		}
		void SetPageNaviVisibility ()
		{
			// 250 results at 100 per page gives ceil(2.5) = 3 pages; no results gives 0 and no
			// buttons.
			pageCount = Mathf.CeilToInt (searched.Count / (float)MaxListingsPerPage);
			if (DEBUG) {
				Debug.Log (string.Format ("Setting page navigation for: {0} pages", pageCount));
			}
			pagingPool.SetPooledActive (false);
			for (int i = 0; i < pageCount && i < MaxPages; i++) {
				// A for loop shares one i across iterations, so each button's callback gets its
				// own copy of the page number.
				var saveVar = i;
				pagingPool.GetObj (PagingParent, (b) => {
					b.Setup (saveVar);
				});
			}
			if (pageCount > MaxPages) {
				pagingPool.GetObj (PagingParent, (b) => {
					b.SetForOverflow ();
				});
			}
		}
		public void AddToBasket (Template t)
		{
			Debug.Log ("Shop add to basket: " + t.PartName);
			//basket is a list of pairs ware template - how many is ordered
			if (Basket.ContainsKey (t)) {
				Basket [t]++;
			} else {
				Basket.Add (t, 1);
			}
			RecountPrice ();
		}
		public void DecreaseInBasket (Template t)
		{
			Debug.Log ("Shop decrease in basket: " + t.PartName);
			// Counts never go below zero; a zero entry stays in the basket.
			if (Basket.ContainsKey (t) && Basket [t] > 0) {
				Basket [t]--;
			}
			RecountPrice ();
		}

		public void SetAmtInBasket (Template t, int amt)
		{
			Debug.Log (string.Format ("Shop set amt in basket: {0} to: {1}", t.PartName, amt));
			// Only changes templates already in the basket; the amount is stored as given.
			if (Basket.ContainsKey (t)) {
				Basket [t] = amt;
			}
			RecountPrice ();
		}

		/// <summary>
		/// Sums count times price over the basket and writes the total and item count into every
		/// display. Example: 2 at 30 plus 1 at 50 gives total 110, count 3.
		/// </summary>
		private int RecountPrice ()
		{
			int totalPrice = 0;
			int count = 0;
			foreach (var kvp in Basket) {
				totalPrice += kvp.Value * kvp.Key.Price;
				count += kvp.Value;
			}
			TotalPriceTxt.text = totalPrice.ToString ();
			foreach (var item in BasketItemsCountTxts) {
				item.text = count.ToString ();
			}
			return totalPrice;
		}
		public void PruneZeroes ()
		{
			Debug.Log ("Shop prune...");
			// Keys are collected first because removing from a Dictionary while enumerating it
			// throws.
			var zeroes = new List<Template> ();
			foreach (var kvp in Basket) {
				if (kvp.Value == 0) {
					zeroes.Add (kvp.Key);
				}
			}
			foreach (var z in zeroes) {
				Debug.Log (string.Format ("Removing: {0}", z));
				Basket.Remove (z);
			}
		}
		public void RefreshBasket ()
		{
			Debug.Log ("Refreshing Shop Basket");
			RecountPrice ();
			basketPool.SetPooledActive (false);
			basketBuyButton.SetActive (Basket.Count > 0);
			foreach (var kvp in Basket) {
				var basketListing = basketPool.GetObj (BasketLParent);
				basketListing.Setup (kvp.Value, kvp.Key);
			}
			// Detaching and reattaching makes each of these the last child, so they stay below the
			// basket listings.
			foreach (var bw in BasketReparentLast) {
				bw.SetParent (null);
				bw.SetParent (BasketLParent);
			}
			// Height grows per basket entry: base 700 plus 70 for each of 3 entries gives 910.
			BasketContainer.sizeDelta = new Vector2 (0, BasketBaseHeight + BasketItemHeight * Basket.Count);
		}
		public void ViewDetails (Template t)
		{
			var sb = new StringBuilder ();
			var lc2 = new LocalizeConfig ("UI_PC/STOCK_BARREL_PART_INFO");
			lc2.localizationParams.Add (new LocalizationParamsManager.ParamValue () { Name = "GUN_NAME", Value = t.GunName });
			lc2.localizationParams.Add (new LocalizationParamsManager.ParamValue () { Name = "DESCRIPTION", Value = t.Description });
			
			partInfo.SetMessage (lc2);
			viewing = t;
			ViewImg.sprite = t.UISprite;
			ViewPartName.text = t.PartName;
			var lc3 = new LocalizeConfig ("UI_PC/L_PC_AUCTION_GUN_PRICE");
			lc3.localizationParams.Add (new LocalizationParamsManager.ParamValue () { Name = "PRICE", Value = t.Price.ToString () });
			priceInfo.SetMessage (lc3);
			ViewTab.Extra = string.Format ("&{0}", Animator.StringToHash (t.PartName));
			mBrowser.GoTo (ViewTab);
		}
		public void UserAddViewingToBasket ()
		{
			AddToBasket (viewing);
			mBrowser.GoTo (ShopTab);
		}
		/// <summary>
		/// Expands the basket into one partsToBuy entry per unit; zero-count entries add nothing.
		/// </summary>
		public void ConfirmOrder ()
		{
			partsToBuy.Clear ();
			foreach (var kvp in Basket) {
				for (int i = 0; i < kvp.Value; i++) {
					partsToBuy.Add (kvp.Key);
				}
			}
			if (Quest.CURRENT_QUEST != null) {
				var gunTempl = Quest.CURRENT_GUN.mTemplate;
				var desiredParts = new List<BudgetPartData>();
				var requiredParts = GunManager.INSTANCE.PartsToBuy(Quest.CURRENT_GUN);
				for (int i = 0; i < partsToBuy.Count; i++) {
					// Only parts for the current quest gun's template are offered to the budget
					// window.
					if (partsToBuy[i].GunTemplate == gunTempl) {
						desiredParts.Add(new BudgetPartData(partsToBuy[i], IsPartRequired(requiredParts, partsToBuy[i])));
					}
				}
				if (desiredParts.Count > 0) {
					ManageEvents.ShowPartsBudgetWindow.Invoke(desiredParts, BuyParts, Quest.CURRENT_QUEST);
				}
				else {
					BuyParts(null);
				}
			}
			else {
				BuyParts(null);
			}
		}

		/// <summary>
		/// Removes the matched entry from requiredParts, so each required part is counted once;
		/// ordering two matching parts when one is required gives true then false. A template also
		/// matches through IdenticalTo.
		/// </summary>
		bool IsPartRequired(List<Part> requiredParts, Template budgetPart) {
			for (int i = requiredParts.Count - 1; i >= 0; i--) {
				if (requiredParts[i].mTemplate == budgetPart || requiredParts[i].mTemplate.IdenticalTo.Contains(budgetPart)) {
					requiredParts.Remove(requiredParts[i]);
					return true;
				}
			}
			return false;
		}

		//remove money from player, update Serial Table ordered parts
		void BuyParts (List<Template> budgetParts)
		{
			// Uses the same budget split as the attachment shop: budget parts come from what is
			// left of the parts budget, any excess plus all other parts from the player's money.
			Debug.Log (string.Format ("Confirming order, total price: {0}", RecountPrice ()));
			var remainder = 0; // cash that needs to be drawn from player for purchase, once all parts - budget parts are accounted for
			var btotal = 0; // what will be drawn from budget
			var partsToCalculate = new List<Template>(partsToBuy);
			var cq = Quest.CURRENT_QUEST;
			if (cq != null && budgetParts != null) {
				for (int i = 0; i < budgetParts.Count; i++) {
					btotal += budgetParts [i].Price;
					partsToCalculate.Remove (budgetParts [i]);
				}
				var budgetLeft = cq.PartsBudget - cq.PartsBudgetUsed;
				if (btotal > budgetLeft) {
					remainder += btotal - budgetLeft;
					btotal = budgetLeft;
				}
				cq.PartsBudgetUsed = cq.PartsBudgetUsed + btotal;
			}
			var partsBought = new List<InfoOnPart> ();
			for (int i = 0; i < partsToCalculate.Count; i++) {
				remainder += partsToCalculate [i].Price;
			}
			for (int i = 0; i < partsToBuy.Count; i++) {
				// Each part is recorded at full price, whether paid from the budget or not.
				partsBought.Add(new InfoOnPart(partsToBuy[i], partsToBuy[i].Price));
			}
			ManageEvents.PartsBoughtEvent.Invoke(partsToBuy);
			RuntimeManager.PlayOneShot (Controllers.AudioController.UISoundsDictionary[UISounds.buyItems]);
			Player.INSTANCE.Money -= remainder;
			// The basket is emptied here, after partsToBuy was built from it in ConfirmOrder.
			Basket.Clear ();
			Workspaces.ShippingTable.INSTANCE.PartsBought (partsBought);
			ConfirmationTxt.text = LocalizationManager.GetTranslation ("UI_PC/L_PC_STOCK_BARREL_ORDER_CONFIRMED");
			mBrowser.GoTo (ConfirmationTab);
		}
	}
}
