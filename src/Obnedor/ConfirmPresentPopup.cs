/*
 * Shows one present's details: title, deadline, message and item line. For a present not yet
 * received, it also shows the owned crystal or crystal piece count before and after receiving it.
 * The present is applied only when the open animation finishes, and that is when the view is
 * built. A present with an unrecognized item id or an unparsable quantity falls back to the
 * text-only confirm view.
 */
using System;
using UnityEngine;

namespace Obnedor
{
    public class ConfirmPresentPopup : SimpleTwoButtonPopup
    {
        [SerializeField]
        UILabel getViewBody;
        [SerializeField]
        UILabel confirmViewBody;
        [SerializeField]
        CrystalView beforeCrystalView;
        [SerializeField]
        CrystalView afterCrystalView;
        [SerializeField]
        CrystalPieceView beforeCrystalPieceView;
        [SerializeField]
        CrystalPieceView afterCrystalPieceView;
        [SerializeField]
        GameObject getView;
        [SerializeField]
        GameObject confirmView;

        PresentList.PresentData present;
        /// <summary>
        /// Until the popup finishes opening, the getter returns null or the previous value, because
        /// the setter only queues the assignment.
        /// </summary>
        public PresentList.PresentData Present
        {
            get
            {
                return present;
            }
            set
            {
                OnOpenFinish = () =>
                {
                    present = value;
                    UpdateView();
                };
            }
        }

        /// <summary>
        /// Must be set before the open animation finishes, since UpdateView reads it then; true
        /// selects the text-only confirm view.
        /// </summary>
        public bool IsReceived
        {
            get; set;
        }

        void UpdateView()
        {
            Title = UserDataUtil.NormalizeGreetingPresentText(Present.subject, dataManager.FriendList);
            if (IsReceived)
            {
                confirmView.SetActive(true);
                confirmViewBody.text = GetFormatBodyText();
            }
            else
            {
                getView.SetActive(true);
                getViewBody.text = GetFormatBodyText();
                UpdateItemView();
            }
        }

        // カウントアップビューにアイテムデータ反映
        void UpdateItemView()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            try
            {
                int quantity = int.Parse(Present.quantity);
                // Item ids 100 and 102 use the crystal views and 101 uses the crystal piece views.
                // Before is the current total minus the quantity: 50 held and 10 received shows
                // 40, then 50.
                if (Present.itemId == "100" || Present.itemId == "102")
                {
                    beforeCrystalView.gameObject.SetActive(true);
                    afterCrystalView.gameObject.SetActive(true);
                    beforeCrystalView.CrystalCount = shanghaiStatus.CrystalCnt - quantity;
                    afterCrystalView.CrystalCount = shanghaiStatus.CrystalCnt;
                }
                else if (Present.itemId == "101")
                {
                    beforeCrystalPieceView.gameObject.SetActive(true);
                    afterCrystalPieceView.gameObject.SetActive(true);
                    beforeCrystalPieceView.CrystalPieceCount = shanghaiStatus.CrystalPieceCnt - quantity;
                    afterCrystalPieceView.CrystalPieceCount = shanghaiStatus.CrystalPieceCnt;
                }
                else
                {
                    // Any other item id swaps the get view for the confirm view, so no before and
                    // after counts appear.
                    getView.SetActive(false);
                    confirmView.SetActive(true);
                    confirmViewBody.text = GetFormatBodyText();
                }
            }
            catch (Exception e)
            {
                // A quantity that is not an integer, such as "3a", ends here with the same
                // text-only view and a log entry.
                getView.SetActive(false);
                confirmView.SetActive(true);
                confirmViewBody.text = GetFormatBodyText();
                DeviceConsole.Log("-SH-:ConfirmPresentPopup::UpdateItemView exception : " + e);
            }
        }

        string GetFormatBodyText()
        {
            string deadlineText = Localization.Get("indefinite");
            // With no end time the deadline reads as indefinite. Otherwise the span from now
            // to the end is rounded up to days: for example 36 hours shows 2 days.
            if (!string.IsNullOrEmpty(Present.endTime))
            {
                DateTime now = DateUtil.Now;
                // endTime is expected as a 14-digit yyyyMMddHHmmss stamp, read with the invariant
                // culture.
                DateTime end = DateUtil.ParseExact(Present.endTime, "yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                TimeSpan diff = end - now;

                deadlineText = string.Format(Localization.Get("remaining_day"), Mathf.Ceil((float)diff.TotalDays));
            }

            try
            {
                int itemId = int.Parse(Present.itemId);

                // Produces the deadline in brackets, the normalized message, and an "item ×
                // quantity" line, separated by blank lines.
                return string.Format("[ {0} ]\n\n{1}\n\n{2} × {3}", deadlineText
                    , UserDataUtil.NormalizeGreetingPresentText(Present.message, dataManager.FriendList)
                    , PresentUtil.GetItemName(int.Parse(Present.itemId)),
                    Present.quantity);
            }
            catch (Exception)
            {
                // When the item id is not an integer, the item line is dropped and only the
                // deadline and message remain.
                return string.Format("[ {0} ]\n\n{1}", deadlineText
                    , UserDataUtil.NormalizeGreetingPresentText(Present.message, dataManager.FriendList));
            }
        }
    }
}
