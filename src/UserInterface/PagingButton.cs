/*
 * One page-number button in the shop's paging row. Setup labels it with the one-based page number
 * and makes page zero start bold; SetForOverflow turns it into an inactive "..." marker. Each
 * frame, Update shows the bold text if this is the chosen page or the pointer hovered this frame,
 * then clears the hover flag. Clicking unbolds every paging button, bolds this one and asks the
 * shop for its page.
 */
using TMPro;
using UnityEngine;

namespace UserInterface
{
    public class PagingButton : MonoBehaviour
    {
        public TextMeshProUGUI mText;
        public ActionOnPointerHover mHover;
        public ShopForBasicParts Shop;
        private int mPage { get; set; }
        private bool stayBold;
        private string txtNormal;
        private string txtBold;
        private bool pointerOnMe;

        private void Awake()
        {
            mHover.SetActions(null, null, OnHoverStay);
        }

        public void Setup(int page)
        {
            mPage = page;
            // Page 0 shows "1" normally and "<b>1</b>" when bold.
            txtNormal = (1 + page).ToString();
            txtBold = "<b>" + txtNormal + "</b>";
            if (mPage == 0)
            {
                stayBold = true;
            }
            name = string.Format("p{0}", page);
        }
        
        public void SetForOverflow()
        {
            mPage = -1;
            txtNormal = "...";
            txtBold = "...";
            name = "pOverflow";
        }

        private void OnHoverStay()
        {
            pointerOnMe = true;
        }

        private void OnDisable()
        {
            pointerOnMe = false;
        }

        private void Update()
        {
            if (stayBold || pointerOnMe)
                mText.text = txtBold;
            else
                mText.text = txtNormal;
            // Cleared every frame, so hover bolding lasts only while OnHoverStay keeps setting the
            // flag again.
            pointerOnMe = false;
        }
        
        private void UserClick()
        {
            if (mPage == -1) return;
            foreach (var p in FindObjectsOfType<PagingButton>())
            {
                p.stayBold = false;
            }
            stayBold = true;
            Shop.DisplayPage(mPage);
        }
    }
}
