/*
 * One row of the basic-parts basket. Setup binds a part template to the row. The increase,
 * decrease and typed-amount handlers each change the amount in Shop's basket and then call
 * Refresh, which reads that amount back from Shop.Basket to show it and the line total. The row
 * keeps no count of its own, so the shown number always comes from the shop.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class BasketListing : MonoBehaviour
    {
        public Image mImage;
        public TextMeshProUGUI mText;
        public TextMeshProUGUI PriceText;
        public TMP_InputField IFAmt;

        public ShopForBasicParts Shop;

        private Template currentTemplate { get; set; }

        public void Setup(int amt, Template t)
        {
            Debug.Log(string.Format("Setup for BasketListing: {0} {1}", t.PartID, amt));
            currentTemplate = null;
            currentTemplate = t;

            mImage.sprite = currentTemplate.UISprite;
            mText.text = currentTemplate.PartName;
            // Names the GameObject after the part ID, so each row can be told apart in the
            // hierarchy.
            name = "BL for: " + currentTemplate.PartID;
            Refresh();
        }

        public void UserTextInput(string s)
        {
            Debug.Log("Shop write in attempt: " + currentTemplate.PartName + " value: " + s);
            int set;
            // Text that is not a whole number, including an empty field, sets the amount to zero.
            if (int.TryParse(s, out set))
            {
                Shop.SetAmtInBasket(currentTemplate, set);
            }
            else
            {
                Shop.SetAmtInBasket(currentTemplate, 0);
            }
            Refresh();
        }

        public void UserIncreaseAmt()
        {
            Shop.AddToBasket(currentTemplate);
            Refresh();
        }

        public void UserDecreaseAmt()
        {
            Shop.DecreaseInBasket(currentTemplate);
            Refresh();
        }

        private void Refresh()
        {
            // SetTextWithoutNotify updates the field without firing its change events. Example for
            // the next line: price 20 and amount 3 show 60.
            IFAmt.SetTextWithoutNotify(Shop.Basket[currentTemplate].ToString());
            PriceText.text = (currentTemplate.Price * Shop.Basket[currentTemplate]).ToString();
        }
    }
}
