/*
 * Runs an endless event mode in which each round is one prefecture board, cleared rounds add to a
 * running total score, and the run ends only through GameOver. Start either resumes the saved run
 * from the data manager's continue JSON or resets to round 0, then opens the prefecture popup,
 * whose challenge button leads to NewStage. Each cleared board goes through OnBoardCleared, which
 * adds the score, moves Round on, may award a free item, prepares the next round's stage data and
 * saves the run. After GameOver, OpenGameOverPopup sends the final score and then the ranking,
 * retrying on failure, and opens the result popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obnedor.UniLib;
using ShanghaiLib;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// ブラックホール無限（回廊）のシーン管理.
	/// 1ラウンド1県。クリアごとに次の県へ進み、トータルスコアを積み上げる。
	/// </summary>
	public class Unlimited_ShanghaiSceneManager : EventShanghaiSceneBase
	{
		/// <summary>
		/// 何ラウンドクリアごとにイベントアイテムを1つ得るか
		/// </summary>
		private const int ITEM_ROUND_INTERVAL = 3;

		/// <summary>
		/// 得られるイベントアイテムの順番
		/// </summary>
		private static readonly MainGameOperationButton.ButtonType[] ITEM_ORDER =
		{
			MainGameOperationButton.ButtonType.Shuffle,
			MainGameOperationButton.ButtonType.Undo,
			MainGameOperationButton.ButtonType.Hint,
		};

		[SerializeField]
		private UILabel roundLabel;

		/// <summary>
		/// Shows how many shuffles are left; UpdateButtonLabel fills it after the base class has
		/// updated its own labels.
		/// </summary>
		[SerializeField]
		private UICustomFontLabel shuffleButtonLabel;

		private Event2Data eventData;

		private Event2StatusDataInfinity eventStatus;

		/// <summary>
		/// Built in OnBoardCleared and handed to the stage-clear popup together with the board that
		/// was just cleared.
		/// </summary>
		private BlackholeClearResultData clearResult;

		/// <summary>
		/// Set by AwardItem after each clear, so it is None on any clear that does not earn an
		/// item.
		/// </summary>
		private MainGameOperationButton.ButtonType getItemType = MainGameOperationButton.ButtonType.None;

		/// <summary>
		/// Once set, SaveContinueData writes nothing, so a run that was given up is not saved
		/// again.
		/// </summary>
		private bool isGameOver;

		/// <summary>
		/// この回のクリアラウンド数（0から始まる）
		/// </summary>
		public int Round { get; private set; }

		/// <summary>
		/// 回の始まりの県（PlayerPrefsの続きラウンド、1から始まる）
		/// </summary>
		public int ContinueRound { get; private set; }

		/// <summary>
		/// この回のトータルスコア
		/// </summary>
		public int TotalScore { get; private set; }

		protected override IEnumerator Start()
		{
			Debug.Log("Unlimited_ShanghaiSceneManager.Start()");
			yield return base.StartCoroutine(base.Start());

			EnableTouchBlocker(true);

			InitBoard();
			ShowShanghaiTips(null);

			// Both values come from the scene that opened this one; when no status was handed
			// over, the data manager's infinity status is used instead.
			this.eventData = commonManager.GetNextSceneParam<Event2Data>(NextSceneParamKey.EventData, true);
			this.eventStatus = commonManager.GetNextSceneParam<Event2StatusDataInfinity>(NextSceneParamKey.EventStatus, true);
			// The select popup also hands on an (empty) stage column; the rounds pick their own.
			commonManager.RemoveNextSceneParam(NextSceneParamKey.StageLevelParam);
			if (this.eventStatus == null)
			{
				this.eventStatus = this.dataManager.EventStatus.GetStatusInfinity();
			}

			// Saved run data decides the path: ResumeContinueData restores it, and ResetParam
			// starts a fresh run at round 0.
			if (this.dataManager.ContinueBHJson != null)
			{
				ResumeContinueData();
			}
			else
			{
				ResetParam();
			}

			SetStageLabel(this.Round);
			UpdateButtonLabel();

			yield return StartCoroutine(FadeIn());
			yield return this.LoadModelBG();

			// A resumed run skips the prefecture popup and goes straight back to checking the
			// restored board.
			if (!this.isContinue)
			{
				// In 3D the model's intro animation opens the prefecture popup when it ends.
				if (this.isEnable3d && this.modelBg != null)
				{
					this.modelBg.PlayAnim();
				}
				else
				{
					OpenPrefecturePopup();
				}
			}
			else
			{
				PlayBGM(false);
				CheckStatus();
			}

			EnableTouchBlocker(false);
		}

		public override bool CreateSeltaroView(int rand)
		{
			// The board layout, random seed and stacking all come from the current round's
			// stageData, so stageData must be set before this runs.
			this.datFile = this.stageData.DatFile.bytes;
			this.SeltaroKazu = ShanghaiManager.getSeltaroNumFromDatFile(this.datFile);
			this.sm.SetRandomSeed(rand);

			// When the board cannot be built, false is returned before the score bar or panel is
			// touched; NewStage answers that with the confirm popup.
			if (!LoadNewMat(this.datFile, this.stageData.Set24Rate, this.stageData.StackingCount, true))
			{
				return false;
			}

			this.gcScore.UpdateBar();
			FittingSeltaroPanel.Fitting(this.targetPanel, this.seltaroAreaSize, false, !this.isFit);
			return true;
		}

		/// <summary>
		/// 県を選んだら（挑戦ボタン）新しいラウンドを始める
		/// </summary>
		public override IEnumerator NewStage(Action callback = null)
		{
			EnableTouchBlocker(true);
			// Every round scores from zero; the run's sum is TotalScore.
			UpdateCurrentScore(0);
			// On failure the confirm popup's left button runs NewStage again with the same
			// callback, and closing it any other way leaves the mode through ExitOnTheWay.
			if (!RoundStart(true))
			{
				EnableTouchBlocker(false);
				OpenConfirmCreateSeltaroPopup(() => { StartCoroutine(NewStage(callback)); });
				yield break;
			}

			this.roundTimer.Reset();
			yield return StartCoroutine(ShowSeltaroView(true));

			RefreshFuseHais();
			GetPriorHintData();
			UpdateButtonLabel();
			this.roundTimer.TimerStart(0f, 0f);
			PlayBGM(false);
			EnableTouchBlocker(false);

			if (callback != null) callback();
		}

		protected override void OnPairTaken()
		{
			ClearHint();
			RefreshFuseHais();
			GetPriorHintData();
			UpdateButtonLabel();
			CheckStatus();
		}

		protected override void OpenDeadlockPopup()
		{
			PopupUtil.CreatePopup<BlackholeDeadlockPopup>(true, true);
			base.OpenDeadlockPopup();
		}

		private void TapHidenCollider()
		{
			this.GameOverFadeOut.gameObject.SetActive(true);
			this.HidenCollider.SetActive(false);
			OpenDeadlockPopup();
		}

		/// <summary>
		/// ラウンドクリア：トータルスコアを加算して次の県へ
		/// </summary>
		protected override void OnBoardCleared()
		{
			this.isRoundStarted = false;
			this.isSeltaroSelectable = false;
			this.roundTimer.TimerStop(false);

			// A round always adds at least 1, so the total always grows; for example, with a total
			// of 1200 and a board score of 0, the round counts as 1 and the total becomes 1201.
			int roundScore = Mathf.Max(this.ScoreTotal, 1);
			int prevTotal = this.TotalScore;
			int bestScore = this.eventStatus != null ? this.eventStatus.daily_score : 0;
			this.TotalScore += roundScore;
			STAGE_RANK rank = (STAGE_RANK)ShLib.CheckRank(this.SeltaroKazu, roundScore);

			// Round has not been advanced yet here, so Round + 1 is the number of the round just
			// cleared, counted from 1.
			this.clearResult = new BlackholeClearResultData(this.TotalScore > bestScore, roundScore, bestScore,
				STAGE_RANK.NON, rank, this.Round + 1, prevTotal, this.TotalScore, this.TotalScore > prevTotal);

			// For example, a run that began at ContinueRound 4 and has now cleared 2 rounds saves
			// 6 as the next run's starting prefecture.
			this.Round++;
			// The next run starts at the prefecture this one has reached.
			PlayerPrefsManager.SetContinueEventRound(this.ContinueRound + this.Round);
			AwardItem();

			// The cleared board is kept for the popup because stageData is replaced by the next
			// round's board before the save.
			StageDataColumn cleared = this.stageData;
			this.stageData = CreateRoundStageData(this.Round);
			// isRoundStarted was cleared above, so only the run's counters and score are saved,
			// with no board; resuming from this save returns to the prefecture choice.
			SaveContinueData();

			StartCoroutine(EnableNowLoadingDisplay(true));
			BlackholeStageClearPopup popup = PopupUtil.CreatePopup<BlackholeStageClearPopup>(true, true);
			popup.GameScore(this.clearResult, cleared);

			this.bgmManager.StopBGM(false);
			this.bgmManager.StartBGM(BGMManager.BGMType.ClearStage, false, false);
		}

		/// <summary>
		/// ITEM_ROUND_INTERVAL ラウンドごとにアイテムの無料回数を1つ増やす
		/// </summary>
		private void AwardItem()
		{
			this.getItemType = MainGameOperationButton.ButtonType.None;
			// Round already counts this clear, so items come on clears 3, 6, 9 and so on.
			if (this.Round % ITEM_ROUND_INTERVAL != 0)
			{
				return;
			}

			// Clear 3 gives Shuffle, clear 6 Undo, clear 9 Hint, and clear 12 starts again at
			// Shuffle.
			this.getItemType = ITEM_ORDER[(this.Round / ITEM_ROUND_INTERVAL - 1) % ITEM_ORDER.Length];
			GetCounterData(this.getItemType).AddtionalFree++;
		}

		private GamePlayCounter.CounterData GetCounterData(MainGameOperationButton.ButtonType type)
		{
			switch (type)
			{
				case MainGameOperationButton.ButtonType.Hint:
					return this.Counter.Hint;
				case MainGameOperationButton.ButtonType.Undo:
					return this.Counter.Undo;
				case MainGameOperationButton.ButtonType.Retry:
					return this.Counter.Retry;
				// Any other type, None included, falls through to the shuffle counter.
				default:
					return this.Counter.Shuffle;
			}
		}

		/// <summary>
		/// 直前のラウンドクリアで得たアイテム（なければNone）
		/// </summary>
		public MainGameOperationButton.ButtonType GetItemType()
		{
			return this.getItemType;
		}

		public int GetCurrentItemCount(MainGameOperationButton.ButtonType type)
		{
			return GetCounterData(type).RemainingFree;
		}

		public IEnumerator EnableNowLoadingDisplay(bool enable)
		{
			if (enable)
			{
				ShowNowloading();
			}
			else
			{
				HideNowloading();
			}
			// Yields one frame after switching, so a caller that waits on this coroutine goes on
			// only on the next frame.
			yield return null;
		}

		public void OpenPrefecturePopup()
		{
			PrefecturePopup popup = PopupUtil.CreatePopup<PrefecturePopup>(true, true);
			popup.Init(this, this.Round);
		}

		/// <summary>
		/// 県ポップアップが開いている間：前のラウンドを止めておく
		/// </summary>
		public void SetStatePrefecture()
		{
			this.isRoundStarted = false;
			this.isSeltaroSelectable = false;
			this.IsDeadlocked = false;
			this.roundTimer.TimerStop(false);
			this.GameOverFadeOut.gameObject.SetActive(false);
			SetStageLabel(this.Round);
			UpdateButtonLabel();
		}

		public void SetStageLabel(int round)
		{
			if (this.roundLabel != null)
			{
				// Round counts from 0, so the label shows 1 during the first round.
				this.roundLabel.text = (round + 1).ToString();
			}
		}

		public override void UpdateButtonLabel()
		{
			base.UpdateButtonLabel();
			if (this.shuffleButtonLabel != null)
			{
				this.shuffleButtonLabel.text = FormatRemainingCount(this.Counter.Shuffle);
			}
		}

		/// <summary>
		/// DeadlockPopupのやり直しボタン（SendMessage）
		/// </summary>
		public void UndoLastMinuteGetSeltaroBGM()
		{
			UndoPair();
		}

		/// <summary>
		/// ギブアップ：この回を終える
		/// </summary>
		public void GameOver()
		{
			this.isGameOver = true;
			this.isRoundStarted = false;
			this.isSeltaroSelectable = false;
			this.roundTimer.TimerStop(false);
			// Both the in-memory and the file copy of the saved run are removed, so the next visit
			// starts a fresh run.
			this.dataManager.ContinueBHJson = null;
			this.dataManager.DeleteContinueBHFile();
			this.bgmManager.StopBGM(false);
		}

		/// <summary>
		/// この回のスコアを送ってランキングを取り、待ち時間ポップアップを開く
		/// </summary>
		public void OpenGameOverPopup()
		{
			// is_playing 0 marks the run as ended on the server, together with its final score and
			// the number of rounds cleared.
			var param = new Dictionary<string, object>
			{
				{ "id", this.eventData.id },
				{ "type", this.eventData.type },
				{ "score", this.TotalScore },
				{ "round", this.Round },
				{ "is_playing", 0 },
			};

			this.dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(param), () =>
			{
				this.eventStatus = this.dataManager.EventStatus.GetStatusInfinity();
				SendGameOverRanking();
			}, code =>
			{
				if (code == "4184" || code == "4604")
				{
					// The event is over: back to the mode list, which fetches the new list.
					this.dataManager.EventList.SetNextUpdateDate(commonManager.watch.Now);
					SceneChange("BlackholeSelect");
				}
				else
				{
					// Any other error sends the whole request again, with no limit on attempts.
					OpenGameOverPopup();
				}
			}, true);
		}

		private void SendGameOverRanking()
		{
			Event2RankingSendParam param = new Event2RankingSendParam();
			param.id = this.eventData.id;
			param.type = this.eventData.type;
			param.category = Consts.EVENT_CATEGORY[0];
			param.tense = Consts.EVENT_TENSE[0];

			this.dataManager.SendEvent2Ranking(param, () =>
			{
				// The rank is looked up for the first category and tense, the same pair that was
				// sent, and is kept in PlayerPrefs.
				int rank = this.dataManager.EventRanking.GetInfinityRank(this.ShStatus.MemberId, param.category, param.tense);
				PlayerPrefsManager.SetCurrentRanking(rank);

				FinishSendScoreInfinityPopup popup = PopupUtil.CreatePopup<FinishSendScoreInfinityPopup>(true, true);
				popup.EventData = this.eventData;
				popup.PlayWaitTime = this.eventStatus != null ? this.eventStatus.play_wait_time : 0;
				popup.RankingNumber = rank;
			}, () =>
			{
				// A failed ranking request is sent again without limit; the popup opens only after
				// one succeeds.
				SendGameOverRanking();
			}, true);
		}

		/// <summary>
		/// 回のはじめに戻す（待ち時間短縮後の再挑戦もここから）
		/// </summary>
		public override void ResetParam()
		{
			base.ResetParam();
			this.Round = 0;
			this.TotalScore = 0;
			// A fresh run starts at the prefecture saved by the last run's clears.
			this.ContinueRound = PlayerPrefsManager.GetContinueEventRound();
			this.getItemType = MainGameOperationButton.ButtonType.None;
			this.isGameOver = false;
			this.isContinue = false;
			// The board for round 0 is set here, so it is ready before the prefecture popup leads
			// to NewStage.
			this.stageData = CreateRoundStageData(this.Round);
		}

		private void OnClickUndoButton()
		{
			if (this.isShowPopup || !this.isRoundStarted)
			{
				return;
			}
			UndoLastMinuteGetSeltaroBGM();
		}

		private void OpenConfirmCreateSeltaroPopup(Action callback)
		{
			var popup = PopupUtil.CreatePopup<ConfirmCreateSeltaroPopup>(true, true);
			popup.OnLeftButtonCloseFinish = () => { if (callback != null) callback(); };
			popup.OnCloseFinish = () => { ExitOnTheWay(); };
		}

		/// <summary>
		/// 回の状態を continue_bh に保存する。ラウンド中なら盤面も。
		/// </summary>
		public override void SaveContinueData()
		{
			// A run is saved only while eventData is known, because the saved data is keyed by the
			// event's id and type.
			if (this.isGameOver || this.eventData == null)
			{
				return;
			}

			var dic = new Dictionary<string, object>();
			dic.Add("event_id", this.eventData.id);
			dic.Add("event_type", this.eventData.type);
			dic.Add("round", this.Round);
			dic.Add("continue_round", this.ContinueRound);
			dic.Add("total_score", this.TotalScore);
			dic.Add("hintList", this.hintList);
			dic.Add("hint_num", this.Counter.Hint.Current);
			dic.Add("max_hint", this.Counter.Hint.freeCount);
			dic.Add("undo_num", this.Counter.Undo.Current);
			dic.Add("max_undo", this.Counter.Undo.freeCount);
			dic.Add("shuffle_num", this.Counter.Shuffle.Current);
			dic.Add("max_shuffle", this.Counter.Shuffle.freeCount);

			// The board is stored only during a round; between rounds the saved run holds the
			// counters and score alone.
			if (this.isRoundStarted)
			{
				AddBoardData(dic);
			}

			// The dictionary is normalised for MiniJSON, then the same data is kept in memory and
			// written to the continue file.
			this.dataManager.ContinueBHJson = ShanghaiTools.NormalizeDictionaryForMiniJSON(dic);
			this.dataManager.WriteSaveDataBlackholeContinueData();
		}

		/// <summary>
		/// continue_bh から回を戻す。盤面があればラウンドの途中から、なければ県の選択から。
		/// </summary>
		public override void ResumeContinueData()
		{
			var dict = this.dataManager.ContinueBHJson;
			this.Round = ObnedorTools.ToInt(dict["round"], 0);
			// A missing or unreadable continue_round gives 1, the first prefecture.
			this.ContinueRound = ObnedorTools.ToInt(dict["continue_round"], 1);
			this.TotalScore = ObnedorTools.ToInt(dict["total_score"], 0);
			// The round's stage data is rebuilt before ResumeRound restores the board onto it.
			this.stageData = CreateRoundStageData(this.Round);

			// Saved hints are added to the current hint list as ints.
			foreach (var i in ShanghaiTools.ToList<object>(dict["hintList"]))
			{
				this.hintList.Add(ObnedorTools.ToInt(i, 0));
			}
			this.Counter.Hint.Current = ObnedorTools.ToInt(dict["hint_num"], 0);
			this.Counter.Hint.freeCount = ObnedorTools.ToInt(dict["max_hint"], 0);
			this.Counter.Undo.Current = ObnedorTools.ToInt(dict["undo_num"], 0);
			this.Counter.Undo.freeCount = ObnedorTools.ToInt(dict["max_undo"], 0);
			this.Counter.Shuffle.Current = ObnedorTools.ToInt(dict["shuffle_num"], 0);
			this.Counter.Shuffle.freeCount = ObnedorTools.ToInt(dict["max_shuffle"], 0);

			ResumeRound(dict);
			// The saved data is cleared once read, so it is applied only once per load.
			this.dataManager.ContinueBHJson = null;
		}
	}
}
