/*
 * A shop row for one part template. Setup stores the template, sets a localized message filled
 * with the part and gun names, and shows the price. It replaces the image only when the template
 * has a sprite. The add-to-cart and view buttons pass the stored template to Shop, so Setup must
 * run first.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class PartListing : LocalizedMessage
    {
        public TextMeshProUGUI TxtName;

        public TextMeshProUGUI TxtPrice;
        public TextMeshProUGUI TxtAvailable;
        public Image mImage;
        public Template CurrentTemplate { get; set; }

        private void Awake()
        {
        }

        public void Setup(Template t)
        {
            CurrentTemplate = t;
            LocalizeConfig temp = new LocalizeConfig("UI_PC/L_PC_STOCK_BARREL_PART_IN_SHOP");
            temp.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "PART_NAME", Value = t.PartName });
            temp.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "GUN_NAME", Value = t.GunName });
            SetMessage(temp);
            TxtPrice.text = string.Format("${0}", t.Price);
            // Without a sprite, the image keeps whatever sprite it already had.
            if(t.UISprite != null) { mImage.sprite = t.UISprite; }
        }

        public void AddToCart()
        {
            Shop.AddToBasket(CurrentTemplate);
        }

        public ShopForBasicParts Shop;

        public void View()
        {
            Shop.ViewDetails(CurrentTemplate);
        }
    }
}
