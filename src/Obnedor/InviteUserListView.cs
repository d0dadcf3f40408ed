/*
 * Fills a scrolling list with one cloned InviteUserInfoColumn per invited user. A row is marked
 * registered when DataManager's FriendList already counts that member as a friend. Rows stack
 * downward by (height + columnMargin), and a bottom spacer adds padding under the last row.
 * AddNewUser appends an unregistered row and moves the scroll bar to the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class InviteUserListView : UIBase
    {
        [SerializeField]
        private InviteUserInfoColumn baseColumn = null;

        [SerializeField]
        private UIScrollBar scrollBar = null;

        private UIBase bottomSpacer = null;

        [SerializeField]
        private float columnMargin = 8;

        [SerializeField]
        private float scrollViewPadding = 8;

        protected DataManager _dataManager = null;
        
        public List<InviteUserInfoColumn> list = new List<InviteUserInfoColumn>();

        protected DataManager dataManager
        {
            get
            {
                if (_dataManager == null)
                {
                    _dataManager = CommonManager.GetInstance().GetOptionManager<DataManager>();
                }

                return _dataManager;
            }
        }

        public void Init(InviteList inviteList, FriendList friendList)
        {
            if (inviteList == null || friendList == null || baseColumn == null)
            {
                return;
            }

            // An empty invite list builds nothing, leaves the template active and creates no
            // spacers.
            if (inviteList.list.Count == 0)
            {
            }
            else
            {
                float columnHeight = baseColumn.GetHeight();

                InviteUserInfoColumn column = null;
                for (int i = 0; i < inviteList.list.Count; ++i)
                {
                    InviteList.InviteUserData data = inviteList.list[i];
                    // Registration status comes from dataManager.FriendList; the friendList
                    // parameter is only checked for null.
                    column = CreateColumn(data, dataManager.FriendList.IsFriend(data.member));
                    // Example: height 100 and margin 8 place rows at 0, -108 and -216.
                    column.ly = (columnHeight + columnMargin) * i * -1;
                    list.Add(column);
                }

                baseColumn.Deactivate();

                if (scrollViewPadding > 0)
                {
                    float columnWidth = baseColumn.GetWidth();
                    // Only the bottom spacer is kept in a field. The top spacer stays in the scene
                    // as a child of the template's parent.
                    GameObject obj = new GameObject("TopSpacer");
                    UIBase spacer = obj.AddComponent<UIBase>();
                    spacer.AddUIWidget();
                    spacer.trans.parent = baseColumn.trans.parent;
                    spacer.ResetTransform();
                    spacer.ly = columnHeight * 0.5f + scrollViewPadding * 0.5f;
                    spacer.widget.width = (int)columnWidth;
                    spacer.widget.height = (int)scrollViewPadding;

                    spacer = obj.DuplicateGameObject<UIBase>();
                    spacer.name = "BottomSpacer";
                    // Centred half a row height plus half the padding below the last row.
                    // Continuing the example, that is -270.
                    spacer.ly = this.list[this.list.Count - 1].ly - columnHeight * 0.5f - scrollViewPadding * 0.5f;
                    bottomSpacer = spacer;
                }

                if (scrollBar != null)
                {
                    scrollBar.value = 0;
                }
            }
        }

        private InviteUserInfoColumn CreateColumn(InviteList.InviteUserData data, bool registrationStatus)
        {
            InviteUserInfoColumn column = baseColumn.gameObject.DuplicateGameObject<InviteUserInfoColumn>();
            column.Activate();
            column.Init();

            column.SetMemberId(data.member);
            column.SetIcon(new AvatarItemData(data));
            column.SetNickName(data.nickname);
            column.SetRegistrationStatus(registrationStatus, false);

            return column;
        }

        public void AddNewUser(InviteList.InviteUserData data)
        {
            // The list must be non-empty, because the new row is placed relative to the current
            // last item.
            InviteUserInfoColumn lastItem = list[list.Count - 1];

            InviteUserInfoColumn column = CreateColumn(data, false);

            float columnHeight = baseColumn.GetHeight();
            column.ly = lastItem.ly - columnHeight - columnMargin;
            list.Add(column);
            
            if (bottomSpacer != null)
            {
                bottomSpacer.ly -= columnHeight + columnMargin;
            }

            if (scrollBar != null)
            {
                // A value of 1 scrolls to the end so the new row is visible.
                scrollBar.value = 1;
            }
        }
    }
}
