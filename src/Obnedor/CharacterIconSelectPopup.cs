/*
 * Lets the player pick one of three character icons: each button handler passes id 1, 2 or 3 to
 * OnSelect, which sets the local base character and closes the popup, then calls OnSelectFinish
 * once the window has finished closing.
 */
using System;
using UnityEngine;

namespace Obnedor
{
	public class CharacterIconSelectPopup : SimplePopup
	{
		public Action OnSelectFinish;
		
		public void Init()
		{
			PopupUtil.CallOnLocalize(gameObject);
		}

		private void OnSelect1()
		{
			OnSelect(1);
		}
		
		private void OnSelect2()
		{
			OnSelect(2);
		}
		
		private void OnSelect3()
		{
			OnSelect(3);
		}
		
		private void OnSelect(int charaId)
		{
			// ローカルのスーパーに設定する
			dataManager.FriendInfo.base_chara = charaId;
			
			// 閉じた後にポップアップの外側に伝達
			if(OnSelectFinish != null)
			{
				// The handler is attached only when a listener exists, and before OnClose, so it
				// fires after the close completes.
				window.onCloseFinish += ((GameObject obj) => {
					OnSelectFinish();
				});
			}

			OnClose();
		}
		
		private void OnQuestions()
		{
			CommunicationUtil.SendUserInquirycode_UserGuide();
		}
	}
}
