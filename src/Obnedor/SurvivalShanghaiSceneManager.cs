/*
 * Runs a survival tower: rounds are played one floor at a time, with Round counting cleared floors
 * and Floor the floors left out of fifteen, while the score accumulates across rounds. Start reads
 * the event data and status from scene parameters, then resumes a saved run or resets, fades in
 * and loads the tower model. BeginGame leads to NewStage. Each taken pair moves the tower's door
 * progress. A board clear advances Round, saves the run and animates to the next floor, or wins at
 * the top. GameWin and GameOver both record the best floor, and SaveContinueData and
 * ResumeContinueData carry an unfinished run between sessions.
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
	/// サバイバル（塔）のシーン管理.
	/// 15階を1ラウンド1階ずつ上がる。スコアは回を通して積み上がる。
	/// </summary>
	public class SurvivalShanghaiSceneManager : EventShanghaiSceneBase
	{
		/// <summary>
		/// 塔の階数。残り階数が0になったら勝ち（最高記録の初期値も15）
		/// </summary>
		private const int MAX_FLOOR = 15;

		/// <summary>
		/// Its id and type go into the saved run, and while it is null SaveContinueData writes
		/// nothing.
		/// </summary>
		private Event2Data eventData;

		/// <summary>
		/// 回を始めた日時（スコア送信用）
		/// </summary>
		private string playDate;

		/// <summary>
		/// Set when the run ends by winning or giving up and cleared by ResetParam; while set,
		/// SaveContinueData writes nothing.
		/// </summary>
		private bool isGameOver;

		/// <summary>
		/// サバイバルのイベント状態（リザルト送信後に更新される）
		/// </summary>
		public Event2StatusDataSurvival eventStatus { get; set; }

		/// <summary>
		/// クリアしたラウンド数（0から始まる）
		/// </summary>
		public int Round { get; private set; }

		/// <summary>
		/// 頂上までの残り階数
		/// </summary>
		private int Floor
		{
			// Round 0 gives 15 floors left; after the fifteenth clear Round is 15 and Floor is 0,
			// which OnBoardCleared treats as the win.
			get { return MAX_FLOOR - this.Round; }
		}

		private ModelBgSurvivalScene tower
		{
			// Null when modelBg is not a tower model or is not loaded, so every tower call below
			// checks for null first.
			get { return this.modelBg as ModelBgSurvivalScene; }
		}

		protected override IEnumerator Start()
		{
			Debug.Log("SurvivalShanghaiSceneManager.Start()");
			yield return base.StartCoroutine(base.Start());

			EnableTouchBlocker(true);

			InitBoard();

			this.eventData = commonManager.GetNextSceneParam<Event2Data>(NextSceneParamKey.EventData, true);
			this.eventStatus = commonManager.GetNextSceneParam<Event2StatusDataSurvival>(NextSceneParamKey.EventStatus, true);
			// Each round's stage is built by CreateRoundStageData instead of from this parameter.
			commonManager.RemoveNextSceneParam(NextSceneParamKey.StageLevelParam);
			// Without a status handed over by the previous scene, the data manager's survival
			// status is used.
			if (this.eventStatus == null)
			{
				this.eventStatus = this.dataManager.EventStatus.GetStatusSurvival();
			}

			// A saved run takes priority over a new one; ResumeContinueData restores Round, score
			// and counters and then drops the saved JSON.
			if (this.dataManager.ContinueSurvivalJson != null)
			{
				ResumeContinueData();
			}
			else
			{
				ResetParam();
			}
			UpdateButtonLabel();

			yield return StartCoroutine(FadeIn());
			// The tower model is placed at the current round here; in 3D it also opens the help.
			yield return this.LoadModelBG();

			// A continued run skips the help popup: music starts and CheckStatus looks at the
			// restored state straight away.
			if (this.isContinue)
			{
				PlayBGM(false);
				CheckStatus();
			}
			else if (!this.isEnable3d)
			{
				// Without 3D, no model load opens the help, so it is opened here.
				OpenSurvivalHelpPopup();
			}

			EnableTouchBlocker(false);
		}

		public override bool CreateSeltaroView(int rand)
		{
			this.datFile = this.stageData.DatFile.bytes;
			this.SeltaroKazu = ShanghaiManager.getSeltaroNumFromDatFile(this.datFile);
			// The seed is set before LoadNewMat, so the round's deal follows rand.
			this.sm.SetRandomSeed(rand);

			// On a failed layout the panel is left unfitted and false is returned.
			if (!LoadNewMat(this.datFile, this.stageData.Set24Rate, this.stageData.StackingCount, true))
			{
				return false;
			}

			FittingSeltaroPanel.Fitting(this.targetPanel, this.seltaroAreaSize, false, !this.isFit);
			return true;
		}

		/// <summary>
		/// 説明ポップアップを開く（閉じるとゲーム開始）
		/// </summary>
		public void OpenSurvivalHelpPopup()
		{
			if (ShanghaiTools.FindObject<SurvivalExplainPopup>() != null)
			{
				return;
			}
			PopupUtil.CreatePopup<SurvivalExplainPopup>(true, true);
		}

		/// <summary>
		/// 説明ポップアップを閉じたら最初のラウンドを始める
		/// </summary>
		public void BeginGame()
		{
			if (this.isRoundStarted)
			{
				return;
			}
			if (this.tower != null)
			{
				// A run resumed between rounds starts on the floor it had reached.
				this.tower.SetSceneState(ModelBgSurvivalScene.SurvivalSceneState.QuickMove, this.Round);
			}
			StartCoroutine(NewStage(null));
		}

		public override IEnumerator NewStage(Action callback = null)
		{
			EnableTouchBlocker(true);
			// The stage is rebuilt from Round on every call, so a retry after a failed deal
			// replays the same floor.
			this.stageData = CreateRoundStageData(this.Round);
			// When the board cannot be made, the popup's left button runs NewStage again with the
			// same callback, and OnCloseFinish calls ExitOnTheWay.
			if (!RoundStart(true))
			{
				EnableTouchBlocker(false);
				var popup = PopupUtil.CreatePopup<ConfirmCreateSeltaroPopup>(true, true);
				popup.OnLeftButtonCloseFinish = () => { StartCoroutine(NewStage(callback)); };
				popup.OnCloseFinish = () => { ExitOnTheWay(); };
				yield break;
			}

			if (this.tower != null)
			{
				this.tower.SetSceneState(ModelBgSurvivalScene.SurvivalSceneState.Idle, this.Round);
			}

			// The timer is reset before the board is shown and started only afterwards, so the
			// reveal is not timed.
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

		/// <summary>
		/// 3D背景の切り替え（説明ポップアップのスイッチ）
		/// </summary>
		public void SetEnable3d(bool enable)
		{
			if (this.gcLoadModelBGBase.Background != null)
			{
				this.gcLoadModelBGBase.Background.gameObject.SetActive(!enable);
			}
			if (this.modelBg != null)
			{
				this.modelBg.gameObject.SetActive(enable);
			}
			else if (enable)
			{
				StartCoroutine(LoadModelBG());
			}
		}

		protected override void OnPairTaken()
		{
			// CheckStatus runs last so it sees the board after the tower, hints and button labels
			// are refreshed.
			ClearHint();
			UpdateTowerProgress();
			RefreshFuseHais();
			GetPriorHintData();
			UpdateButtonLabel();
			CheckStatus();
		}

		/// <summary>
		/// 扉の鍵の進み具合 = 取った牌の割合
		/// </summary>
		private void UpdateTowerProgress()
		{
			// The count check also keeps the division below from dividing by zero before a layout
			// is loaded.
			if (this.tower == null || this.SeltaroKazu <= 0)
			{
				return;
			}
			// The float cast avoids integer division. Example: 144 tiles with 36 still alive gives
			// 1 - 36/144 = 0.75.
			float completion = 1f - (float)this.sm.getAliveSeltaroCount() / this.SeltaroKazu;
			this.tower.SetSceneState(ModelBgSurvivalScene.SurvivalSceneState.Move, this.Round, null, completion);
		}

		protected override void OpenDeadlockPopup()
		{
			PopupUtil.CreatePopup<SurvivalDeadlockPopup>(true, true);
			base.OpenDeadlockPopup();
		}

		private void TapHidenCollider()
		{
			this.GameOverFadeOut.gameObject.SetActive(true);
			this.HidenCollider.SetActive(false);
			OpenDeadlockPopup();
		}

		/// <summary>
		/// ラウンドクリア：1階上がる。頂上に着いたら勝ち。
		/// </summary>
		protected override void OnBoardCleared()
		{
			// Input and the timer stop before Round advances, so the save and tower animations
			// below already use the next round.
			this.isRoundStarted = false;
			this.isSeltaroSelectable = false;
			this.roundTimer.TimerStop(false);
			this.Round++;

			// The fifteenth clear brings Floor to 0 and wins without saving continue data or
			// dealing another board.
			if (this.Floor <= 0)
			{
				GameWin();
				return;
			}

			// This save happens between rounds with isRoundStarted false, so no board is written
			// and a resume starts the next floor.
			SaveContinueData();
			if (this.tower != null)
			{
				// Doors open, the room moves out, then the next floor begins.
				this.tower.SetSceneState(ModelBgSurvivalScene.SurvivalSceneState.Complete, this.Round - 1, () =>
				{
					// The Complete state takes Round - 1, the floor just cleared; MoveOut then
					// takes the new round, and its callback deals the next board.
					this.tower.SetSceneState(ModelBgSurvivalScene.SurvivalSceneState.MoveOut, this.Round, () =>
					{
						StartCoroutine(NewStage(null));
					});
				});
			}
			else
			{
				StartCoroutine(NewStage(null));
			}
		}

		private void GameWin()
		{
			this.isGameOver = true;
			UpdateBestFloor();

			int score = this.ScoreTotal;
			// Without an event status any score counts as a record; otherwise the score must
			// exceed daily_score, so a tie is not new.
			bool isNewRecord = this.eventStatus == null || score > this.eventStatus.daily_score;
			// Reaching the top counts as the best rank.
			int crystal = UserDataUtil.CalcGetCrystalPiece(STAGE_RANK.NONE, STAGE_RANK.S);

			if (this.tower != null)
			{
				this.tower.SetSceneWinState(true);
			}
			this.bgmManager.StopBGM(false);
			this.bgmManager.StartBGM(BGMManager.BGMType.ClearStage, false, false);

			SurvivalWinPopup popup = PopupUtil.CreatePopup<SurvivalWinPopup>(true, true);
			popup.Init(this, this.eventData, score, this.playDate, isNewRecord, crystal);
		}

		private void UpdateBestFloor()
		{
			var playData = this.dataManager.PlayData.Survival;
			// BestFloor holds the fewest floors left, so Min keeps the better one. Example: best 7
			// and a run ending at 9 left keeps 7; a win stores 0.
			playData.BestFloor = Mathf.Min(playData.BestFloor, this.Floor);
			this.dataManager.WriteSaveDataPlayData();
		}

		/// <summary>
		/// ギブアップ：この回を終える
		/// </summary>
		public void GameOver()
		{
			// This opens no popup; OpenGameOverPopup is called separately to show the result.
			this.isGameOver = true;
			this.isRoundStarted = false;
			this.isSeltaroSelectable = false;
			this.roundTimer.TimerStop(false);
			UpdateBestFloor();
			if (this.tower != null)
			{
				this.tower.SetSceneWinState(false);
			}
			this.bgmManager.StopBGM(false);
		}

		/// <summary>
		/// 結果ポップアップ（スコア送信・ランキング・かけら送信はポップアップが行う）
		/// </summary>
		public void OpenGameOverPopup()
		{
			int score = this.ScoreTotal;
			bool isNewRecord = this.eventStatus == null || score > this.eventStatus.daily_score;

			SurvivalGameOverPopup popup = PopupUtil.CreatePopup<SurvivalGameOverPopup>(true, true);
			// Floor here is the number of floors left, not the floors climbed.
			popup.Init(this, this.eventData, this.Floor, this.dataManager.PlayData.Survival.BestFloor, score, isNewRecord);
		}

		public override void ResetParam()
		{
			base.ResetParam();
			this.Round = 0;
			this.isGameOver = false;
			this.isContinue = false;
			this.playDate = commonManager.watch.Now.ToString("yyyy-MM-dd HH:mm:ss");
			UpdateCurrentScore(0);
			this.stageData = CreateRoundStageData(this.Round);
		}

		/// <summary>
		/// 一手戻す。isButton は画面のボタンから（残り回数を見て）か、手詰まりポップアップからか。
		/// </summary>
		public void UndoButton(bool isButton)
		{
			// Screen presses are ignored while a popup shows or between rounds; the deadlock popup
			// passes false to get past this check, since its own popup is showing.
			if (isButton && (this.isShowPopup || !this.isRoundStarted))
			{
				return;
			}
			// After a successful undo, the tower's door progress falls back to match the returned
			// pair.
			if (UndoPair())
			{
				UpdateTowerProgress();
			}
		}

		/// <summary>
		/// DeadlockPopupのやり直しボタン（SendMessage）
		/// </summary>
		public void UndoLastMinuteGetSeltaroBGM()
		{
			UndoButton(false);
		}

		/// <summary>
		/// 回の状態を continue_survival に保存する。ラウンド中なら盤面も。
		/// </summary>
		public override void SaveContinueData()
		{
			if (this.isGameOver || this.eventData == null)
			{
				return;
			}

			var dic = new Dictionary<string, object>();
			dic.Add("event_id", this.eventData.id);
			dic.Add("event_type", this.eventData.type);
			dic.Add("round", this.Round);
			dic.Add("play_date", this.playDate);
			// Example: a ScoreTotal of 5000 with 300 and 200 scored this round saves 4500, which
			// ResumeContinueData restores as the starting score.
			dic.Add("prev_score_total", this.ScoreTotal - this.getScoreHistory.Sum());
			dic.Add("hintList", this.hintList);
			dic.Add("max_hint", this.Counter.Hint.freeCount);
			dic.Add("undo_num", this.Counter.Undo.Current);
			dic.Add("max_undo", this.Counter.Undo.freeCount);
			dic.Add("shuffle_num", this.Counter.Shuffle.Current);
			dic.Add("max_shuffle", this.Counter.Shuffle.freeCount);
			dic.Add("is_deadlocked", this.IsDeadlocked);

			// The board is saved only mid-round; without it a resume starts the floor in Round.
			if (this.isRoundStarted)
			{
				AddBoardData(dic);
			}

			this.dataManager.ContinueSurvivalJson = ShanghaiTools.NormalizeDictionaryForMiniJSON(dic);
			this.dataManager.WriteSaveDataSurvivalContinueData();
		}

		/// <summary>
		/// continue_survival から回を戻す。盤面があればラウンドの途中から、なければ次の階から。
		/// </summary>
		public override void ResumeContinueData()
		{
			var dict = this.dataManager.ContinueSurvivalJson;
			// Missing or bad numbers fall back to 0 through ToInt.
			this.Round = ObnedorTools.ToInt(dict["round"], 0);
			this.playDate = dict["play_date"].ToString();
			// The run's score before this round's pairs.
			UpdateCurrentScore(ObnedorTools.ToInt(dict["prev_score_total"], 0));
			this.stageData = CreateRoundStageData(this.Round);

			foreach (var i in ShanghaiTools.ToList<object>(dict["hintList"]))
			{
				this.hintList.Add(ObnedorTools.ToInt(i, 0));
			}
			// The hints used are counted from the restored list instead of being stored
			// separately.
			this.Counter.Hint.Current = this.hintList.Count;
			this.Counter.Hint.freeCount = ObnedorTools.ToInt(dict["max_hint"], 0);
			this.Counter.Undo.Current = ObnedorTools.ToInt(dict["undo_num"], 0);
			this.Counter.Undo.freeCount = ObnedorTools.ToInt(dict["max_undo"], 0);
			this.Counter.Shuffle.Current = ObnedorTools.ToInt(dict["shuffle_num"], 0);
			this.Counter.Shuffle.freeCount = ObnedorTools.ToInt(dict["max_shuffle"], 0);

			ResumeRound(dict);
			// The in-memory copy is dropped after resuming, so a later Start begins a fresh run
			// unless the run has been saved again.
			this.dataManager.ContinueSurvivalJson = null;
		}
	}
}
