/*
 * Builds and animates the scrolling list of friend rows from DataManager's FriendList by cloning a
 * hidden template column. Rows stack downward from the template position, each one (height +
 * columnMargin) below the previous. Invisible top and bottom spacer widgets add padding inside the
 * scroll view's bounds. AddFriend and RemoveFriend keep list, the bottom spacer and the scroll bar
 * in step with the data. They also swap between the scroll bar and the no-friends message when the
 * friend count reaches or leaves zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class FriendUserListView : UIBase
    {
        [SerializeField]
        private FriendUserInfoColumn baseColumn = null;

        [SerializeField]
        private UIScrollView scrollView = null;

        [SerializeField]
        private UIScrollBar scrollBar = null;

        [SerializeField]
        private UIBase scrollBarRoot = null;
        
        [SerializeField]
        private UIBase noFriendInfo = null;

        private UIBase topSpacer = null;
        private UIBase bottomSpacer = null;

        [SerializeField]
        private float columnMargin = 8;

        [SerializeField]
        private float scrollViewPadding = 8;

        [SerializeField]
        private float addMoveDistance = 32;
        
        [SerializeField]
        private float addMoveDuration = 0.6f;

        [SerializeField]
        private float addScrollViewDuration = 0.2f;

        protected DataManager _dataManager = null;
        
        public List<FriendUserInfoColumn> list = new List<FriendUserInfoColumn>();

        /// <summary>
        /// Looked up once from CommonManager and cached afterwards.
        /// </summary>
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

        private FriendList friendList
        {
            get
            {
                return dataManager.FriendList;
            }
        }

        public void Init()
        {
            if (friendList == null || baseColumn == null)
            {
                return;
            }

            // The template stays hidden. Each clone is activated in CreateColumn.
            baseColumn.Deactivate();
            float columnHeight = baseColumn.GetHeight();

            if (friendList.list.Count == 0)
            {
                scrollBarRoot.alpha = 0f;
                noFriendInfo.alpha = 1f;
            }
            else
            {
                scrollBarRoot.alpha = 1f;
                noFriendInfo.alpha = 0f;

                FriendUserInfoColumn column = null;
                for (int i = 0; i < friendList.list.Count; ++i)
                {
                    // Null entries are skipped, and the position below uses list.Count rather than
                    // i, so skipped entries leave no gap.
                    if (friendList.list[i] == null)
                    {
                        continue;
                    }
                    column = CreateColumn(friendList.list[i]);
                    // Example: height 100 and margin 8 give rows at 0, -108 and -216.
                    column.ly = (columnHeight + columnMargin) * list.Count * -1;
                    list.Add(column);
                }
            }

            // With zero padding no spacers exist, bottomSpacer stays null, and AddFriend and
            // RemoveFriend skip moving it.
            if (scrollViewPadding > 0)
            {
                float columnWidth = baseColumn.GetWidth();

                GameObject obj = new GameObject("TopSpacer");
                UIBase spacer = obj.AddComponent<UIBase>();
                spacer.AddUIWidget();
                spacer.trans.parent = baseColumn.trans.parent;
                spacer.ResetTransform();
                // Sits just above the first row. With height 100 and padding 8, the centre is at
                // 54 and the spacer spans 50 to 58.
                spacer.ly = columnHeight * 0.5f + scrollViewPadding * 0.5f;
                spacer.widget.width = (int)columnWidth;
                spacer.widget.height = (int)scrollViewPadding;
                topSpacer = spacer;

                // The bottom spacer is a copy of the top one, so it inherits the same width and
                // height.
                spacer = obj.DuplicateGameObject<UIBase>();
                spacer.name = "BottomSpacer";
                if (this.list.Count == 0)
                {
                    spacer.ly = topSpacer.ly - scrollViewPadding;
                }
                else
                {
                    // Sits just below the last row. Continuing the example, a last row at -216
                    // puts the spacer at -270.
                    spacer.ly = this.list[this.list.Count - 1].ly - columnHeight * 0.5f - scrollViewPadding * 0.5f;
                }
                bottomSpacer = spacer;
            }

            scrollBar.value = 0;
        }

        /// <summary>
        /// The clone is activated even for null data, and is then returned without its info or icon
        /// set.
        /// </summary>
        private FriendUserInfoColumn CreateColumn(FriendList.FriendUserData userData)
        {
            FriendUserInfoColumn column = baseColumn.gameObject.DuplicateGameObject<FriendUserInfoColumn>();
            column.Activate();
            
            if (userData == null)
            {
                Debug.Log("userData is null.");
                return column;
            }

            column.Init(userData);
            column.SetIcon(new AvatarItemData(userData));
            return column;
        }

        /// <summary>
        /// The friend must already be in FriendList, since the row is built from data looked up by
        /// member id. An unknown id adds nothing.
        /// </summary>
        public void AddFriend(int member_id)
        {
            FriendList.FriendUserData userData = friendList.GetUserData(member_id);
            if (userData == null)
            {
                return;
            }
            FriendUserInfoColumn column = CreateColumn(userData);

            float columnHeight = baseColumn.GetHeight();

            column.lpos = baseColumn.lpos;
            // The first row goes at the template position. Every later row goes one step below the
            // current last row.
            if (this.list.Count > 0)
            {
                column.lpos = this.list[this.list.Count - 1].lpos;
                column.ly -= columnHeight + columnMargin;
            }

            list.Add(column);

            if (bottomSpacer != null)
            {
                bottomSpacer.ly -= columnHeight + columnMargin;
            }

            scrollView.RestrictWithinBounds(true, false, true);
            System.Action onScrollFinished = null;

            // Recomputes the bounds with the new row so that shouldMoveVertically reflects whether
            // the content now overflows. Only then does the list scroll to the bottom.
            scrollView.UpdateScrollbars(true);
            if (scrollView.shouldMoveVertically)
            {
                TweenScrollValue.Begin(scrollBar.gameObject, 1, addScrollViewDuration);
                onScrollFinished = () =>
                    {
                        scrollBar.value = 1;
                        scrollView.RestrictWithinBounds(true, false, true);
                    };
            }

            // The row slides up from addMoveDistance below its slot while fading in. If the list
            // scrolled, the slide's end snaps the bar to 1 and clamps the view again.
            column.MoveFrom(new Vector3(0, -addMoveDistance, 0), addMoveDuration, 0, onScrollFinished);
            column.Fade(0, 1, addMoveDuration, 0);

            // A count of one means the list was empty before this add, so the message is swapped
            // for the scroll bar.
            if (friendList.list.Count == 1)
            {
                scrollBarRoot.Fade(1, 0.2f, 0, null);
                noFriendInfo.Fade(0, 0.2f, 0, null);
            }
        }

        /// <summary>
        /// Works in one pass. Every row records its current position in from. After the matching
        /// row, each row takes the slot that the row before it held. Example: rows at 0, -108 and
        /// -216 with the first removed end up as the second row at 0 and the third at -108.
        /// </summary>
        public void RemoveFriend(int member_id)
        {
            bool removeFlag = false;
            int removeIndex = -1;
            Vector3 prev = Vector3.zero;

            for (int i = 0; i < list.Count; ++i)
            {
                list[i].from = list[i].lpos;
                if (removeFlag == false && list[i].GetMemberId() == member_id)
                {
                    removeFlag = true;
                    removeIndex = i;
                    prev = list[i].lpos;
                }
                else if (removeFlag == true && i > 0)
                {
                    list[i].lpos = prev;
                    prev = list[i].from;
                }
            }
            FriendUserInfoColumn removeColumn = null;
            if (removeIndex >= 0)
            {
                removeColumn = list[removeIndex];
                list.RemoveAt(removeIndex);

                // The removed row fades out over 65% of addMoveDuration and is destroyed when the
                // fade completes.
                removeColumn.Fade(0f, addMoveDuration * 0.65f, 0f, () =>
                    {
                        Destroy(removeColumn.gameObject);
                    });
                // The row is inactive while the scroll bars are recomputed below, then reactivated
                // further down.
                removeColumn.Deactivate();
            }

            if (bottomSpacer != null)
            {
                // The bottom spacer moves up one row step to follow the shorter list.
                bottomSpacer.ly += baseColumn.GetHeight() + columnMargin;
            }

            scrollView.UpdateScrollbars(true);
            bool move = scrollView.shouldMoveVertically;
            Debug.Log("shouldMove = " + move);
            foreach (var column in list)
            {
                // Only rows whose slot changed are animated from their old position to their new
                // one.
                if (column.from != column.lpos)
                {
                    column.Move(column.from, column.lpos, addMoveDuration, 0);
                }
            }

            if (removeColumn != null)
            {
                removeColumn.Activate();
            }

            float value = 0;
            // Tweens the scroll bar to the top. When the tween finishes, RemoveScrollFinish is
            // invoked by name after 0.1 seconds, so the string must match the method name.
            TweenScrollValue tween = TweenScrollValue.Begin(scrollBar.gameObject, value, addScrollViewDuration);
            EventDelegate.Set(tween.onFinished, LambdaCallback.Create(tween.gameObject, () =>
                {
                    Invoke("RemoveScrollFinish", 0.1f);
                }, true).Exec);

            // Once no friends remain, the scroll bar fades out and the no-friends message fades
            // in.
            if (friendList.list.Count == 0)
            {
                scrollBarRoot.Fade(0f, 0.2f, 0f, null);
                noFriendInfo.Fade(1f, 0.2f, 0f, null);
            }
        }

        private void RemoveScrollFinish()
        {
            Debug.Log("RemoveScrollFinish");
            scrollView.Scroll(0);
            scrollView.RestrictWithinBounds(true, false, true);
            scrollView.Press(true);
        }

        private void Update()
        {
        }
    }
}
