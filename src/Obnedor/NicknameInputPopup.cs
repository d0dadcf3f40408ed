/*
 * Lets the player enter a new nickname and sends it to the server. The decide button is enabled
 * only for a name that is not empty, not the localized default and not the current name. Init must
 * run first to set the current name, fill the input and disable the button. A successful send
 * updates the shared status, runs OnChangedFinish once and closes. Error responses either show an
 * error, reset the input for another try, or hide the popup until a resend.
 */
using UnityEngine;
using System;

namespace Obnedor
{
	/// <summary>
	/// ニックネーム変更ポップアップ.
	/// </summary>
	public class NicknameInputPopup : SimplePopup
	{
		[SerializeField]
		private UILabel currentNicknameLabel;
		
		[SerializeField]
		private UIInput newNicknameInput;
		
		[SerializeField]
		private SimpleButton decideButton;
		
		/// <summary>
		/// The name passed to Init, used to reset the input and to reject an unchanged entry.
		/// </summary>
		private string currentNickname;
		
		/// <summary>
		/// The localized no_name text; entering exactly this is rejected.
		/// </summary>
		private string defaultNickname;
		
		/// <summary>
		/// 入力されている新しいニックネーム.
		/// </summary>
		private string newName
		{
			get {
				return newNicknameInput.value;
			}
		}
		
		/// <summary>
		/// ポップアップを閉じるしアニメーションが終了した後に呼び出されるコールバック(変更なしで手動で閉じられた時).
		/// </summary>
		public Action OnNoChangedFinish
		{
			// Write-only: assigning this sets the base OnCloseFinish callback.
			set {
				OnCloseFinish = value;
			}
		}
		
		/// <summary>
		/// 変更に成功して閉じた後に呼び出されるコールバック.
		/// </summary>
		public Action OnChangedFinish { get; set; }
		
		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="currentNickname">現在のニックネーム.</param>
		public void Init(string currentNickname)
		{
			this.currentNickname = currentNickname;
			
			currentNicknameLabel.text = currentNickname;
			
			newNicknameInput.defaultText = currentNickname;
			// The input starts as the current name, which validation rejects, so the button starts
			// disabled to match.
			newNicknameInput.value = currentNickname;
			
			defaultNickname = Localization.Get("no_name");
			
			decideButton.ChangeEnable(false, false);
		}
		
		/// <summary>
		/// リスタート.
		/// </summary>
		public void Restart()
		{
			newNicknameInput.defaultText = currentNickname;
			newNicknameInput.value = currentNickname;
		}
		
		/// <summary>
		/// 値が変更された時の処理.
		/// </summary>
		public void OnChanged()
		{
			// The length limit is applied before validation. The button is toggled only when its
			// state must change: typing a different name enables it, and clearing the input
			// disables it.
			newNicknameInput.value = UserDataUtil.ApplyNicknameLengthLimit(newName);
			
			if (IsValidityNewNickname())
			{
				if (!decideButton.isEnable)
				{
					decideButton.ChangeEnable(true, true);
				}
			}
			else
			{
				if (decideButton.isEnable)
				{
					decideButton.ChangeEnable(false, true);
				}
			}
		}
		
		/// <summary>
		/// 決定時の処理.
		/// </summary>
		public void OnDecide()
		{
			if (IsValidityNewNickname())
			{
				DeviceConsole.Log("Check New Nickname:" + newName);

				MainNickname();
			}
			else
			{
				DeviceConsole.Log("No Validity Nickname:" + newName);
			}
		}
		
		/// <summary>
		/// 入力されている新しいニックネームに有効性があるか.
		/// </summary>
		/// <returns>true:有効. / false:無効.</returns>
		private bool IsValidityNewNickname()
		{
			// For example, an empty string, the no_name text or the unchanged current name return
			// false; any other text returns true.
			if (string.IsNullOrEmpty(newName)
				|| newName.Equals(defaultNickname)
				|| newName.Equals(currentNickname))
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// 送信, main/nicknameの呼び出し.
		/// </summary>
		public void MainNickname()
		{
			Indicator.Show();
				
			// On timeout, the retry resends the same request with whatever name is in the input
			// then.
			Indicator.SetCallback(() => {
				Indicator.OpenTimeOutPopup(true, () => {
					MainNickname();
				});
			});
			
			CommunicationUtil.MainNickname((result) => {
				try
				{
					MainStatus cs = new MainStatus(result);
					ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
					status.SetMainStatus(cs);
					
					if (OnChangedFinish != null)
					{
						OnChangedFinish();
					}
					// Cleared after one call so it cannot run again on a later success.
					OnChangedFinish = null;
					
					OnClose();
				}
				catch (System.ArgumentException exception)
				{
					DeviceConsole.Log("-SH-:Exception " + exception);
					
					// Handling depends on the response code. The first group shows an error with
					// no retry. 4180 hides the popup and shows the mypage_nickname_error_ngword
					// message, then Restart refills the input. 4109 and 5000 hide the popup and
					// resend. Any other code is only logged.
					if (result.responseCode == "3900"
						|| result.responseCode == "4102"
						|| result.responseCode == "4103"
						|| result.responseCode == "4104")
					{
						PopupUtil.CommunicationError(result, false);
					}
					else if (result.responseCode == "4180")
					{
						base.gameObject.SetActive(false);
						
						PopupUtil.CommunicationError(result, false, () => {
							Restart();
							base.gameObject.SetActive(true);
						}, Localization.Get("mypage_nickname_error_ngword"));
					}
					else if (result.responseCode == "4109"
						|| result.responseCode == "5000")
					{
						base.gameObject.SetActive(false);
						
						PopupUtil.CommunicationError(result, true, () => {
							MainNickname();
							base.gameObject.SetActive(true);
						});
					}
				}
				catch (System.Exception)
				{
					// Any other exception hides the popup and offers a resend that reshows it.
					base.gameObject.SetActive(false);
					
					PopupUtil.CommunicationError(result, true, () => {
						MainNickname();
						base.gameObject.SetActive(true);
					});
				}
				
				// The indicator stops after every response, whichever branch ran.
				Indicator.Stop();
				
			}, new System.Collections.Generic.Dictionary<string, object>() {
				{ "name", newName }
			});
		}
	}
}
