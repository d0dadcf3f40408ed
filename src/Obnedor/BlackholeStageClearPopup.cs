/*
 * Handles the Blackhole stage clear popup: after sending the score it hooks the end of the clear
 * animation to CallAnimationFinish and hides the loading display. Closing first checks whether an
 * event item was gained. If so, an item popup shows the count rising before this popup closes.
 * Either way the prefecture popup then opens for the scene's round. A give-up button asks for
 * confirmation and, on its left button, closes this popup and leaves the game, with isPushButton
 * blocking repeated taps throughout.
 */
using System;
using UnityEngine;

namespace Obnedor
{
	public class BlackholeStageClearPopup : StageClearPopup
	{
		[SerializeField]
		private BlackholeStageClearDirection direction;
		
		// 通信処理
		public override void GameScore(ClearResultData clearResult, StageDataColumn stageData)
		{			
			// 通常のゲームスコア送信
			base.GameScore(clearResult, stageData);
			
			// 演出終了時にボタンを有効にする
			direction.FinishAnimationEvent = new Action(CallAnimationFinish);
		
			// ローディングを非表示にする
			Unlimited_ShanghaiSceneManager scene = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();
			StartCoroutine(scene.EnableNowLoadingDisplay(false));
		}
		
		// ギブアップボタンをクリック
		private void OnClickGiveUpButton()
		{
			if(isPushButton)
			{
				return;
			}
			
			isPushButton = true;
			
			
			// ギブアップポップアップを開く
			OpenGiveUpPopup();
		}
		
		/// <summary>
		/// The inner callbacks call base.OnClose directly, because this override returns early
		/// while isPushButton is true, which it is from here on.
		/// </summary>
		public override void OnClose()
		{
			if (isPushButton) {
				return;
			}
			
			isPushButton = true;
			
			Unlimited_ShanghaiSceneManager scene = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();
			MainGameOperationButton.ButtonType type = scene.GetItemType();
			
			if(type != MainGameOperationButton.ButtonType.None)
			{
				OpenGetEventItemPopup(type);
			}
			else
			{
				OnCloseFinish = () => {
					OpenPrefecturePopup();
				};
				base.OnClose();	
			}
		}
		
		// 都道府県ポップアップを開く
		private void OpenPrefecturePopup()
		{
			Unlimited_ShanghaiSceneManager scene = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();
			PrefecturePopup popup = PopupUtil.CreatePopup<PrefecturePopup>(true, true);
			
			popup.Init(scene, scene.Round);
		}
		
		// イベントアイテムを獲得ポップアップを開く
		private void OpenGetEventItemPopup(MainGameOperationButton.ButtonType getItemType)
		{
			Unlimited_ShanghaiSceneManager scene = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();
						
			int currentValue = scene.GetCurrentItemCount(getItemType);
			
			GetEventItemPopup popup = PopupUtil.CreatePopup<GetEventItemPopup>(true, true);
			// Shows the count going from one below the current value up to it; with 3 items held,
			// it shows 2 to 3.
			popup.UpdateView(getItemType, currentValue-1, currentValue);
			
			popup.OnCloseFinish = () => {
				// This popup closes only after the item popup has closed, and the button label is
				// refreshed before the prefecture popup opens.
				OnCloseFinish = () => {
					scene.UpdateButtonLabel();
					OpenPrefecturePopup();
				};
				base.OnClose();			
			};
		}
		
		// ギブアップポップアップを表示する
		private void OpenGiveUpPopup()
		{
			SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
			
			popup.Title = Localization.Get("popup_give_up_title_1");
			popup.Body = Localization.Get("popup_side_story_giveup_body");
			
			popup.OnLeftButtonCloseFinish = () => {
				Unlimited_ShanghaiSceneManager scene = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();
				OnCloseFinish = () => {
					scene.ExitOnTheWay();
				};
				base.OnClose();
			};
			
			// Any close of the confirmation clears isPushButton so the buttons respond again.
			popup.OnCloseFinish = () => {
				isPushButton = false;
			};
		}
	}
}
