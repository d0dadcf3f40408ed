/*
 * Closing this popup opens an InviteFriendInputPopup with the current ShanghaiStatus, and when
 * that input popup closes it runs HandoverCancelBody, which does nothing further.
 */
using Renvotor;
using UnityEngine;

namespace Obnedor
{
    [RequireComponent(typeof(UIWindow))]
    public class InviteFriendPopup : SimplePopup
    {
        private void HandoverCancelBody()
        {
        }

        void OpenInviteFriendInputPopup()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            InviteFriendInputPopup popup = PopupUtil.CreatePopup<InviteFriendInputPopup>(true, true);
            popup.ShanghaiStatus = shanghaiStatus;
            popup.OnCloseFinish = HandoverCancelBody;
        }

        public override void OnClose()
        {
            // This is set before base.OnClose so the input popup opens only after this one has
            // finished closing.
            OnCloseFinish = () =>
            {
                OpenInviteFriendInputPopup();
            };
            base.OnClose();
        }
    }
}
