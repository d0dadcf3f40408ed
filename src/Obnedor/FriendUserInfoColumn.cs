/*
 * One row of the friends list. It shows a friend's details through MyPageUserInfoView and an
 * avatar icon under iconAnchor. Its detail and release buttons pass the row itself to
 * FriendsListSceneManager. Init must run before GetMemberId, which reads the stored user data.
 */
using UnityEngine;

namespace Obnedor
{
    public class FriendUserInfoColumn : UIBase
    {
        [SerializeField]
        private FriendsListSceneManager sceneManager = null;

        [SerializeField]
        private UISprite frameSprite = null;

        [SerializeField]
        private GameObject iconAnchor = null;

        [SerializeField]
        private MyPageUserInfoView infoView = null;

        [SerializeField]
        private SimpleButton detailButton = null;
        
        [SerializeField]
        private SimpleButton releaseButton = null;

        [SerializeField]
        private int iconSize = 64;
        
        private AvatarSprite avatar = null;
        private FriendList.FriendUserData userData = null;

        /// <summary>
        /// Written and read by FriendUserListView.RemoveFriend as the row's position before a
        /// slide.
        /// </summary>
        [HideInInspector]
        public Vector3 from = Vector3.zero;

        public void Init(FriendList.FriendUserData userData)
        {
            this.userData = userData;

            infoView.Init(userData);

            if (detailButton != null)
            {
                // Assigning onClick replaces any handler already set, so calling Init again does
                // not add a second one.
                detailButton.onClick = OnDetailClick;
            }

            if (releaseButton != null)
            {
                releaseButton.onClick = OnReleaseClick;
            }
        }

        /// <summary>
        /// The avatar is created on the first call and reused after that. A null iconData keeps the
        /// current image but still restarts and resizes the avatar. Depth is set one above the
        /// anchor only when the anchor has a UIWidget.
        /// </summary>
        public void SetIcon(AvatarItemData iconData)
        {
            if (avatar == null)
            {
                avatar = AvatarSpriteManager.CreateFriendIcon(iconAnchor);
            }

            if (iconData != null)
            {
                avatar.SetIcon(iconData);
            }
            
            avatar.OnStart();
            avatar.SetSize(iconSize);

            UIWidget anchorWidget = iconAnchor.GetComponent<UIWidget>();
            if ((bool)anchorWidget)
            {
                avatar.SetDepth(anchorWidget.depth + 1);
            }
        }

        public int GetMemberId()
        {
            return userData.member;
        }

        private void OnDetailClick(SimpleButton button)
        {
            if (sceneManager != null)
            {
                sceneManager.OnFriendUserInfoColumnDetailButton(this);
            }
        }

        private void OnReleaseClick(SimpleButton button)
        {
            if (sceneManager != null)
            {
                sceneManager.OnFriendUserInfoColumnReleaseButton(this);
            }
        }

        /// <summary>
        /// Falls back to 48 when no frame sprite is set. The list views use this value for row
        /// spacing.
        /// </summary>
        public float GetWidth()
        {
            if (frameSprite != null)
            {
                return frameSprite.width;
            }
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
