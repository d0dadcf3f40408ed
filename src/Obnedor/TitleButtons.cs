/*
 * Handles the title scene's side buttons. On start it shows the new-present badge from the saved
 * status's NewList flag, and each click handler opens its popup through PopupUtil.CreatePopup with
 * both flags true. The present handler hides the badge before opening the list. The inquiry
 * handler either opens the help page or first requests an inquiry code. The debug handler opens
 * the debug tool directly only on one specific app version, and otherwise only after the player
 * confirms a two-button popup.
 */
using System;
using UnityEngine;
using Obnedor;


namespace Obnedor
{
	/// <summary>
	/// タイトルシーン内のボタンクラス
	/// </summary>
	public class TitleButtons : MonoBehaviour
	{
		/// <summary>
		/// プレゼントが新しいものか表す画像
		/// </summary>
		[SerializeField]
		private GameObject newPresentIcon;

		/// <summary>
		/// ハンドオーバー矢印
		/// </summary>
		[SerializeField]
		private GameObject helpArrow;

		/// <summary>
		/// デバッグ機能呼び出しボタン
		/// </summary>
		[SerializeField]
		private GameObject debugToolButton;

		private static Action bcn;

		// Use this for initialization
		void Start()
		{
			ShanghaiStatus shStatus = UserDataUtil.GetShanghaiStatus();
			this.newPresentIcon.SetActive(shStatus.NewList);
		}


		#region ボタン

		/// <summary>
		/// 友達招待が押されたときのポップアップ
		/// </summary>
		private void OnClickInviteFriendButton()
		{
			PopupUtil.CreatePopup<InviteFriendPopup>(true, true);
		}

		/// <summary>
		/// ボタンが押されたときの処理
		/// </summary>
		private void OnClickHandOverButton()
		{
			PopupUtil.CreatePopup<HandOverPopup>(true, true);
		}

		
		/// <summary>
		/// プレゼントを呼び出した時の処理
		/// </summary>
		public void OnClickPresentButton()
		{
			newPresentIcon.SetActive(false);
			PopupUtil.CreatePopup<PresentListPopup>(true, true);
		}

		/// <summary>
		/// サポートボタンが押されたときの処理
		/// </summary>
		private void OnClickInquiryButton()
		{
			CommonManager commonManager = CommonManager.GetInstance();
			// The help page opens directly when communication is switched off in the debug tool or
			// an inquiry code is already held; only with communication on and no code does it send
			// a request for a code instead.
			if (!Renvotor.DebugTool.IS_COMMUNICATION || !string.IsNullOrEmpty(commonManager.UserInquiryCode))
			{
				OpenWebPage.Help(commonManager.UserInquiryCode);
			}
			else
			{
				CommunicationUtil.SendUserInquirycode();
			}
		}

		/// <summary>
		/// デバッグボタンが押されたときの処理
		/// </summary>
		private void OnClickDebugToolButton()
		{
			if (ApplicationInfo.AppVersion == "2.0.1")
			{
				PopupUtil.CreatePopup<DebugToolPopup>(true, true);
			}
			else
			{
				// ローカルチェックの時だけ確認ポップアップを出します
				OpenConfirmDebugPopup();
			}
		}


		/// <summary>
		/// ハンドオーバー時に矢印を表示する処理
		/// </summary>
		public void ShowHelpArrow()
		{
		}

		#endregion

		#region ポップアップ
		/// <summary>
		/// デバッグボタンが押されたときのポップアップ
		/// </summary>
		private void OpenConfirmDebugPopup()
		{
			SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
			popup.Title = "デバッグ確認";
			popup.Body = "現在、dev環境(ver2.0.1)以外で\n動作している状態です。そのまま\n続行しますか？";
			// OKボタンが押されたとき
			popup.OnLeftButtonCloseFinish = () =>
			{
				PopupUtil.CreatePopup<DebugToolPopup>(true, true);
				return;
			};
		}
		#endregion
	}
}
