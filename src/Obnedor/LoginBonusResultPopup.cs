/*
 * Shows a single login-bonus reward: setting LoginBonusData refreshes the item view and fills the
 * body text with the item's name.
 */
using UnityEngine;

namespace Obnedor
{
    public class LoginBonusResultPopup : SimplePopup
    {
        [SerializeField]
        LoginBonusItemView itemView;

        MainLoginBonus.Data loginBonusData;

        public MainLoginBonus.Data LoginBonusData
        {
            get { return loginBonusData; }
            set 
            {
                loginBonusData = value;
                UpdateView();
            }
        }

        void UpdateView()
        {
            itemView.UpdateView(LoginBonusData);
            // The localized body string is a format string whose placeholder receives the item
            // name from LoginBonusManager.
            this.Body = string.Format(Localization.Get("popup_login_bonus_result_body"), LoginBonusManager.GetItemName(LoginBonusData.item));
        }
    }
}
