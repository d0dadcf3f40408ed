/*
 * Popup with links to the terms and privacy pages. After its left button closes it, an error popup
 * appears, and closing that error opens a new TermsCheckPopup that inherits the original close
 * callback. Each OnClose stores the terms check flag as true before it closes.
 */
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 初回起動時に表示するの定型文ポップアップ
	/// </summary>
	public class TermsCheckPopup : SimpleTwoButtonPopup
	{

		/// <summary>
		/// 利用規約を開く
		/// </summary>
		void OnTermsButton()
		{
			OpenWebPage.TermsOfService();
		}

		/// <summary>
		/// プライバシーポリシーを開く
		/// </summary>
		void OnPrivacyPolicy()
		{
			OpenWebPage.PrivacyPolicy();
		}

		/// <summary>
		/// ボタンを押していない場合はエラー
		/// </summary>
		public override void OnClickLeftButton()
		{
			OnLeftButtonCloseFinish = () =>
			{
				SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
				popup.Title = Localization.Get("terms_check_popup_error_title");
				popup.Body = Localization.Get("terms_check_popup_error_body");
				popup.OnCloseFinish = () =>
				{
					TermsCheckPopup termsCheckPopup = PopupUtil.CreatePopup<TermsCheckPopup>(true, true);
					termsCheckPopup.OnCloseFinish = OnCloseFinish;
				};
			};
			base.OnClickLeftButton();
		}

		/// <summary>
		/// キー保存をして、ポップアップを閉じる
		/// </summary>
		public override void OnClose()
		{
			PlayerPrefsManager.SetTermsCheck(true);
			base.OnClose();
		}
	}
}
