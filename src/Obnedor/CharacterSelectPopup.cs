/*
 * Builds a character selection popup by cloning its template column for ids 1 to 3, centring them
 * in a row and hooking each to the select and profile handlers. Selecting sets the local base
 * character, closes the popup and, once closing finishes, calls OnSelectFinish. While the popup is
 * open the popup root's veil is off, and a close handler turns it back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
	public class CharacterSelectPopup : SimplePopup
	{
		[SerializeField]
		private CharacterSelectPopupCharacterColumn baseColumn;
		
		
		public Action OnSelectFinish; // 選択を終えたら呼ばれる
		
		

		
		// コラム作成に利用する情報
		private List<CharacterSelectPopupCharacterColumn> list = new List<CharacterSelectPopupCharacterColumn>();
		
		public void Init()
		{
			// ベースのサイズを利用する
			int[] charaIds = { 1, 2, 3 };
			
			Vector2 rect = baseColumn.rect;
			
			// The first column starts so that the row is centred on 0: with width 200 and three
			// ids, lx starts at -200 and the columns sit at -200, 0 and 200.
			float lx = -rect.x * (charaIds.Length-1) / 2f;
			foreach(int charaId in charaIds)
			{
				// キャラクターコラムを作成する
				CharacterSelectPopupCharacterColumn column = CreateCharacterColumn(charaId);
				
				// コラムのX座標を右にずらしていく
				column.lx = lx;
				lx += rect.x;
				
				// 作ったコラムを保持しておく
				list.Add(column);
			}
			
			list[list.Count-1].rightLine.gameObject.SetActive(false); // 1番右のキャラクターは、ラインを非表示にする
			baseColumn.Deactivate();
			
			// このポップアップをnetworkErrorの背面にする為に、popupRootの最前面設定を解除する
			commonManager.popupRoot.isVeilActive = false;
			
			// ポップアップが閉じるときに元に戻す設定を追加する
			window = GetComponent<UIWindow>();
			// window is fetched here so that OnSelect can add its own close handler to the same
			// UIWindow; both handlers run after closing.
			window.onCloseFinish += ((GameObject obj) => {
				// popupRootの最前面設定を復活する
				commonManager.popupRoot.isVeilActive = true;
			});
		}
		
		private CharacterSelectPopupCharacterColumn CreateCharacterColumn(int charaId)
		{
			CharacterSelectPopupIconColumn column = 
				baseColumn.gameObject.DuplicateGameObject<CharacterSelectPopupIconColumn>();
			column.Init();
			column.SetIcon(charaId);

			column.onSelect = OnSelect;
			column.onProfiel = OnProfiel;
			
			return column;
		}
		
		private void OnProfiel(int charaId)
		{
			CharacterSelectProfilePopup popup = 
				PopupUtil.CreatePopup<CharacterSelectProfilePopup>();
			// ポップアツプに必要なパラメータを与える
			popup.Init(charaId);
		}
		
		private void OnSelect(int charaId)
		{
			// ローカルのスーパーに設定する
			dataManager.FriendInfo.base_chara = charaId;

			// 閉じた後にポップアップの外側に伝達
			if(OnSelectFinish != null)
			{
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
