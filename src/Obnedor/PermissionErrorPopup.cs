/*
 * Shows a permission error popup whose body and guide button depend on CheckPermission.isRejected.
 * Closing the popup quits the application.
 */
using UnityEngine;

namespace Obnedor
{
    public class PermissionErrorPopup : SimplePopup
    {
        [SerializeField]
        protected UILabel bottomSmallLabel;

        [SerializeField]
        protected UILabel usersGuideLabel;

        [SerializeField]
        private GameObject usersGuideButton;

        public string bottomBody
        {
            get { return bottomSmallLabel.text; }
            set { bottomSmallLabel.text = value; }
        }

        public string usersGuide
        {
            get { return usersGuideLabel.text; }
            set { usersGuideLabel.text = value; }
        }

        protected override void Start()
        {
            base.Start();
            Debug.Log("PermissionErrorPopup_OnStart");
            // The users guide button is shown only when the permission was rejected.
            if (!CheckPermission.isRejected)
            {
                usersGuideButton.SetActive(false);
            }
            Title = Localization.Get("permission_popup_title");
            // Rejection selects a different body text key.
            if(!CheckPermission.isRejected)
            {
                Body = Localization.Get("permission_popup_body");
            }
            else
            {
                Body = Localization.Get("permission_popup_body_reject");
            }
            bottomBody = Localization.Get("permission_popup_bottom_body");
            usersGuide = Localization.Get("mypage_btn_query");
            // Every way of closing this popup ends the application.
            OnCloseFinish = () =>
            {
                Application.Quit();
            };
        }

        public void OnOpenUserGuide()
        {
            // The guide button sends the user inquiry code through CommunicationUtil.
            CommunicationUtil.SendUserInquirycode();
        }
    }
}
