/*
 * Exposes the steps of the login-bonus display as public callbacks. FinishShowArray opens today's
 * item view, and FinishShowTodayItems enables the array and the description.
 * FinishSelectSeltaroAnimation refreshes the array, marks the hit and opens the result popup,
 * whose close calls array.OpenArray. FinishOpenArray then shows the close button.
 */
using UnityEngine;

namespace Obnedor
{
    public class LoginBonusPopup : SimplePopup
    {
        [SerializeField]
        LoginBonusArray array;
        [SerializeField]
        ToDayItemView todayItemView;
        [SerializeField]
        UILabel descriptionLabel;
        [SerializeField]
        GameObject closeButton;

        MainLoginBonus mainLoginBonus;

        public MainLoginBonus MainLoginBonus
        {
            get { return mainLoginBonus; }
            // Setting the bonus refreshes today's item view at once, while the array is refreshed
            // only later in FinishSelectSeltaroAnimation.
            set
            {
                mainLoginBonus = value;
                UpdateView();
            }
        }

        void UpdateView()
        {
            todayItemView.UpdateView(MainLoginBonus);
        }

        public void FinishShowArray()
        {
            todayItemView.Open();
        }

        public void FinishShowTodayItems()
        {
            array.SetEnable(true);
            descriptionLabel.gameObject.SetActive(true);
        }

        public void FinishSelectSeltaroAnimation()
        {
            array.UpdateView(MainLoginBonus);
            todayItemView.ShowHitIcon();
            descriptionLabel.gameObject.SetActive(false);
            OpenLoginBonusResultPopup();
        }

        public void OpenLoginBonusResultPopup()
        {
            LoginBonusResultPopup popup = PopupUtil.CreatePopup<LoginBonusResultPopup>(true, true);
            popup.LoginBonusData = MainLoginBonus.GetHitData();
            popup.OnCloseFinish = () =>
            {
                array.OpenArray();
            };
        }

        public void FinishOpenArray()
        {
            closeButton.gameObject.SetActive(true);
        }
    }
}
