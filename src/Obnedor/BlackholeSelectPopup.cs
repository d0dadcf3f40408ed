/*
 * Shows the Blackhole event's select popup: a Japan map round, best score, best round, current
 * ranking and the event period, all read from EventStatus and EventDataList at index page. The
 * left button fades the popup out, sets the next scene and sends an event-status request. On
 * success the callback switches the blackhole manager, stores event data and status as next-scene
 * parameters and moves on. On failure it closes this popup and, after an error popup, rebuilds a
 * new one from the same lists and stage data. The ranking and help buttons open their own popups,
 * and isPushStart blocks repeated taps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Renvotor.DebugTool;

namespace Obnedor
{
	public class BlackholeSelectPopup : StageSelectPopup
	{
		[SerializeField]
		private JapanMapView japanMapView; // --> 日本地図ビューのインスタンス
		[SerializeField]
		private UILabel bestRoundLabel;
		[SerializeField]
		private UILabel currentRankingLabel;
		[SerializeField]
		private UILabel periodLabel; // 挑戦期間
		
		public List<EventList.EventData> EventDataList { get; set; }
		public EventStatus EventStatus { get; set; }
		
		/// <summary>
		/// Index into EventDataList and EventStatus.StatusDatas for every lookup in this class;
		/// nothing here assigns it, so it stays 0 and the first entry is always used.
		/// </summary>
		private int page;
		
		/// <summary>
		/// Wraps the stored continue round into 1..51 before the map shows it: 1 gives 1, 51 gives
		/// 51, 52 gives 1 and 103 gives 1. A stored 0 gives 0, because in C# -1 % 51 is -1.
		/// </summary>
		protected override void UpdateView()
		{
			// 日本地図の表示部分を更新
			japanMapView.Round = (PlayerPrefsManager.GetContinueEventRound() - 1) % 51 + 1; // GetContinueEventRoundの値によって、畳み込みを行う。Mod操作するために-1と+１を行う。
			base.UpdateView();
		}
		protected override void UpdateTitle()
		{
			base.UpdateTitle();
			// Assigned after base.UpdateTitle, so the localized blackhole title replaces any title
			// the base class set.
			Title = Localization.Get("blackhole");
		}
		
		protected override void UpdateScore()
		{
			base.UpdateScore();
			// The score, round and ranking labels are filled only when a status is present; the
			// period below is updated in either case.
			if (EventStatus != null)
			{
				string string_ = string.Empty;

				// ハイスコアラベルを表示する
				bestScoreLabel.text = EventStatus.StatusDatas[page].bestScore.ToString();
				
				// 最高ラウンドを表示する
				int bestRound_ = EventStatus.StatusDatas[page].bestRound;
				// A best round of 0 or less is shown as a dash instead of a number.
				if (bestRound_ > 0)
				{
					string_ = bestRound_.ToString();
					bestRoundLabel.text = string_;
				}
				else
				{
					bestRoundLabel.text = "-";
				}
				
				// The stored ranking is read and then reset to 0, so it is shown once; the next
				// UpdateScore shows the out_range text unless a new rank is stored first. For
				// example, a stored 3 gives the ranking_1 text formatted with "3", while 0 or
				// below gives out_range.
				int rank_ = PlayerPrefsManager.GetCurrentRanking();
				PlayerPrefsManager.SetCurrentRanking(0); //ブラックホールはランキング画面を開いたらプレイで来る順位にリセットする
				// 現在のランキング順位を表示する
				string_ = String.Format(Localization.Get("ranking_1"), rank_.ToString());
				if (rank_ <= 0)
				{
					string_ = Localization.Get("out_range");
				}
				currentRankingLabel.text = string_;
			}
			
			//開催期間表示
			UpdatePeriod();
		}

		/// <summary>
		/// Closes through the base class, then turns off both touch blockers of the stage select
		/// scene manager found in the scene.
		/// </summary>
		public override void OnClose()
		{
			base.OnClose();
			StageSelectVer2SceneManager sceneManager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
			sceneManager.EnableLoadResourceTouchBlocker(false);
			sceneManager.EnableTouchBlocker(false);
		}

		/// <summary>
		/// Parses the event's start and end times with the fixed yyyyMMddHHmmss layout and the
		/// invariant culture, then shows them as yyyy/MM/dd under the localized period heading.
		/// Only FormatException is caught, and it empties the label; other exceptions, such as an
		/// index outside EventDataList, pass to the caller.
		/// </summary>
		private void UpdatePeriod()
		{
			try
			{
				DateTime start = DateUtil.ParseExact(EventDataList[page].startTime, 
					"yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
				DateTime end = DateUtil.ParseExact(EventDataList[page].endTime, 
					"yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
				periodLabel.text = string.Format("{0}\n{1} - {2}", Localization.Get("event_period"), start.ToString("yyyy/MM/dd"), end.ToString("yyyy/MM/dd"));
			}
			catch(FormatException e)
			{
				periodLabel.text = string.Empty;
			}
		}
		
		// ///////////////////////////////////////////////////////
		// 左ボタンをクリック
		public override void OnClickLeftButton()
		{
			// Ignores taps while a start or ranking action is in progress; on this start path
			// nothing in this class clears the flag again.
			if (isPushStart)
			{
				return;
			}

			isPushStart = true;
			
			StartCoroutine(FadeOut());
			
			nextScene = "Unlimited_Shanghai";

			// ブラックホールモードに切り替え
			SendEventStatus();
		}

		// /////////////////////////////////////////////////////////////
		// ブラックホールモードに切り替える
		private void ChangeBlackholeMode()
		{
			// Sets the shared blackhole manager's mode value to 2; every success path in
			// SendEventStatus calls this before GoToShanghaiScene.
			CommonManager commonManager = CommonManager.GetInstance();
			BlackHoleManager bhManager = commonManager.bhManager;
			bhManager.BlackHole = 2;
		}

		// ゲーム進行状況を指定したシーンパラメータを設定する
		private void SetSceneParameter(int round)
		{
			// Dictionary.Add throws on a duplicate key, so any earlier EventData entry is removed
			// first. The status entry comes from this popup's own EventStatus, not from the
			// freshly parsed response.
			bool hasEvent = commonManager.nextSceneParm.ContainsKey(NextSceneParamKey.EventData);
			if (hasEvent) {
				commonManager.nextSceneParm.Remove (NextSceneParamKey.EventData);
			}
			commonManager.nextSceneParm.Add(NextSceneParamKey.EventData, EventDataList[page]);
			if (EventStatus != null) {
				commonManager.AddNextSceneParam (NextSceneParamKey.EventStatus, EventStatus.StatusDatas [page], true);
			}
		}

		// ///////////////////////////////////////////////////////
		// ヘルプボタンをクリック
		private void OnClickHelpButton()
		{
			OpenBlackholeHelpPopup();
		}
		
		// ///////////////////////////////////////////////////////
		// ランキングボタンをクリック
		private void OnClickRankingButton()
		{
			// Shares isPushStart with the start button, so ranking and start cannot run together;
			// the ranking popup's close callback clears the flag again.
			if (isPushStart)
			{
				return;
			}

			isPushStart = true;
			
			OpenRankingPopup();
		}
		
		// ランキングポップアップを表示する
		private void OpenRankingPopup()
		{
			RankingPopup rankingPopup = PopupUtil.CreatePopup<RankingPopup>(true, true);
			rankingPopup.EventData = EventDataList[page];
			rankingPopup.OnCloseFinish = () => {
				isPushStart = false;
			};
		}

		// ブラックホールヘルプポップアップを表示する
		private void OpenBlackholeHelpPopup()
		{
			BlackholeHelpPopup popup = PopupUtil.CreatePopup<BlackholeHelpPopup>(true, true);
		}

		// ///////////////////////////////////////////////////////
		// イベント状態を取得する
		private void SendEventStatus()
		{
			// Sends the event id with is_playing set to 1 under the "set" action; when the debug
			// connection type matches this call, CommunicationUtil.isDebug is switched on first.
			Dictionary<string, object> p = new Dictionary<string, object>() { { "id", EventDataList[page].id }, { "is_playing", 1 } };

			if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.BlackholeSelectPopup_SendEventStatus)
			{
				CommunicationUtil.isDebug = true;
			}

			CommunicationUtil.EventStatus((MFRequestData result) => {
				try
				{
					// An ArgumentException from parsing leads to the response-code check below;
					// any other exception in this block goes to the outer handler at the end.
					EventStatus eventStatus = new EventStatus(result);

					ChangeBlackholeMode();
					SetSceneParameter(eventStatus.StatusDatas[page].bestRound);
					
					GoToShanghaiScene();
				}
				catch(ArgumentException e)
				{ // データがない場合通信失敗か判断する
					DeviceConsole.Log("-SH-:Exception " + e);
					
					try
					{
						// Code 2000 proceeds as on success but with round 0. Code 4184 closes this
						// popup and then shows the event-period error, whose button returns to the
						// Title scene. Any other code closes this popup and offers a retry.
						if (result.responseCode == "2000")
						{ // イベントデータを取得する
							ChangeBlackholeMode();
							SetSceneParameter(0);

							GoToShanghaiScene();
						}
						else if (result.responseCode == "4184")
						{
							// イベント期間終了エラー
							OnCloseFinish = () => {
								PopupUtil.CommunicationError(result, false,
									() => {
										SceneBase sceneManager = ShanghaiTools.FindObject<SceneBase>();

										// シーンを切り替える
										sceneManager.SceneChange("Title");
									}, Localization.Get("error_event_period")
								);
							};
							OnClose();
						}
						else
						{
							// 通信失敗してリトライするとき、もとのポップアツプの前面にする
							PopupRoot popupRoot = PopupUtil.GetPopupRoot();
							// ForceFront stays on from here until the rebuilt popup exists, and
							// the retry callback turns it off again.
							popupRoot.ForceFront(true);
							
							OnCloseFinish = () => {
								PopupUtil.CommunicationError(result, false, () => {
								
									BlackholeSelectPopup popup = 
										PopupUtil.CreatePopup<BlackholeSelectPopup>(true, true);
									
									// 作成したポップアツプに必要なパラメータを与える
									popup.EventDataList = this.EventDataList;
									popup.EventStatus = this.EventStatus;
									// The replacement gets the same event list, status and stage
									// data, so it reopens on the same event; its page starts at 0
									// again.
									popup.StageDataColumn = this.data;
									
									popupRoot.ForceFront(false);
								});
							};
							OnClose();
						}
					}
					catch(Exception e0)
					{
						// 通信失敗してリトライするとき、もとのポップアツプの前面にする
						PopupRoot popupRoot = PopupUtil.GetPopupRoot();
						// A failure inside the response-code handling itself takes the same
						// close-and-retry path as an unknown code.
						popupRoot.ForceFront(true);
						
						OnCloseFinish = () => {
							PopupUtil.CommunicationError(result, false, () => {
							
								BlackholeSelectPopup popup = 
									PopupUtil.CreatePopup<BlackholeSelectPopup>(true, true);
								
								// 作成したポップアツプに必要なパラメータを与える
								popup.EventDataList = this.EventDataList;
								popup.EventStatus = this.EventStatus;
								popup.StageDataColumn = this.data;
								
								popupRoot.ForceFront(false);
							});
						};
						OnClose();
						
						DeviceConsole.Log("-SH-:Exception " + e0);
					}
				}
				catch(Exception e1)
				{
					// 通信失敗してリトライするとき、もとのポップアツプの前面にする
					PopupRoot popupRoot = PopupUtil.GetPopupRoot();
					// Any other exception from parsing, mode switching or scene setup ends here
					// and also closes this popup and rebuilds it after the error popup.
					popupRoot.ForceFront(true);
					
					OnCloseFinish = () => {
						PopupUtil.CommunicationError(result, false, () => {
						
							BlackholeSelectPopup popup = 
								PopupUtil.CreatePopup<BlackholeSelectPopup>(true, true);
							
							// 作成したポップアツプに必要なパラメータを与える
							popup.EventDataList = this.EventDataList;
							popup.EventStatus = this.EventStatus;
							popup.StageDataColumn = this.data;
							
							popupRoot.ForceFront(false);
						});
					};
					OnClose();
					
					DeviceConsole.Log("-SH-:Exception " + e1);
				}
				
				// 通信ブロッカーを解除
				isFinishCommunication = true;
				
				// インジケーターを隠す
				if (Indicator.isShow())
				{
					// The communication flag and indicator are reset after every branch above,
					// because no catch rethrows.
					Indicator.Stop();
				}
				
			}, "set", CommunicationUtil.CreateParam(p));
		}
	}
}
