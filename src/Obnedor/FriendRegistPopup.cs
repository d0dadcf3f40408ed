using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 今すぐフレンド申請ポップアップ
	/// Registers a friend by the friend code typed in: friend_list set with the code and status 1
	/// (removal sends -1), then the new member is found in the returned list by that code.
	/// </summary>
	public class FriendRegistPopup : SimpleTwoButtonPopup
	{
		[SerializeField]
		private UIInput friendCodeInput;

		[SerializeField]
		private UILabel myFriendCodeLabel;

		private bool isPushButton;

		/// <summary>
		/// Called with the new friend's member id as soon as the server has registered it.
		/// </summary>
		public Action<int> OnNewMemberResultMemberId { get; set; }

		/// <summary>
		/// Called when the registration-finished popup has closed.
		/// </summary>
		public Action OnNewMemberRegistFinish { get; set; }

		public void Init()
		{
			Title = Localization.Get("mypage_invite_regist_friend_popup_title");
			myFriendCodeLabel.text = dataManager.FriendInfo.friend_code;
			friendCodeInput.value = string.Empty;
		}

		/// <summary>
		/// 登録ボタン. A bad, own or already registered code gets a message and this popup stays open.
		/// </summary>
		public override void OnClickLeftButton()
		{
			if (isPushButton)
			{
				return;
			}

			string code = friendCodeInput.value.Trim();
			if (!UserDataUtil.IsValidityFriendCode(code) || code == dataManager.FriendInfo.friend_code)
			{
				OpenMessagePopup(Localization.Get("friend_regist_popup_body_invalid_code"));
				return;
			}
			FriendList.FriendUserData friend = dataManager.FriendList.GetUserDataByFriendCode(code);
			if (friend != null)
			{
				OpenMessagePopup(string.Format(Localization.Get("mypage_invite_regist_message_already"), UserDataUtil.NormalizeNickname(friend.nickname)));
				return;
			}

			isPushButton = true;
			SendFriendList(code);
		}

		// Closing is blocked while the registration is being sent.
		public override void OnClose()
		{
			if (isPushButton)
			{
				return;
			}
			base.OnClose();
		}

		private void SendFriendList(string code)
		{
			var send = new Dictionary<string, object>();
			send.Add("friend_code", code);
			send.Add("status", 1);

			dataManager.SendFriendList("set", CommunicationUtil.CreateParam(send), () =>
			{
				FriendList.FriendUserData friend = dataManager.FriendList.GetUserDataByFriendCode(code);
				if (friend == null)
				{
					// The server did not add the code to the list.
					isPushButton = false;
					OpenMessagePopup(Localization.Get("friend_regist_popup_body_failed"));
					return;
				}
				if (OnNewMemberResultMemberId != null)
				{
					OnNewMemberResultMemberId(friend.member);
				}
				OnLeftButtonCloseFinish = () => OpenRegistFinishPopup(friend.nickname);
				base.OnClickLeftButton();
			}, (MFResponseCode responseCode) =>
			{
				// SendFriendList has already shown the error.
				isPushButton = false;
			});
		}

		private void OpenMessagePopup(string body)
		{
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
			popup.Title = Localization.Get("mypage_invite_regist_friend_popup_title");
			popup.Body = body;
		}

		private void OpenRegistFinishPopup(string nickname)
		{
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
			popup.Title = Localization.Get("mypage_invite_regist_friend_popup_title");
			popup.Body = string.Format(Localization.Get("mypage_invite_regist_message_finish_regist"), UserDataUtil.NormalizeNickname(nickname));
			popup.OnCloseFinish = OnNewMemberRegistFinish;
		}
	}
}
