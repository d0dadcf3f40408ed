/*
 * Runs the event mode select screen. Start blocks touch, starts the stage-select tune with a
 * fade-in and fades the scene in, then waits for the event list and every event's status before
 * filling the scroll view and unblocking touch. The list is reused while the watch's time is
 * before its nextUpdate and is fetched again otherwise; statuses are then requested one event at a
 * time, in list order. Trying a mode leads, by event type, to a not-playable popup, a restart
 * confirmation for saved continue data, a wait-shortening popup or the mode's select popup. A
 * failed list request sends the player back.
 */
using System;
using System.Collections;
using Obnedor.UniLib;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// イベントモード（無限・タイムアタック・サバイバル）を選ぶシーン管理.
	/// </summary>
	public class BlackholeSelectSceneManager : SceneBase
	{
		[SerializeField]
		private BlackholeSelectModeScrollView scrollView;

		[SerializeField]
		private GameObject touchBlocker;

		private IEnumerator Start()
		{
			// Touch stays blocked until the scroll view is filled below, so no column can be
			// tapped before its event and status exist.
			EnableTouchBlocker(true);
			commonManager.TouchEffectManager.IsManual = false;
			this.bgmManager.StartBGM(BGMManager.BGMType.StageSelect, true, true);
			// FadeIn runs as its own coroutine, so the fade goes on while the requests are out.
			StartCoroutine(FadeIn());

			bool isFinished = false;
			// The callback may run frames later, once the last status answers; when the list
			// request fails it is never called and OnClickBackButton changes scene instead.
			UpdateEventList(() => { isFinished = true; });
			while (!isFinished)
			{
				yield return null;
			}

			// EventList is now either the reused list or the freshly fetched one.
			this.scrollView.Init(this.dataManager.EventList, OnTry, OnRanking, OnDetail);
			EnableTouchBlocker(false);

			// Back from a result: reopen that mode's popup.
			string showPopup = commonManager.GetNextSceneParam<string>(NextSceneParamKey.BlackholeSelectShowPopup, true);
			// Both keys are read with true here, unlike the back-scene key, which is read with
			// false.
			Event2Data eventData = commonManager.GetNextSceneParam<Event2Data>(NextSceneParamKey.EventData, true);
			if (showPopup != null)
			{
				// Passed event data is used only if its type is the popup's; e.g. showPopup naming
				// time attack with no event data passed looks the event up in the list.
				if (eventData == null || eventData.type != showPopup)
				{
					eventData = this.dataManager.EventList.GetEventData(showPopup);
				}
				// An event type missing from the list opens nothing.
				if (eventData != null)
				{
					OpenSelectPopup(eventData);
				}
			}
		}

		/// <summary>
		/// イベント一覧（更新時刻を過ぎていれば取り直す）と各イベントの状態を取得する
		/// </summary>
		private void UpdateEventList(Action callback)
		{
			var eventList = this.dataManager.EventList;
			// Reuse needs all three: a list, at least one event and a time before nextUpdate; an
			// empty list or a time at or past nextUpdate fetches again.
			if (eventList != null && eventList.list.Count > 0 && commonManager.watch.Now < eventList.nextUpdate)
			{
				// Statuses are asked for again even when the list is reused.
				SendEventStatus(0, callback);
				return;
			}

			this.dataManager.SendEvent2List(() =>
			{
				SendEventStatus(0, callback);
			}, () =>
			{
				// No list: keep an empty one so the popups have something to read, and go back.
				if (this.dataManager.EventList == null)
				{
					// An existing list is kept as it is; only a missing one is replaced by an
					// empty one.
					this.dataManager.SetNewEventList(new Event2List());
				}
				OnClickBackButton();
			});
		}

		private void SendEventStatus(int index, Action callback)
		{
			// The list is read again on each step through the data manager, so the call works on
			// whatever list is stored at that point.
			var list = this.dataManager.EventList.list;
			if (index >= list.Count)
			{
				// Past the last event, or at once for an empty list, the wait in Start ends.
				callback();
				return;
			}

			// An event whose status can't be had still gets its column.
			this.dataManager.SendEvent2Status("get", list[index].GetSendParamForEvent2Status(),
				() => { SendEventStatus(index + 1, callback); },
				code => { SendEventStatus(index + 1, callback); });
		}

		/// <summary>
		/// 「挑戦する」：続きがあれば再開確認、待ち時間中なら短縮、なければ選択ポップアップ
		/// </summary>
		private void OnTry(Event2Data eventData)
		{
			// Types other than the three event names do nothing.
			switch (eventData.type)
			{
				case Consts.EVENT_NAME_INFINITY:
					// The checks go in order: playability first, then saved continue data, then
					// the wait time, so a saved run is offered even while a wait is counting.
					if (!UserDataUtil.IsPlayPossibleBlackholeInfinity())
					{
						NotSelectBlackholePopup notSelect = PopupUtil.CreatePopup<NotSelectBlackholePopup>(true, true);
						notSelect.EventData = eventData;
						notSelect.Init();
					}
					else if (this.dataManager.ContinueBHJson != null)
					{
						ConfirmRestartInfinityPopup restart = PopupUtil.CreatePopup<ConfirmRestartInfinityPopup>(true, true);
						restart.Init(this, eventData);
					}
					else if (commonManager.BlackholePlayWaitTimeCount > 0)
					{
						ShortTimeInfinityPopup shortTime = PopupUtil.CreatePopup<ShortTimeInfinityPopup>(true, true);
						shortTime.Init(this, eventData, this.dataManager.EventStatus.GetStatusInfinity());
						// Leaving the wait popup through its left button opens the select popup.
						shortTime.OnLeftButtonCloseFinish = () => { OpenSelectPopup(eventData); };
					}
					else
					{
						OpenSelectPopup(eventData);
					}
					break;

				case Consts.EVENT_NAME_TIME_ATTACK:
					if (!UserDataUtil.IsPlayPossibleBlackholeTimeAttack())
					{
						NotSelectTimeAttackPopup notSelect = PopupUtil.CreatePopup<NotSelectTimeAttackPopup>(true, true);
						notSelect.EventData = eventData;
						notSelect.Init();
					}
					else if (this.dataManager.ContinueSpeedJson != null)
					{
						OpenRestartTimeAttackPopup(eventData);
					}
					else
					{
						OpenSelectPopup(eventData);
					}
					break;

				case Consts.EVENT_NAME_SURVIVAL:
					// Survival has no playability or wait check; only saved data is looked at.
					if (this.dataManager.ContinueSurvivalJson != null)
					{
						SurvivalConfirmRestartPopup restart = PopupUtil.CreatePopup<SurvivalConfirmRestartPopup>(true, true);
						restart.Init(this, eventData);
					}
					else
					{
						OpenSelectPopup(eventData);
					}
					break;
			}
		}

		/// <summary>
		/// タイムアタックの続き：集計の締めを過ぎた日の続きは捨てて選択へ
		/// </summary>
		private void OpenRestartTimeAttackPopup(Event2Data eventData)
		{
			var json = this.dataManager.ContinueSpeedJson;
			DateTime playDate = DateUtil.Parse(json["play_date"].ToString());
			// The saved run's play date is checked against the list's server date and the watch's
			// current time.
			var status = BlackholeUtil.CheckTimeAttackPlayStatus(playDate, this.dataManager.EventList.serverDate, commonManager.watch.Now, true);
			if (status == BlackholeUtil.TimeAttackPlayStatus.PlayNG)
			{
				// Both the data in memory and its file are cleared, so the outdated run is not
				// offered again.
				this.dataManager.ContinueSpeedJson = null;
				this.dataManager.DeleteContinueSpeedFile();
				OpenSelectPopup(eventData);
				return;
			}

			int[] param = { ObnedorTools.ToInt(json["stage_index"], 0), ObnedorTools.ToInt(json["tiles_num"], 0) };
			ConfirmRestartTimeAttackPopup popup = PopupUtil.CreatePopup<ConfirmRestartTimeAttackPopup>(true, true);
			popup.Init(this, eventData, param);
			// Deleting the run from the confirmation clears it the same way and moves on to the
			// select popup.
			popup.OnContinueDataDeleteFinish = () =>
			{
				this.dataManager.ContinueSpeedJson = null;
				this.dataManager.DeleteContinueSpeedFile();
				OpenSelectPopup(eventData);
			};
		}

		private void OpenSelectPopup(Event2Data eventData)
		{
			switch (eventData.type)
			{
				case Consts.EVENT_NAME_INFINITY:
					PopupUtil.CreatePopup<BlackholeInfinitySelectPopup>(true, true).Init(this, eventData);
					break;
				case Consts.EVENT_NAME_TIME_ATTACK:
					PopupUtil.CreatePopup<BlackholeTimeAttackSelectPopup>(true, true).Init(this, eventData);
					break;
				case Consts.EVENT_NAME_SURVIVAL:
					PopupUtil.CreatePopup<SurvivalSelectPopup>(true, true).Init(this, eventData);
					break;
			}
		}

		private void OnRanking(Event2Data eventData)
		{
			RankingV2Popup popup = PopupUtil.CreatePopup<RankingV2Popup>(true, true);
			if (eventData.type == Consts.EVENT_NAME_TIME_ATTACK)
			{
				// Time attack rankings open on the first tile count of the list.
				popup.InitTimeAttack(eventData.id, Consts.EVENT_TIME_ATTACK_TILES_NUM[0]);
			}
			else
			{
				popup.Init(eventData.id, eventData.type);
			}
		}

		private void OnDetail(Event2Data eventData)
		{
			switch (eventData.type)
			{
				case Consts.EVENT_NAME_INFINITY:
					PopupUtil.CreatePopup<BlackholeInfinityHelpPopup>(true, true);
					break;
				case Consts.EVENT_NAME_TIME_ATTACK:
					PopupUtil.CreatePopup<BlackholeTimeAttackHelpPopup>(true, true);
					break;
				case Consts.EVENT_NAME_SURVIVAL:
					PopupUtil.CreatePopup<SurvivalHelpPopup>(true, true);
					break;
			}
		}

		/// <summary>
		/// 戻る：来たシーン（ステージ選択かタイトル）へ
		/// </summary>
		private void OnClickBackButton()
		{
			// The key is kept, so coming back from a mode still returns to where the player came from.
			string backScene = commonManager.GetNextSceneParam<string>(NextSceneParamKey.BlackholeBackScene, false);
			// Without a stored back scene the player goes to "Title".
			SceneChange(backScene ?? "Title");
		}

		private void EnableTouchBlocker(bool isEnabled)
		{
			if (this.touchBlocker != null)
			{
				this.touchBlocker.SetActive(isEnabled);
			}
		}
	}
}
