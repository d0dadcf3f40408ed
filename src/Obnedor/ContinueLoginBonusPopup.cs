/*
 * Shows a consecutive-login bonus. Assigning MainLoginBonus fills the before and after item views,
 * and fills the body text with the day count, item name and amount.
 */
using UnityEngine;

namespace Obnedor
{
    public class ContinueLoginBonusPopup : SimplePopup
    {
        [SerializeField]
        LoginBonusItemView beforeItemView;
        [SerializeField]
        LoginBonusItemView afterItemView;

        MainLoginBonus mainLoginBonus;
        public MainLoginBonus MainLoginBonus
        {
            get
            {
                return mainLoginBonus;
            }
            set
            {
                mainLoginBonus = value;
                UpdateView();
            }
        }

        void UpdateView()
        {
            int beforeNum = LoginBonusManager.GetBeforePossessionCount(MainLoginBonus.ContinueItem);
            beforeItemView.UpdateView(MainLoginBonus.ContinueItem, beforeNum, 0);
            // The after view adds the bonus amount to the count owned before: 3 owned and 2
            // granted shows 3, then 5.
            afterItemView.UpdateView(MainLoginBonus.ContinueItem, beforeNum + MainLoginBonus.ContinueItemNum, 0);

            Body = string.Format(Localization.Get("popup_continue_login_bonus_body")
                , MainLoginBonus.ContinueDates
                , LoginBonusManager.GetItemName(MainLoginBonus.ContinueItem)
                , MainLoginBonus.ContinueItemNum);
        }
    }
}
