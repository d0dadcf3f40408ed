/*
 * Builds a scrolling list of link buttons from a hidden template button; the set of buttons
 * depends on the mode string. "mypage" adds terms, privacy policy, fund settlement and commercial
 * transactions links. "shop" adds fund settlement, commercial transactions and a crystal check
 * that replaces this popup with the crystal popup. Any other mode adds no buttons.
 */
using UnityEngine;

namespace Obnedor
{
    public class OtherFeaturesPopup : SimplePopup
    {
        [SerializeField]
        private UIScrollBar scrollBar;

        [SerializeField]
        private GameObject baseButton;

        [SerializeField]
        private UIGrid grid;


        public void Init(string mode)
        {
            if (mode == "mypage")
            {
                MakeButton("terms_check_popup_button_terms", OnClickTermsOfService);
                MakeButton("other_features_list_privacy_policy", OnClickPrivacyPolicy);
                MakeButton("other_features_list_fund_settlement", OnClickFundSettlement);
                MakeButton("other_features_list_specific_commercial", OnClickSpecificCommercial);
            }
            else if (mode == "shop")//shop
            {
                MakeButton("other_features_list_fund_settlement", OnClickFundSettlement);
                MakeButton("other_features_list_specific_commercial", OnClickSpecificCommercial);
                MakeButton("other_features_list_ckeck_crystal", OnClickCheckCrystal);
            }
            // The template is hidden once cloning is done, so only the clones remain visible.
            baseButton.SetActive(false);
            float scrollBarPos = 0f;
            // With four or fewer grid children, the cells are taller (96) and the scroll bar is
            // set to 0.5. Otherwise the cells are 84 tall and the scroll bar is set to 0.
            if (grid.transform.childCount <= 4)
            {
                grid.cellHeight = 96f;
                scrollBarPos = 0.5f;
            }
            else
            {
                grid.cellHeight = 84f;
            }
            // Reposition has to come after the cell height change for the new height to take
            // effect.
            grid.Reposition();
            scrollBar.value = scrollBarPos;

			PopupUtil.CallOnLocalize(gameObject);
        }

        private void MakeButton(string labelkey, SimpleButton.ButtonDelegate onClick)
        {
            var buttonObj = baseButton.DuplicateGameObject<SimpleButton>();
            // The label is expected to be the clone's first child. If it has no UILabel, the clone
            // keeps the template's text.
            var label = buttonObj.trans.GetChild(0).GetComponent<UILabel>();
            if (label)
            {
                label.text = Localization.Get(labelkey);
            }
            buttonObj.onClick = onClick;
        }

        private void OnClickPrivacyPolicy(SimpleButton btn)
        {
            OpenWebPage.PrivacyPolicy();
        }

        private void OnClickTermsOfService(SimpleButton btn)
        {
            OpenWebPage.TermsOfService();
        }

        private void OnClickFundSettlement(SimpleButton btn)
        {
            OpenWebPage.FundSettlement();
        }

        private void OnClickSpecificCommercial(SimpleButton btn)
        {
            OpenWebPage.SpecificCommercial();
        }

        private void OnClickCheckCrystal(SimpleButton btn)
        {
            Debug.Log("OnClickCheckCrystal()");
            // The caller's OnCloseFinish is captured, so the crystal popup inherits it and the
            // caller's chain still runs after the crystal popup closes.
            var sendOnCloseFinish = OnCloseFinish;
            OnCloseFinish = () =>
            {
                var popup = PopupUtil.CreatePopup<OtherFeaturesCheckCrystalPopup>(true, true);
                if (sendOnCloseFinish != null)
                {
                    popup.OnCloseFinish = sendOnCloseFinish;
                }
            };
            OnClose();
        }
    }
}
