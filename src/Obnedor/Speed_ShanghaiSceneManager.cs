/*
 * Runs one time attack board: Start reads the event, status, layout index, tile count and play
 * date left by the previous scene, then either rebuilds a saved board or picks the layout for that
 * tile count and day. NewStage builds the board and starts a count-up timer once the tiles are
 * shown. Each taken pair turns newly free tiles face up and checks the board's state. A deadlock
 * stops the timer and offers a retry on the same layout or a give-up, and a clear converts the
 * time, ranks it against the previous best and opens the result popup. SaveContinueData and
 * ResumeContinueData write and read the unfinished round through dataManager, guarded by isCleared
 * and isRoundStarted.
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
	/// タイムアタックのシーン管理.
	/// その日の配置を1面、クリアまでの時間を競う。
	/// </summary>
	public class Speed_ShanghaiSceneManager : EventShanghaiSceneBase
	{
		/// <summary>
		/// The same pattern writes play_date to the save and to the result popup;
		/// ResumeContinueData parses it back with DateUtil.Parse.
		/// </summary>
		private const string PLAY_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

		[SerializeField]
		private UICustomFontLabel gameTime;

		private Event2Data eventData;

		/// <summary>
		/// 日付ごとの配置番号
		/// </summary>
		private int stageDataIndex;

		/// <summary>
		/// 牌の数（72, 108, 144）
		/// </summary>
		private int tilesNum;

		/// <summary>
		/// The day the layout belongs to; when no date was passed, the watch's current time is
		/// used.
		/// </summary>
		private DateTime playDate;

		/// <summary>
		/// Set on clear or give-up so SaveContinueData stops writing a continue file.
		/// </summary>
		private bool isCleared;

		/// <summary>
		/// この牌数のタイムアタックの状態（リザルト送信後に更新される）
		/// </summary>
		public Event2StatusDataTimeAttack StatusData { get; set; }

		/// <summary>
		/// 牌の数の並び（EVENT_TIME_ATTACK_TILES_NUM）の中の番号
		/// </summary>
		private int tileIndex
		{
			// -1 when tilesNum is not in the list, e.g. when it still holds an index; with the
			// list 72, 108, 144 a count of 108 gives 1.
			get { return Array.IndexOf(Consts.EVENT_TIME_ATTACK_TILES_NUM, this.tilesNum); }
		}

		private GameParameterSpeed gp
		{
			get { return this.gameParameter as GameParameterSpeed; }
		}

		protected override IEnumerator Start()
		{
			Debug.Log("Speed_ShanghaiSceneManager.Start()");
			yield return base.StartCoroutine(base.Start());

			// Touch stays blocked through the whole setup and is lifted at the end, after a
			// resumed board has been redrawn.
			EnableTouchBlocker(true);

			this.hdoList = new List<SeltaroDisplayObject>();
			this.sm = new ShanghaiManager(0);
			this.sm.hint.SetHintSettingData(this.dataManager.HintSettingData);
			commonManager.TouchEffectManager.IsManual = true;
			ShowShanghaiTips(null);

			this.eventData = commonManager.GetNextSceneParam<Event2Data>(NextSceneParamKey.EventData, true);
			this.StatusData = commonManager.GetNextSceneParam<Event2StatusDataTimeAttack>(NextSceneParamKey.EventStatus, true);
			// A missing index falls back to 0 and a missing tile count to the first entry of
			// EVENT_TIME_ATTACK_TILES_NUM.
			this.stageDataIndex = ObnedorTools.ToInt(commonManager.GetNextSceneParam(NextSceneParamKey.SpeedShanghaiStageDataIndex, true), 0);
			this.tilesNum = ObnedorTools.ToInt(commonManager.GetNextSceneParam(NextSceneParamKey.SpeedShanghaiStageDataTilesNum, true), Consts.EVENT_TIME_ATTACK_TILES_NUM[0]);
			object date = commonManager.GetNextSceneParam(NextSceneParamKey.SpeedShanghaiPlayDate, true);
			this.playDate = date is DateTime ? (DateTime)date : commonManager.watch.Now;

			// A saved round takes precedence: ResumeContinueData replaces index, tile count and
			// date from the save and builds the board at once.
			if (this.dataManager.ContinueSpeedJson != null)
			{
				ResumeContinueData();
			}
			else
			{
				SetStageData();
			}
			// A status passed by the caller wins; otherwise the stored one for this tile count is
			// used, which relies on tilesNum already being a count after SetStageData.
			if (this.StatusData == null)
			{
				this.StatusData = this.dataManager.EventStatus.GetStatusTimeAttack(this.tilesNum);
			}

			yield return StartCoroutine(FadeIn());
			// On a fresh start this opens the help popup, whose close calls NewStage.
			yield return this.LoadModelBG();

			// isContinue is set by ResumeContinueData when the saved board was rebuilt; only then
			// are the saved time shown and the state checked here.
			if (this.isContinue)
			{
				RoundTimerOnUpdate(this.roundTimer);
				PlayBGM(false);
				CheckStatus();
			}

			EnableTouchBlocker(false);
		}

		/// <summary>
		/// 牌の数が番号で渡されても数に直してから配置を選ぶ
		/// </summary>
		private void SetStageData()
		{
			// An index passed instead of a count is turned into the count, e.g. 1 becomes 108 with
			// the list 72, 108, 144.
			if (this.tileIndex < 0)
			{
				this.tilesNum = Consts.EVENT_TIME_ATTACK_TILES_NUM[this.tilesNum];
			}
			// The layout is chosen by the tile count's position in the list and the per-day index.
			this.stageData = this.dataManager.GetSpeedSHStageData(this.tileIndex, this.stageDataIndex);
		}

		public override bool CreateSeltaroView(int rand)
		{
			this.datFile = this.stageData.DatFile.bytes;
			this.SeltaroKazu = ShanghaiManager.getSeltaroNumFromDatFile(this.datFile);
			// Seeded before LoadNewMat, so ResumeContinueData can pass the saved seed to rebuild
			// the same round.
			this.sm.SetRandomSeed(rand);

			// On false, NewStage offers a retry or give-up, and ResumeContinueData leaves
			// isContinue false.
			if (!LoadNewMat(this.datFile, this.stageData.Set24Rate, this.stageData.StackingCount, false))
			{
				return false;
			}

			FittingSeltaroPanel.Fitting(this.targetPanel, this.seltaroAreaSize, false, !this.isFit);
			return true;
		}

		protected override void RoundTimerOnUpdate(CountUpTimer2 timer)
		{
			if (this.gameTime != null)
			{
				this.gameTime.text = BlackholeUtil.FormatTimeAttackTime(timer.timeCount);
			}
		}

		public void OpenSpeedHelpPopup()
		{
			// Only one help popup may be open at a time.
			if (ShanghaiTools.FindObject<SpeedHelpPopup>() != null)
			{
				return;
			}
			PopupUtil.CreatePopup<SpeedHelpPopup>(true, true);
		}

		/// <summary>
		/// ヘルプを閉じたら面を作って計測を始める
		/// </summary>
		public override IEnumerator NewStage(Action callback = null)
		{
			EnableTouchBlocker(true);
			UpdateCurrentScore(0);
			// RoundStart(true) builds a new board; on failure the confirm popup either runs the
			// whole NewStage again with the same callback or gives up.
			if (!RoundStart(true))
			{
				EnableTouchBlocker(false);
				var popup = PopupUtil.CreatePopup<ConfirmCreateSeltaroPopup>(true, true);
				popup.OnLeftButtonCloseFinish = () => { StartCoroutine(NewStage(callback)); };
				popup.OnCloseFinish = () => { GiveUp(); };
				yield break;
			}

			// The timer is zeroed and shown before the tiles appear, and starts only after
			// ShowSeltaroView, so the show time is not counted.
			this.roundTimer.Reset();
			RoundTimerOnUpdate(this.roundTimer);
			yield return StartCoroutine(ShowSeltaroView(true));

			RefreshQuestionHais();
			this.roundTimer.TimerStart(0f, 0f);
			PlayBGM(false);
			EnableTouchBlocker(false);

			if (callback != null) callback();
		}

		/// <summary>
		/// 同じ配置でやり直す（リトライポップアップで支払ったあと）
		/// </summary>
		private IEnumerator RetrySame()
		{
			// RoundStart(false) keeps the same layout; every tile's OnQuestionReset runs before
			// RefreshQuestionHais turns the free ones face up.
			RoundStart(false);
			UpdateCurrentScore(0);
			this.hdoList.ForEach(obj => { obj.OnQuestionReset(); });
			RefreshQuestionHais();

			this.roundTimer.Reset();
			RoundTimerOnUpdate(this.roundTimer);
			yield return StartCoroutine(ShowSeltaroView(false));
			this.roundTimer.TimerStart(0f, 0f);
			PlayBGM(false);
		}

		public override void AllActivate()
		{
			// Clears selection and hints on every tile and restores it, then lets the manager
			// recompute which tiles can be taken.
			this.hdoList.ForEach(x => { x.SetSelect(false); x.Respone(); x.isHint = false; });
			this.sm.updateSelectable();
		}

		/// <summary>
		/// 取れる牌になった？牌を表に返す
		/// </summary>
		private void RefreshQuestionHais()
		{
			foreach (var hdo in this.hdoList)
			{
				// Only tiles still on the board and takeable are turned; this runs after each pair
				// and each board rebuild or resume.
				if (hdo.seltaroObject.isAlive && hdo.seltaroObject.isSelectable)
				{
					hdo.OnQuestionFree();
				}
			}
		}

		/// <summary>
		/// 3D背景の切り替え（ヘルプポップアップのスイッチ）
		/// </summary>
		public void SetEnable3d(bool enable)
		{
			var gcSpeed = this.gcLoadModelBGBase as GameControllerLoadModelBGSpeed;
			// The 2D background and the 3D model are shown in turn: true hides the 2D controller
			// and shows the model.
			gcSpeed.BackgroundController.gameObject.SetActive(!enable);
			if (this.modelBg != null)
			{
				this.modelBg.gameObject.SetActive(enable);
			}
			// Load what this view lacks; the help popup it may reopen is already open.
			if (this.modelBg == null || !enable)
			{
				StartCoroutine(LoadModelBG());
			}
		}

		/// <summary>
		/// クリア演出で揺らすもの（3Dならカメラ、2Dなら背景）
		/// </summary>
		public GameObject GetShakedObject()
		{
			return this.gp.ShakedObject;
		}

		protected override void OnPairTaken()
		{
			// Tiles freed by the taken pair are turned before CheckStatus runs.
			RefreshQuestionHais();
			CheckStatus();
		}

		/// <summary>
		/// 手詰まり：リトライ（ハート）するか、あきらめるか
		/// </summary>
		protected override IEnumerator DelayDeadlock()
		{
			EnableTouchBlocker(true);
			this.isSeltaroSelectable = false;
			this.roundTimer.TimerStop(false);
			this.GameOverFadeOut.alpha = 0;
			this.GameOverFadeOut.gameObject.SetActive(true);
			// Fades to alpha 0.5 over 0.9 s; the 1.1 s wait lets it finish before the deadlock
			// music starts.
			TweenAlpha.Begin(this.GameOverFadeOut.gameObject, 0.9f, 0.5f);

			yield return new WaitForSeconds(1.1f);
			this.bgmManager.StopBGM(false);
			this.bgmManager.StartBGM(BGMManager.BGMType.Tezumari, false, false);

			// The popup lifts the touch blocker when it has opened.
			RetryTimeAttackPopup popup = PopupUtil.CreatePopup<RetryTimeAttackPopup>(true, true);
			// Retry keeps the layout through RetrySame; closing the popup gives up.
			popup.OnLeftButtonCloseFinish = () => { StartCoroutine(RetrySame()); };
			popup.OnCloseFinish = () => { GiveUp(); };
		}

		private void GiveUp()
		{
			this.isCleared = true;
			this.isRoundStarted = false;
			// The continue data is dropped in memory and on disk, so this run cannot be resumed,
			// and the select scene reopens the time attack popup.
			this.dataManager.ContinueSpeedJson = null;
			this.dataManager.DeleteContinueSpeedFile();
			commonManager.AddNextSceneParam(NextSceneParamKey.BlackholeSelectShowPopup, "time_attack", true);
			SceneChange("BlackholeSelect");
		}

		/// <summary>
		/// クリア：時間を100分の1秒に直してランクを決め、リザルトへ
		/// </summary>
		protected override void OnBoardCleared()
		{
			this.isCleared = true;
			this.isRoundStarted = false;
			this.isSeltaroSelectable = false;
			this.roundTimer.TimerStop(false);

			int time = BlackholeUtil.ConvertTimeAttackPlayTimeFromGame(this.roundTimer.timeCount);
			// With no status the previous best is int.MaxValue, so a first clear counts as a new
			// best and Mathf.Min yields this time.
			int prevBestTime = this.StatusData != null ? this.StatusData.best_time : int.MaxValue;
			STAGE_RANK prevRank = (STAGE_RANK)BlackholeUtil.GetStageRank(this.tileIndex, prevBestTime);
			STAGE_RANK rank = (STAGE_RANK)BlackholeUtil.GetStageRank(this.tileIndex, time);
			int score = this.ScoreTotal;
			// The shown total is the stored total plus this round's score.
			int totalScore = (this.StatusData != null ? this.StatusData.total_score : 0) + score;
			// Pieces only for the rank steps climbed, as for a stage clear.
			int crystal = UserDataUtil.CalcGetCrystalPiece(prevRank, rank);

			this.bgmManager.StopBGM(false);
			this.bgmManager.StartBGM(BGMManager.BGMType.ClearStage, false, false);

			TimeAttackStageClearResultPopup popup = PopupUtil.CreatePopup<TimeAttackStageClearResultPopup>(true, true);
			popup.Init(this, this.eventData, this.tilesNum, time, Mathf.Min(prevBestTime, time), score, totalScore,
				this.playDate.ToString(PLAY_DATE_FORMAT), rank, time < prevBestTime, crystal);
		}

		/// <summary>
		/// 中断：続きを保存して選択画面へ（タイムアタックの選択ポップアップを開く）
		/// </summary>
		public override void ExitOnTheWay()
		{
			// Set before the base exit so the select scene reopens the time attack popup.
			commonManager.AddNextSceneParam(NextSceneParamKey.BlackholeSelectShowPopup, "time_attack", true);
			base.ExitOnTheWay();
		}

		/// <summary>
		/// 計測中の面を continue_speed に保存する
		/// </summary>
		public override void SaveContinueData()
		{
			// Nothing is saved after a clear or give-up, before the round has started, or without
			// event data.
			if (this.isCleared || !this.isRoundStarted || this.eventData == null)
			{
				return;
			}

			var dic = new Dictionary<string, object>();
			dic.Add("event_id", this.eventData.id);
			dic.Add("event_type", this.eventData.type);
			dic.Add("stage_index", this.stageDataIndex);
			dic.Add("tiles_num", this.tilesNum);
			dic.Add("play_date", this.playDate.ToString(PLAY_DATE_FORMAT));
			dic.Add("is_deadlocked", this.IsDeadlocked);
			// ResumeContinueData also reads random_seed and timer, which this method does not add
			// itself.
			AddBoardData(dic);

			// Normalised for MiniJSON and kept in memory before it is written to file.
			this.dataManager.ContinueSpeedJson = ShanghaiTools.NormalizeDictionaryForMiniJSON(dic);
			this.dataManager.WriteSaveDataSpeedContinueData();
		}

		/// <summary>
		/// continue_speed から面と経過時間を戻す
		/// </summary>
		public override void ResumeContinueData()
		{
			var dict = this.dataManager.ContinueSpeedJson;
			this.stageDataIndex = ObnedorTools.ToInt(dict["stage_index"], 0);
			// A saved index rather than a count is still converted by SetStageData.
			this.tilesNum = ObnedorTools.ToInt(dict["tiles_num"], 0);
			this.playDate = DateUtil.Parse(dict["play_date"].ToString());
			SetStageData();

			this.SaveRandSeed = ObnedorTools.ToInt(dict["random_seed"], 0);
			this.isContinue = CreateSeltaroView(this.SaveRandSeed);
			// The save is consumed once read, whether or not the board could be rebuilt; on
			// failure Start goes on with isContinue false.
			this.dataManager.ContinueSpeedJson = null;
			if (!this.isContinue)
			{
				return;
			}

			ResumeBoard(dict);
			RefreshQuestionHais();
			// The timer resumes from the saved elapsed time instead of zero.
			this.roundTimer.TimerStart(ObnedorTools.ToFloat(dict["timer"]), 0f);
		}
	}
}
