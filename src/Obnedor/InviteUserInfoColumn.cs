/*
 * One row of the invite list. It holds a member id, an avatar icon and a nickname label. It also
 * has a register button whose label and enabled state show whether the member is already
 * registered. Init must run before a button click reaches InviteSceneManager, which receives the
 * row itself.
 */
using UnityEngine;

namespace Obnedor
{
    public class InviteUserInfoColumn : UIBase
    {
        [SerializeField]
        private InviteSceneManager sceneManager = null;

        [SerializeField]
        private UISprite frameSprite = null;

        [SerializeField]
        private GameObject iconAnchor = null;

        [SerializeField]
        private UILabel nickNameLabel = null;

        [SerializeField]
        private SimpleButton registButton = null;
        
        [SerializeField]
        private UILabel registButtonLabel = null;
        
        [SerializeField]
        private int iconSize = 64;
        
        /// <summary>
        /// Stays at -1 until SetMemberId is called.
        /// </summary>
        private int memberId = -1;
        private bool registrationStatus = false;

        private AvatarSprite icon = null;

        public void Init()
        {
            if (registButton != null)
            {
                registButton.onClick = OnClick;
            }
        }

        public void SetIcon(AvatarItemData iconData)
        {
            // The icon is created on the first call and reused on later calls.
            if (icon == null)
            {
                icon = AvatarSpriteManager.CreateFriendIcon(iconAnchor);
            }
            icon.SetIcon(iconData);
            icon.OnStart();
            icon.SetSize(iconSize);
        }

        public void SetNickName(string nickName)
        {
            if (nickNameLabel != null)
            {
                // A null or empty nickname is replaced by the localized no_name text. Without a
                // label, nothing is stored.
                if (string.IsNullOrEmpty(nickName))
                {
                    nickName = Localization.Get("no_name");
                }
                nickNameLabel.text = nickName;
            }
        }

        public string GetNickName()
        {
            if (nickNameLabel != null)
            {
                // Returns the displayed text, so it may be the localized placeholder rather than
                // the nickname that was passed in.
                return nickNameLabel.text;
            }
            return string.Empty;
        }

        public void SetRegistrationStatus(bool status, bool animation)
        {
            // The status is stored even when no label is set. The label text and button state
            // change only when the label exists.
            this.registrationStatus = status;

            string str = string.Empty;
                    
            if (status)
            {
                str = Localization.Get("mypage_invite_regist_button_already_regist");
            }
            else
            {
                str = Localization.Get("mypage_invite_regist_button_regist");
            }

            if (registButtonLabel != null)
            {
                registButtonLabel.text = str;

                // A registered member gets a disabled button. The animation flag is passed through
                // to ChangeEnable.
                registButton.ChangeEnable(!status, animation);
            }
        }
        
        public void SetMemberId(int id)
        {
            this.memberId = id;
        }

        public int GetMemberId()
        {
            return memberId;
        }

        public bool GetRegistrationStatus()
        {
            return registrationStatus;
        }

        private void OnClick(SimpleButton button)
        {
            if (sceneManager != null)
            {
                sceneManager.OnInviteUserInfoColumnButton(this);
            }
        }
        
        public float GetWidth()
        {
            if (frameSprite != null)
            {
                return frameSprite.width;
            }
            // Falls back to 48 when no frame sprite is set.
            return 48;
        }

        public float GetHeight()
        {
            if (frameSprite != null)
            {
                return frameSprite.height;
            }
            return 48;
        }
    }
}
