/*
 * Runs one play session of a tile-pair matching stage. Start picks the stage from saved continue
 * data, a stage passed in from the previous scene, or DebugStageNum, then loads the background and
 * the board. Taps go through OnSelectSeltaro, which removes matching pairs, pushes them onto
 * undoBuffer and calls CheckStatus to detect a cleared board or a deadlock. Undo, retry and hint
 * actions are gated by counters, crystal-piece payments and rewarded ads, and share the
 * isShowPopup flag and the touch blocker; Update clears that flag once no popup remains.
 * SaveContinueData and ResumeContinueData write and rebuild the round state, and a Mode 2 stage
 * chains several boards from BossDataColumn.
 */
using Obnedor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obnedor.UniLib;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Obnedor
{
	public class ShanghaiSceneManager : ShanghaiSceneBase
	{

		private const int INFINITY_COUNT = 4;
		/// <summary>
		/// Once PlayData.DeadlockGiveUpAndNoUseItemCount reaches this value, OpenDeadlockPopup
		/// shows the undo-and-retry guide instead of the plain deadlock popup.
		/// </summary>
		private const int GUIDE_ITEM_AT_SERIAL_DEADLOCK = 4;
		/// <summary>
		/// Once PlayData.RetryCount reaches this value, TryOpenGuideUnlockItem shows the unlock
		/// guide and sets the count back to 0.
		/// </summary>
		private const int GUIDE_ITEM_AT_RETRY = 6;
		[SerializeField]
		CrystalPieceView crystalPieceView;

		[SerializeField]
		private UISprite titleLogoSprite;

		[SerializeField]
		private UICustomFontLabel gameTime;

		[SerializeField]
		private UISprite unlockButtonSprite;

		[SerializeField]
		private GameObject touchBlocker;

		[SerializeField]
		private MainGameMenu menu;

		[SerializeField]
		private MainGameMenuVisibleController menuController;

		[SerializeField]
		ShanghaiCommonMenuButton commonMenu;

		/// <summary>
		/// Built in ShowStageClearWindow and then handed to the normal or boss clear popup, so it
		/// must be set before either popup calls GameScore.
		/// </summary>
		ClearResultData clearResult;

		[SerializeField]
		private UICustomFontLabel retryButtonLabel;

		[SerializeField]
		private GameObject DrawRankUp;

		[SerializeField]
		private UILabel DrawRankUpLabel;

		[SerializeField]
		private AudioClip[] gameSE;

		[SerializeField]
		private AudioClip selectSeltaroSnd;

		[SerializeField]
		private UITexture fadeTexture;

		[SerializeField]
		private GameObject tips;


		/// <summary>
		/// Stage number used when Start finds neither continue data nor a stage parameter from the
		/// previous scene.
		/// </summary>
		[SerializeField]
		private int DebugStageNum = 1;

		/// <summary>
		/// Set once the background has finished loading. Update then lowers fadeTexture's alpha and
		/// lifts the touch blocker when it reaches zero.
		/// </summary>
		private bool onFadeIn;

		/// <summary>
		/// Number of pairs, taken from the front of AutoPlayListSorted, that
		/// DeleteSeltaroOfGuidePlay removes on each retry. Undo cannot pop the stack below this
		/// many pairs, and the value is saved and restored with the continue data.
		/// </summary>
		private int deletePairSeltaroLengthOfGuidePlay;

		/// <summary>
		/// Running timed-blocker coroutine, kept so that a new EnableTouchBlocker(float) call can
		/// stop it and restart the timer instead of stacking timers.
		/// </summary>
		private Coroutine touchBlockCoroutine;

		/// <summary>
		/// Restored from continue data. When it is true, Start calls RetrySame(false) after
		/// loading, so guide play restarts without counting a retry.
		/// </summary>
		private bool isGuidePlayFromResume;

		/// <summary>
		/// Nonzero when the stage data passed in marks the stage as bought. It is forced to 0 on
		/// hard mode and saved in the continue data.
		/// </summary>
		public int purchased { get; private set; }

		/// <summary>
		/// When true, crystal pieces can pay for undo and retry once the free uses run out. Read
		/// from the scene parameters on a fresh start or from continue data on resume.
		/// </summary>
		public bool UsePiece { get; private set; }

		/// <summary>
		/// Round list for a Mode 2 stage, stored on the shared game parameter. Index BossStageCnt -
		/// 1 is the round being played.
		/// </summary>
		List<StageDataColumn> BossDataColumn { get { return this.gp.BossDataColumn; } set { this.gp.BossDataColumn = value; } }

		/// <summary>
		/// 1-based number of the current boss round, kept on the shared game parameter. It stays 0
		/// for a stage that is not Mode 2.
		/// </summary>
		public int BossStageCnt { get { return this.gp.BossStageCount; } set { this.gp.BossStageCount = value; } }

		//自動取得する牌リストがあり、ヒント操作が可能か判定
		public bool IsExistHelpList
		{
			get { return this.hintList.Count > 0; }
		}

		public MainGameMenu.ButtonType SelectMenu { get; set; }

		/// <summary>
		/// Writes the elapsed time only while the label is active in the hierarchy and enabled, so
		/// a hidden label gets no text updates.
		/// </summary>
		protected override void RoundTimerOnUpdate(CountUpTimer2 timer)
		{
			if (gameTime.gameObject.activeInHierarchy && gameTime.enabled)
			{
				gameTime.text = ShanghaiTools.FormatTime ((int)timer.timeCount);
			}
		}

		/// <summary>
		/// On completion, the final time goes through the same path as each tick.
		/// </summary>
		protected override void RoundTimerOnComplete(CountUpTimer2 timer)
		{
			this.RoundTimerOnUpdate(timer);
		}

		private UITexture BossBgWrapper { get { return this.gcLoadModelBG.BossBgWrapper; } }

		private BossAnimationControl BossAnimation { get { return this.gp.BossAnimation; } set { this.gp.BossAnimation = value; } }

		/// <summary>
		/// The base parameter cast with as. Every boss accessor above reads through it, so it needs
		/// a GameParameterConstellation instance.
		/// </summary>
		private GameParameterConstellation gp { get { return this.gameParameter as GameParameterConstellation; } }

		private GameControllerLoadModelBGConstellation gcLoadModelBG { get { return this.gcLoadModelBGBase as GameControllerLoadModelBGConstellation; } }

		public override ShanghaiLib.HintMode ActiveHintMode
		{
			// The mode depends on retries so far and on tiles removed, counted as twice the undo
			// stack depth because each entry holds a pair; 4 pairs removed pass 8.
			get { return this.sm.hint.GetActiveHintMode(this.Counter.Retry.Current, this.undoBuffer.Count * 2); }
		}

		public override bool IsUnlockStage
		{
			get
			{
				return base.IsUnlockStage;
			}

			// Any assignment makes the hint, undo and retry counters infinite; reading returns the
			// base class's value.
			set
			{
				this.Counter.Hint.IsInfinity = true;
				this.Counter.Undo.IsInfinity = true;
				this.Counter.Retry.IsInfinity = true;
			}
		}

		public override bool IsPossibleUndo
		{
			// Both halves must hold. UndoLastMinuteGetSeltaro checks them separately so it can
			// offer a crystal-piece payment when pairs remain but free undos are gone.
			get { return isPossibleUndoOfBuffer && isPossibleUndoRemaining; }
		}

		private bool isPossibleUndoOfBuffer
		{
			// Pairs pushed by DeleteSeltaroOfGuidePlay sit at the bottom of the stack. With a
			// floor of 3 and 5 entries, two undos remain possible.
			get { return undoBuffer.Count > deletePairSeltaroLengthOfGuidePlay; }
		}

		private bool isPossibleUndoRemaining
		{
			get { return this.Counter.Undo.RemainingFree > 0; }
		}

		private GamePlayData.StagePlayData PlayData
		{
			// Hard and normal modes keep separate retry and deadlock counters, chosen by the
			// current difficulty.
			get { return this.commonManager.IsHard ? this.dataManager.PlayData.ConstellationHard : this.dataManager.PlayData.Constellation; }
		}

		protected override IEnumerator Start()
		{
			Debug.Log("ShanghaiSceneManager.Start()");
			// The base setup must finish before commonManager, dataManager and the timers are used
			// below.
			yield return base.StartCoroutine(base.Start());

			this.commonManager.bhManager.BlackHole = 1;
			// Reset to 0 so that the stage-source branches set it to 1 only for a Mode 2 stage.
			// Resuming may overwrite it from the saved round.
			this.BossStageCnt = 0;

			if (this.debugUI != null)
			{
				this.debugUI.Init();
			}

			// Touches stay blocked until the fade-in driven from Update reaches zero alpha.
			EnableTouchBlocker(true);

			// The auto-play manager calls back into tile selection and retry, and when auto-play
			// ends it returns to stage select through OnEndAutoPlay.
			this.autoPlayManager.Init(this, this.OnSelectSeltaro, this.RetryStage, this.OnEndAutoPlay);

			SerialHintCount = new PlayCounter<int>();
			SerialHintCount.ResetMax();
			ResetSerialHint();

			// Seeds Unity's random generator from the current tick count, truncated to int, so
			// each session gets a different seed.
			var now = new System.DateTime();
			now = System.DateTime.Now;
			UnityEngine.Random.InitState((int)now.Ticks);

			this.hdoList = new List<SeltaroDisplayObject>();
			this.sm = new ShanghaiLib.ShanghaiManager(0);
			this.sm.hint.SetHintSettingData(this.dataManager.HintSettingData);
			this.hintUI.Init(this, this.dataManager.FriendInfo);
			this.titleLogoSprite.spriteName = "common_title_rogo_shanghai_us";
			ShowShanghaiTips(tips);
			SettingTouchEffect();

			bool isPlayedTutorial = PlayerPrefsManager.IsFinishTutorial(PlayerPrefsManager.TutorialType.PlayStage);

			// Until the play-stage tutorial is finished, the unlock setter makes every item
			// counter unlimited.
			if(!isPlayedTutorial)
			{
				IsUnlockStage = true;
			}

			// The stage source is chosen in priority order: continue data, then a stage parameter,
			// then DebugStageNum. The stage parameter is removed after reading so that a later
			// scene does not reuse it.
			if (this.dataManager.ContinueJson != null)
			{
				ResumeContinueData();
				this.isContinue = true;
			}
			else if (this.commonManager.nextSceneParm.ContainsKey(NextSceneParamKey.StageLevelParam))
			{
				this.tips.SetActive(true);
				object obj = this.commonManager.nextSceneParm[NextSceneParamKey.StageLevelParam];
				this.stageData = obj as StageDataColumn;
				this.commonManager.nextSceneParm.Remove(NextSceneParamKey.StageLevelParam);

				// A Mode 2 stage starts at round 1.
				if (this.stageData.Mode == 2)
				{
					this.BossStageCnt = 1;
				}
			}
			else
			{
				this.tips.SetActive(true);
				var list = this.dataManager.GetCurrentZodiacStageDataList(false);
				this.stageData = list.Find(obj => obj.StageNum == this.DebugStageNum);

				if (this.stageData.Mode == 2)
				{
					this.BossStageCnt = 1;
				}
			}

			this.commonManager.SelectStageData = this.stageData;

			var ss = UserDataUtil.GetShanghaiStatus();

			InitGameMenu();

			// The current stage is recorded for the difficulty only when it was cleared before;
			// otherwise -1 is stored.
			if (this.stageData.isCleared)
			{
				ss.SetCurrentStage(this.commonManager.IsHard, this.stageData.StageNum);
			}
			else
			{
				ss.SetCurrentStage (this.commonManager.IsHard, -1);
			}

			// A Mode 2 stage with no round list yet builds one from all entries with the same
			// stage number. It then copies round 1's Set24Rate and StackingCount into both
			// stageData and the shared selected stage. On resume the list is already filled, so
			// this is skipped.
			if (this.stageData.Mode == 2 && this.BossDataColumn.Count == 0)
			{
				this.BossDataColumn = this.CreateBossStageDataList(this.stageData.StageNum);

				if(this.BossDataColumn.Count > 0)
				{
					this.commonManager.SelectStageData.Set24Rate = this.stageData.Set24Rate = this.BossDataColumn[this.BossStageCnt - 1].Set24Rate;
					this.commonManager.SelectStageData.StackingCount = this.stageData.StackingCount = this.BossDataColumn[this.BossStageCnt - 1].StackingCount;
				}
			}
			
			// The background load starts first; StartLoadSeltaro still polls IsFinishLoadModelBg
			// before fading in.
			yield return this.LoadModelBG();
			
			DisableFadeInOutRoot();
			yield return StartLoadSeltaro();
			GetPriorHintData ();
			UpdateButtonLabel ();
			
			// A resumed guide play restarts the board without counting a retry. A normal resume
			// shows the validity icon after half the default wait when it should be shown.
			if(this.isGuidePlayFromResume)
			{
				this.RetrySame(false);
			}
			else if (isContinue && IsShowValidityIcon)
			{
				hintUI.ShowValidityIcon(
					hintUI.DefaultIconShowWaitDuration * 0.5f
				);
			}

			// A fresh start resets the retry count that triggers the unlock guide; a resumed
			// session keeps it.
			if (!this.isContinue)
			{
				this.PlayData.RetryCount = 0;
			}
		}

		private IEnumerator StartLoadSeltaro()
		{
			// On a fresh start, RoundStart(true) lays out a new board. If that fails, a confirm
			// popup lets the player rerun this whole coroutine. On resume, ResumeContinueData has
			// already built the board.
			if (!isContinue)
			{
				bool isSuccess = this.RoundStart(true);
				this.roundTimer.Reset();
				
				if (!isSuccess)
				{
					this.OpenConfirmCreateSeltaroPopup(() => { base.StartCoroutine(StartLoadSeltaro());});
					yield break;
				}

				// A Mode 2 stage with at least one round shows the boss battle description before
				// play.
				bool isBossFirstStage = this.BossDataColumn.Count >= 1 && this.stageData.Mode == 2;
				
				if (isBossFirstStage)
				{
					OpenDescriptionBossBattlePopup();
				}
			}

			// Polls once per frame until the background has finished loading.
			while (!gameParameter.IsFinishLoadModelBg)
			{
				yield return new WaitForSeconds(0.0f);
			}
			
			this.onFadeIn = true;
			
			// With a model background, its animation plays on a fresh start and is skipped on
			// resume. Without one, tiles appear with their intro only on a fresh non-boss start,
			// and without it on resume.
			if (this.modelBg != null)
			{
				if (!this.isContinue)
				{
					this.modelBg.PlayAnim();
				}
				else
				{
					this.modelBg.SkipAnim();
				}
			}
			else if (!this.isContinue)
			{
				if (this.BossStageCnt == 0)
				{
					base.StartCoroutine(base.ShowSeltaroView(true));
				}
			}
			else
			{
				base.StartCoroutine(base.ShowSeltaroView(false));
			}

			
			if(this.stageData != null)
			{
				// The round counter, such as 2/5, shows only for an uncleared rank-up Mode 2
				// stage.
				if (this.stageData.isRankUp && !this.stageData.isCleared && this.stageData.Mode == 2)
				{
					this.DrawRankUp.SetActive (true);
					this.DrawRankUpLabel.text = string.Format ("{0}/{1}", this.BossStageCnt, this.BossDataColumn.Count);
				}
				else
				{
					this.DrawRankUp.SetActive (false);
				}
			}

			this.PlayBGM(false);
			this.gcScore.SetArankLine();
			this.gcScore.UpdateStar();
			
			bool isPlayedTutorial = PlayerPrefsManager.IsFinishTutorial (PlayerPrefsManager.TutorialType.PlayStage);

			if(!isPlayedTutorial)
			{
				var tutorial = this.GetComponent<TutorialMainGame>();
				tutorial.enabled = true;
			}

			// Resuming past round 1 jumps the boss animation to the finished round's 0-based
			// index, the same BossStageCnt - 2 used when rounds change during play.
			if (this.BossStageCnt > 1 && this.stageData.Mode == 2 && this.isContinue)
			{
				this.BossAnimation.GotoPlayAt (this.BossStageCnt - 2);
			}

			// The UsePiece and StageData scene parameters are read once and removed.
			if (this.commonManager.nextSceneParm.ContainsKey(NextSceneParamKey.UsePiece))
			{
				this.UsePiece = (bool)this.commonManager.nextSceneParm[NextSceneParamKey.UsePiece];
				this.commonManager.nextSceneParm.Remove(NextSceneParamKey.UsePiece);
			}

			if(this.commonManager.nextSceneParm.ContainsKey(NextSceneParamKey.StageData))
			{
				var data = (StageInfo.StageData)this.commonManager.nextSceneParm[NextSceneParamKey.StageData];

				// Free play is the difficulty's free flag OR'd with purchased. Since purchased is
				// 0 on hard mode, only freePlayHard counts there. For example, freePlay 0 with
				// purchased 1 gives 1, which unlocks unlimited items and refreshes the labels.
				this.purchased = this.commonManager.IsHard ? 0:  data.purchased;
				int freeplay = this.commonManager.IsHard ? data.freePlayHard : data.freePlay;
				var isFreePlay = freeplay | this.purchased;

				if(isFreePlay == 1)
				{
					this.IsUnlockStage = true;
					this.UpdateButtonLabel();
				}

				this.commonManager.nextSceneParm.Remove(NextSceneParamKey.StageData);
			}
			
			if(UsePiece)
			{
				this.crystalPieceView.gameObject.SetActive(true);
				UpdateCrystalPieceView ();
			}

			InitGameMenu();
		}

		private void InitGameMenu()
		{
		}

		/// <summary>
		/// Copies the stored crystal-piece count into the view. Called on start and after each
		/// payment reply.
		/// </summary>
		public void UpdateCrystalPieceView()
		{
			ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus ();
			this.crystalPieceView.CrystalPieceCount = ss.CrystalPieceCnt;
		}

		/// <summary>
		/// Destroys the shared fade veil and hides the common fade root, leaving this scene's
		/// fadeTexture to handle the fade-in.
		/// </summary>
		private void DisableFadeInOutRoot()
		{
			if(commonManager.fadeVeil != null)
			{
				Destroy(commonManager.fadeVeil.gameObject);
			}
			commonManager.fadeInOutRoot.SetActive (false);
		}

		private void SettingTouchEffect()
		{
			TouchEffectManager touchManager = commonManager.TouchEffectManager;
			// Puts touch effects under manual control for this scene.
			touchManager.IsManual = true;
		}

		/// <summary>
		/// Builds the board from the stage's dat file using the given seed, so resuming with the
		/// saved seed rebuilds the same layout. Without stageData it reuses the previous datFile
		/// with rate 0 and stacking 0. Returns false when LoadNewMat cannot place the tiles,
		/// leaving the score bar and fitting untouched.
		/// </summary>
		public override bool CreateSeltaroView (int rand)
		{
			int stackingCount = 0;
			float rate = 0.0f;

			if (this.stageData != null)
			{
				stackingCount = this.stageData.StackingCount;
				rate = this.stageData.Set24Rate;

				this.datFile = this.stageData.DatFile.bytes;
				this.SeltaroKazu = ShanghaiLib.ShanghaiManager.getSeltaroNumFromDatFile(this.stageData.DatFile.bytes);
			}
			this.sm.SetRandomSeed(rand);
			bool success = LoadNewMat (this.datFile, rate, stackingCount, true);

			if (!success)
			{
				return false;
			}

			this.gcScore.UpdateBar();
			this.gcScore.UpdateStar();
			FittingSeltaroPanel.Fitting (this.targetPanel, this.seltaroAreaSize, false, !this.isFit);
			return true;
		}

		public void StartAutoPlayFromGiveUpPopup()
		{
			// Tile count that the auto-play manager asks for with the one-of-four play type.
			int autoPlaySeltaroCount = this.autoPlayManager.GetPlayCount(AutoPlayManager.PlayType.OneOfFour);

			// autoPlaySeltaroCount counts tiles and SerialHintCount.Max counts pairs. For example,
			// with a play count of 10 and Max 3, 6 is not greater than 10, so the count stays 10
			// and Max becomes 5.
			if(SerialHintCount.Max * 2 > autoPlaySeltaroCount)
			{
				autoPlaySeltaroCount = SerialHintCount.Max * 2;
			}

			// Halving turns tiles back into pairs, with integer division: a count of 11 gives a
			// Max of 5.
			SerialHintCount.Max = autoPlaySeltaroCount / 2;
			// These pairs are removed again by DeleteSeltaroOfGuidePlay on every retry.
			deletePairSeltaroLengthOfGuidePlay = SerialHintCount.Max;
			SerialHintCount.ResetMax();
			ResetSerialHint();
			
			// Starts auto-play over that many tiles, with no completion callback passed here.
			this.autoPlayManager.StartAutoPlay(autoPlaySeltaroCount, null);
		}

		/// <summary>
		/// When auto-play ends, the scene goes back to stage select, which saves play data on the
		/// way.
		/// </summary>
		private void OnEndAutoPlay()
		{
			GotoStageSelect();
		}

		/// <summary>
		/// When at most one auto-play has been used, a popup is shown, priced from the board's tile
		/// count and showing progress as a percentage. Its left button stops auto-play and hands
		/// control back; any other close resumes auto-play. Later pauses resume without asking.
		/// </summary>
		private void OnPauseFromAutoPlay()
		{		
			int autoPlayCount = this.autoPlayManager.autoPlayCount;

			if(autoPlayCount <= 1)
			{
				var popup = PopupUtil.CreatePopup<RetryFromAutoPlayPopup>(true, true);
				int[] crystalList = UserDataUtil.CalcNecessaryCrystalOfRetryFromAutoPlay(this.sm.getSeltaroCount(), this.commonManager.IsHard);
				popup.Init(crystalList[0], crystalList[1], this.autoPlayManager.GetCurrentPlayAmount() * 100.0f);

				popup.OnLeftButtonCloseFinish = () => { this.StopAutoPlayAndGameResume(); };
				popup.OnCloseFinish = () => { this.autoPlayManager.ResumeAutoPlay();};
			}
			else
			{
				this.autoPlayManager.ResumeAutoPlay();
			}
		}

		/// <summary>
		/// Hands control back to the player. Tiles leave auto-play mode, the early-play
		/// highlighting and guide UI are reset, and the labels refresh.
		/// </summary>
		private void StopAutoPlayAndGameResume()
		{
			this.autoPlayManager.StopAutoPlayAndGameResume();
			this.hdoList.ForEach(obj => { obj.SetAutoplay(false); });
			ShowGettableHais();
			this.hintUI.EndGuidePlay();
			this.UpdateButtonLabel();
		}

		private void StartGuidePlay()
		{
			// Does nothing while full auto-play runs.
			if(this.autoPlayManager.isAutoplay)
			{
				return;
			}
			
			// Guide play covers the serial-hint pairs plus the floor pairs, doubled into tiles; a
			// Max of 3 and a floor of 2 give 10 tiles. One zero is then appended to hintList for
			// each of the Max pairs.
			this.autoPlayManager.StartGuidePlay((SerialHintCount.Max + deletePairSeltaroLengthOfGuidePlay) * 2, StopAutoPlayAndGameResume);

			for(int i = 0; i < SerialHintCount.Max; i++)
			{
				hintList.Add(0);
			}
		}

		/// <summary>
		/// Replays the floor pairs from the front of AutoPlayListSorted, two tiles per pair, and
		/// pushes each pair onto undoBuffer so that the undo floor counts them. It is skipped
		/// during full auto-play or when the floor is 0 or less.
		/// </summary>
		private void DeleteSeltaroOfGuidePlay()
		{
			if (this.autoPlayManager.isAutoplay)
			{
				return;
			}


			if (this.deletePairSeltaroLengthOfGuidePlay <= 0)
			{
				return;
			}

			// Hints are cleared and recomputed after every pair. Selectability and the panel are
			// updated only once, after the loop.
			for (int i = 0; i < this.deletePairSeltaroLengthOfGuidePlay; i++)
			{
				var seltaro = this.AutoPlayListSorted[i * 2];
				SeltaroDisplayObject hdo1 = this.hdoList.Find(x => seltaro == x.seltaroObject);
				hdo1.Kill(false);

				seltaro = this.AutoPlayListSorted[i * 2 + 1];
				SeltaroDisplayObject hdo2 = this.hdoList.Find(x => seltaro == x.seltaroObject);
				hdo2.Kill(false);

				undoBuffer.Push(new SeltaroDisplayObjectPair(hdo1, hdo2));
				this.ClearHint();
				this.CheckSerialHint();
				this.GetPriorHintData();
				
			}

			this.sm.updateSelectable();
			this.SeltaroPanelUpdate();
		}
		
		public override bool OnSelectSeltaro(SeltaroDisplayObject seltaro)
		{
			// The tap is ignored before the round starts, while selection is locked, or while a
			// popup is open, and false is returned.
			if (isRoundStarted == false || isSeltaroSelectable == false)
			{
				return false;
			}
			
			if (this.isShowPopup)
			{
				return false;
			}

			this.OnAnyUserAction();

			this.OnSelectSeltaroBegin(seltaro);
			
			// The first tap only selects the tile. It then falls through to the end listener at
			// the bottom and returns true.
			if (selectedSeltaroObject == null)
			{
				selectedSeltaroObject = seltaro;
				selectedSeltaroObject.SetSelect(true);
				SEManager manager = commonManager.GetOptionManager<SEManager>();
				manager.PlayOneShot(selectSeltaroSnd);
				selectedSeltaroObject.SelectScalAnimation(scoreRoot, true);
			}
			else{

				SEManager manager = commonManager.GetOptionManager<SEManager>();
				
				var selectedSeltaro = selectedSeltaroObject;
				var seltaro2 = seltaro;
				
				//ペアと同じ場合に消える
				if (selectedSeltaro.seltaroObject.type.ID == seltaro2.seltaroObject.type.ID && selectedSeltaro != seltaro2)
				{
					// The pair goes on the undo stack before it is killed, so each removed pair
					// has a matching entry for undo and for the continue save.
					undoBuffer.Push(new SeltaroDisplayObjectPair(selectedSeltaro, seltaro2));
					seltaro.SetSelect(true);
					selectedSeltaro.Kill(false);
					seltaro2.Kill(false);
					ClearHint();
					CheckSerialHint();
					SeltaroPanelUpdate();
					
					this.hdoList.ForEach(obj => { obj.CheckShadowFlag(); });
					
					// The disappearance pattern picked here also chooses the sound from gameSE by
					// the same index.
					gcSeltaroDisappearanceEffect.CalcPatternIndex();
					gcSeltaroDisappearanceEffect.Show(selectedSeltaro.gameObject);
					gcSeltaroDisappearanceEffect.Show(seltaro2.gameObject);
					manager.PlayOneShot(gameSE[gcSeltaroDisappearanceEffect.CurrentPatternIndex]);

					this.sm.updateSelectable();
					selectedSeltaroObject = null;
					selectedSeltaro.SelectScalAnimation(scoreRoot, false);
					seltaro2.SelectScalAnimation(scoreRoot, false);
					
					
					// The score is computed and pushed for every pair so that undo can pop it,
					// even when it is not shown.
					var mServerScore = gcScore.CalclateAndPushScore(selectedSeltaro.seltaroObject);
					var canAddScore = true;
					
					// In a Mode 2 stage only the last round shows score, and auto-play never does.
					// For example, with 5 rounds at round 3, 5 > 3 keeps the score hidden.
					if (stageData.Mode == 2)
					{
						if (BossDataColumn.Count > BossStageCnt)
						{
							canAddScore = false;
						}
					}
					
					if (this.autoPlayManager.isAutoplay)
					{
						canAddScore = false;
					}
					
					if (canAddScore)
					{
						gcScore.ShowScoreAndUpdateBar(mServerScore, selectedSeltaro, seltaro2);
					}
					
					// The status check runs after removal and may start the clear or the deadlock
					// flow.
					CheckStatus();
					ShowGettableHais();
					OnFreeFuseHais();
					GetPriorHintData();
					UpdateButtonLabel();

					if(IsShowValidityIcon)
					{
						hintUI.ShowValidityIcon(-1.0f);
					}
					else
					{
						hintUI.HideValidityIcon();
					}
					
					OnSelectSeltaroEnd(seltaro);
					
					return true;
				}
				// A different type, or the same tile tapped again, moves the selection to the
				// tapped tile. False is returned because no pair was removed.
				selectedSeltaro.SetSelect(false);
				
				ShowGettableHais();
				seltaro2.SetSelect(true);
				this.selectedSeltaroObject = seltaro;
				selectedSeltaroObject.SelectScalAnimation(scoreRoot, true);
				
				manager.PlayOneShot(selectSeltaroSnd);
				OnSelectSeltaroEnd(seltaro);
				
				return false;
			}
			
			if (onSelectSeltaroEndListener != null)
			{
				onSelectSeltaroEndListener(seltaro);
			}
			
			return true;
		}

		/// <summary>
		/// Keeps the last hint while more than one of its tiles is still alive. Otherwise both hint
		/// records are dropped, unless delete is false.
		/// </summary>
		public void ClearHint(bool delete = true)
		{
			// Clears the hint flag on removed tiles; live hinted tiles keep their flag here.
			foreach (var hdo in hdoList)
			{
				if (!hdo.isHint || hdo.seltaroObject.isAlive == false)
				{
					hdo.isHint = false;
				}
			}

			int alived = 0;

			if (this.lastHintData != null && this.lastHintData.seltaro != null)
			{
				foreach (var seltaro in this.lastHintData.seltaro)
				{
					if (seltaro.isAlive)
					{
						alived++;
					}
				}
			}

			if (alived > 1)
			{
				delete = false;
			}

			var am = this.ActiveHintMode;

			// In beginner mode, when exactly one tile of the last hint is left, every tile's hint
			// flag is cleared.
			if (am == ShanghaiLib.HintMode.BEGINNER && alived == 1)
			{
				foreach (var hdo in hdoList)
				{
					hdo.isHint = false;
				}
			}

			if (delete)
			{
				lastHintData = null;
				priorHintData = null;
			}
		}

		/// <summary>
		/// Runs the same tile pass as ClearHint but always drops both hint records; undo uses this
		/// before recomputing the hint.
		/// </summary>
		public void ClearHintForce()
		{
			foreach (var hdo in hdoList)
			{
				if (!hdo.isHint || hdo.seltaroObject.isAlive == false)
				{
					hdo.isHint = false;
				}
			}
			lastHintData = null;
			priorHintData = null;
		}	
		
		/// <summary>
		/// A tap outside the tiles cancels the current selection. It is ignored during auto-play.
		/// </summary>
		public void OutSideClick()
		{
			if(this.autoPlayManager.isAutoplay)
			{
				return;
			}

			this.OnAnyUserAction();

			if (selectedSeltaroObject != null)
			{
				ResetSelectSeltaro();
			}
			ShowGettableHais();
		}

		private void ResetSelectSeltaro()
		{
			selectedSeltaroObject.SetSelect(false);
			selectedSeltaroObject = null;
		}

		private void OnClickOutSideArray()
		{
			this.OnAnyUserAction();
			ShowGettableHais();
		}
		
		/// <summary>
		/// Brings every tile back deselected, respawned, at unit scale and without a hint, then
		/// recomputes which tiles are free.
		/// </summary>
		public override void AllActivate()
		{
			hdoList.ForEach(x => { x.SetSelect(false); x.Respone(); x.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f); x.isHint = false; });
			sm.updateSelectable();
		}
		
		/// <summary>
		/// An empty board clears the stage unless the auto-play manager handles the clear
		/// (OnStageClear returns true).
		/// </summary>
		private void CheckStatus()
		{
			if (sm.getAliveSeltaroCount() <= 0)
			{
				if (this.autoPlayManager.OnStageClear())
				{
					return;
				}

				isRoundStarted = false;
				ShowStageClearWindow();
				return;
			}
			
			// A deadlock is declared when at most one tile is selectable or when all selectable
			// tiles have distinct type IDs. For example, IDs 1, 2, 3, 4 give a set of 4, which is
			// at least 4, so no pair exists.
			var list = sm.getSelectableSeltaroList(true);
			var isDeadlock = false;
			
			if (list.Length <= 1)
			{
				isDeadlock = true;
			}
			else
			{
				var map = new HashSet<uint>();
				foreach (var seltaro in list)
				{
					map.Add(seltaro.type.ID);
				}
				
				if (map.Count >= list.Length)
				{
					isDeadlock = true;
				}
			}
			
			if (isDeadlock)
			{
				this.IsDeadlocked = true;
				StartCoroutine(DelayStageRetry());
				return;
			}
		}

		/// <summary>
		/// Locks input, fades the game-over overlay to 0.9 over 0.5 seconds, waits 1.1 seconds,
		/// then opens the deadlock flow and unlocks input.
		/// </summary>
		private IEnumerator DelayStageRetry()
		{
			EnableTouchBlocker(true);
			isSeltaroSelectable = false;
			GameOverFadeOut.alpha = 0;
			GameOverFadeOut.gameObject.SetActive(true);
			TweenAlpha.Begin(GameOverFadeOut.gameObject, 0.9f, 0.5f);

			yield return new WaitForSeconds(1.1f);
			ShowStageRetryWindow();
			EnableTouchBlocker(false);
		}

		public void ShowGettableHais()
		{
			if (this.autoPlayManager.isAutoplay)
			{
				return;
			}

			var ss = UserDataUtil.GetShanghaiStatus();
			// Runs only in normal mode in area MOUSE at stage 5 or below. It marks every tile as
			// not gettable, then clears that mark on selectable tiles.
			bool isFirstPlay = (this.commonManager.IsHard ? ss.CurrentAreaHard : ss.CurrentArea) == SELECTED_AREA.MOUSE && this.stageData.StageNum <= 5;

			if (!isFirstPlay || this.commonManager.IsHard)
			{
				return;
			}

			hdoList.ForEach(obj => { obj.isDontGet = true; });
			hdoList.ForEach(obj =>
			                {
				if (obj.seltaroObject.isSelectable)
				{
					obj.isDontGet = false;
				}
			});
		}
		
		/// <summary>
		/// Debug-only: when the debug hint switch is on, it flags every currently gettable tile as
		/// hinted.
		/// </summary>
		private void ShowHintHais()
		{
			if (!Renvotor.DebugTool.ON_HINT) return;
			
			hdoList.ForEach(obj => { obj.isHint = false; });
			var gettableHais = sm.getGettbleSeltaroList();
			Array.Sort(gettableHais, (x, y) => { return x.pairID - y.pairID; });
			
			foreach (var seltaro in gettableHais)
			{
				hdoList.ForEach(obj =>
				                {
					if (seltaro == obj.seltaroObject)
					{
						obj.isHint = true;
					}
				});
			}
		}
		
		/// <summary>
		/// After an undo, tiles that are blocked but still fused are reset.
		/// </summary>
		private void UpdateFuseHais()
		{
			hdoList.ForEach(obj =>
			                {
				if (obj.seltaroObject.isSelectable == false && obj.seltaroObject.isFuse)
				{
					obj.OnReset();
				}
			});
		}

		/// <summary>
		/// Frees the fuse state of every selectable tile. Called after each removal, undo and
		/// resume.
		/// </summary>
		private void OnFreeFuseHais()
		{
			hdoList.ForEach(obj =>
			                {
				if (obj.seltaroObject.isSelectable)
				{
					obj.OnFree();
				}
			});
		}

		/// <summary>
		/// Resets every tile before a retry rebuilds the board.
		/// </summary>
		private void ResetFuseHais()
		{
			hdoList.ForEach(obj =>
			                {
				obj.OnReset();
			});
		}

		public void UseCrystalPieceHint()
		{

		}

		/// <summary>
		/// Pays 8 pieces through the server. On success it grants one extra free undo and performs
		/// it, restoring the BGM and selection.
		/// </summary>
		public void UseCrystalPieceUndo()
		{
			this.SendCrystalPiecePayment(8, () => { 
				this.Counter.Undo.AddtionalFree++;
				this.UndoLastMinuteGetSeltaroBGM();
			});
		}

		/// <summary>
		/// Pays 30 pieces, then refreshes the labels and retries with the retry counted.
		/// </summary>
		public void UseCrystalPieceRetry()
		{
			this.SendCrystalPiecePayment(30, () => { this.UpdateButtonLabel(); RetrySame(true); });
		}

		/// <summary>
		/// Blocks taps for 0.1 seconds. On an unlocked stage nothing opens; otherwise the
		/// unlimited-item popup refreshes the labels when its left button closes. Update clears
		/// isShowPopup once no popup remains.
		/// </summary>
		private void OnClickBuyItemButton()
		{
			if(isShowPopup)
			{
				return;
			}

			isShowPopup = true;
			this.OnAnyUserAction();
			this.EnableTouchBlocker(0.1f);
			this.SelectMenu = MainGameMenu.ButtonType.Unlock;

			if (this.IsUnlockStage)
			{
				return;
			}

			var popup = PopupUtil.CreatePopup<UnlimitedItemPopup>(true, true);

			popup.OnLeftButtonCloseFinish = () => 
			{ 
				this.UpdateButtonLabel();
			}; 

		}
		
		/// <summary>
		/// Uses the same isShowPopup guard as the other menu buttons. Update clears the flag on the
		/// next frame with no popup open.
		/// </summary>
		private void OnClickUndoButton()
		{
			if (isShowPopup)
			{
				return;
			}
			isShowPopup = true;

			this.OnAnyUserAction();

			this.UndoLastMinuteGetSeltaro();
		}

		public void UndoLastMinuteGetSeltaro()
		{
			this.SelectMenu = MainGameMenu.ButtonType.Undo;

			// Pairs remain above the floor but free undos are gone, so crystal pieces pay. With
			// the confirmation turned off, 8 or more pieces pay at once and fewer open the
			// shortage popup; otherwise the use popup asks first.
			if (UsePiece && isPossibleUndoOfBuffer && !isPossibleUndoRemaining)
			{
				if (PlayerPrefsManager.IsDisableUseCrystalPiecePopup())
				{
					var ss = UserDataUtil.GetShanghaiStatus();

					if (ss.CrystalPieceCnt >= 8)
					{
					  	UseCrystalPieceUndo();
					}
					else
					{
						OpenShortageCrystalPiecePopup(MainGameMenu.ButtonType.Undo);
					}
				}
				else
				{
					OpenUseCrystalPiecePopup(MainGameMenu.ButtonType.Undo);
				}
				return;
			}

			// An undo also clears any deadlock and resets the deadlock give-up streak.
			if(IsPossibleUndo)
			{
				if(IsDeadlocked)
				{
					this.PlayData.DeadlockGiveUpAndNoUseItemCount = 0;
				}

				IsDeadlocked = false;

				if(selectedSeltaroObject != null)
				{
					this.ResetSelectSeltaro();
				}
				GameOverFadeOut.gameObject.SetActive (false);
				// Restores the last removed pair, then recomputes hints from the new board so that
				// lastHintData matches the fresh prior hint.
				var pair = undoBuffer.Pop ();
				pair.seltaro1.Respone ();
				pair.seltaro2.Respone ();
				sm.updateSelectable ();
				this.Counter.Undo.Current++;
				ClearHintForce();
				GetPriorHintData();
				this.lastHintData = this.priorHintData;
				UpdateButtonLabel ();

				if(IsShowValidityIcon)
				{
					hintUI.ShowValidityIcon(-1.0f);
				}
				else
				{
					hintUI.HideValidityIcon();
				}

				this.hdoList.ForEach(obj => { obj.isHint = false;});
				SEManager manager = commonManager.GetOptionManager<SEManager> ();
				manager.PlayOneShot (this.selectSeltaroSnd);

				SeltaroPanelUpdate();

				// Score, combo and category roll back from their parallel stacks. prevCategory and
				// prevScoreSeltaroType are popped without a count check, so they need one entry
				// per removed pair.
				if (this.getScoreHistory.Count > 0)
				{
					var oldscore = this.getScoreHistory.Pop();
					this.UpdateCurrentScore(this.ScoreTotal - oldscore);
				}
				this.ScoreSeltaroCount--;
				this.ScoreSeltaroCombo = 1;
				this.ScoreCategory = this.prevCategory.Pop();
				this.ScoreSeltaroType = this.prevScoreSeltaroType.Pop();
				this.ShowGettableHais ();
				this.UpdateFuseHais();
				this.OnFreeFuseHais();
				// The serial hint count drops with each undo, and an empty undo stack turns serial
				// hint back on.
				this.SerialHintCount.Current--;

				if(undoBuffer.Count == 0)
				{
					IsSerialHint = true;
				}
			}
		}

		/// <summary>
		/// Debug undo that ignores the floor, the free count and payment. It does not count the
		/// undo and clears hints directly.
		/// </summary>
		public void Debug_Undo()
		{
			this.OnAnyUserAction();
			this.IsDeadlocked = false;
			if (undoBuffer.Count > 0)
			{
				if (selectedSeltaroObject != null)
				{
					ResetSelectSeltaro();
				}
				GameOverFadeOut.gameObject.SetActive (false);
				var pair = undoBuffer.Pop ();
				pair.seltaro1.Respone ();
				pair.seltaro2.Respone ();
				sm.updateSelectable ();
				priorHintData = null;
				lastHintData = null;
				GetPriorHintData ();
				UpdateButtonLabel ();
				
				if(IsShowValidityIcon)
				{
					hintUI.ShowValidityIcon(-1.0f);
				}
				else
				{
					hintUI.HideValidityIcon();
				}
				
				hdoList.ForEach(obj => { obj.isHint = false;});
				SEManager manager = commonManager.GetOptionManager<SEManager> ();
				manager.PlayOneShot (this.selectSeltaroSnd);

				SeltaroPanelUpdate();
				
				if (this.getScoreHistory.Count > 0)
				{
					var oldscore = this.getScoreHistory.Pop();
					this.UpdateCurrentScore(this.ScoreTotal - oldscore);
				}
				this.ScoreSeltaroCount--;
				this.ScoreSeltaroCombo = 1;
				this.ScoreCategory = this.prevCategory.Pop();
				this.ScoreSeltaroType = this.prevScoreSeltaroType.Pop();
				this.ShowGettableHais ();
				this.ClearHint(false);
				this.UpdateFuseHais();
				this.OnFreeFuseHais();
				this.SerialHintCount.Current--;

				if(undoBuffer.Count == 0)
				{
					IsSerialHint = true;
				}
			}
		}
		
		private void OnClickRetryButton()
		{
			if (isShowPopup)
			{
				return;
			}

			// After GUIDE_ITEM_AT_RETRY retries, the unlock guide comes first. Closing it
			// re-enters this method with the count already reset, so the guide shows once.
			var popup = TryOpenGuideUnlockItem();

			if (popup != null)
			{
				popup.OnCloseFinish = () => { OnClickRetryButton(); };
				return;
			}

			isShowPopup = true;
			this.OnAnyUserAction();
			this.EnableTouchBlocker(0.1f);
			this.SelectMenu = MainGameMenu.ButtonType.Retry;

			// With free retries left, stamina at or below the ad threshold, and an ad ready past
			// its cool-down, an ad offer opens. A watched video retries with the retry counted and
			// restarts the timer. A failed video re-enters this method. Closing resets the ad
			// timer and re-enters.
			if(!this.IsUnlockStage && this.Counter.Retry.RemainingFree > 0 && this.ShStatus.StaminaCnt <= AdManager.AD_VIDEO_ENABLE_STAMINA_COUNT && this.admanager.isReadyAdVideo && this.admanager.FinishAdCoolTime)
			{
				var adPopup = PopupUtil.CreatePopup<AdVideoRetryPopup>(true, true);

				adPopup.OnCloseFinish = () => { admanager.ResetMainTimer(); OnClickRetryButton(); };
				adPopup.OnLeftButtonCloseFinish = () => { 

					admanager.onWatchAdVideoSuccess = () => 
					{ 
						this.RetrySame(true);
						TimeReplay();
					};
					admanager.onWatchAdVideoFailure = () =>
					{ 
						OnClickRetryButton();

					};
					admanager.SetFlg("normalBonusRetry");
					admanager.StartAdVideoWatch();
				};
				return;
			}
			else if (!this.IsUnlockStage && this.Counter.Retry.RemainingFree <= 0)
			{
				// A locked stage with no free retries is paid with 30 crystal pieces when UsePiece
				// is set: the retry popup's left button pays, and fewer pieces open the shortage
				// popup. Otherwise the unlimited-item popup opens the retry popup after its left
				// button.
				if (this.UsePiece)
				{
					if (PlayerPrefsManager.IsDisableUseCrystalPiecePopup())
					{
						var ss = UserDataUtil.GetShanghaiStatus();

						if (ss.CrystalPieceCnt >= 30)
						{
							OpenRetryUseCrystalPiecePopup();
						}
						else
						{
							OpenShortageCrystalPiecePopup(MainGameMenu.ButtonType.Retry);
						}
					}
					else
					{
						OpenUseCrystalPiecePopup(MainGameMenu.ButtonType.Retry);
					}
				}
				else
				{
					var UnlimitedPopup = PopupUtil.CreatePopup<UnlimitedItemPopup>(true, true);
					UnlimitedPopup.OnLeftButtonCloseFinish = () => 
					{
						this.UpdateButtonLabel();
						this.OpenRetryPopup();
					};
				}

				return;
			}
			
			// Otherwise the plain retry popup handles the retry.
			OpenRetryPopup();
		}

		/// <summary>
		/// Opens the shared menu behind a 0.1 second touch block.
		/// </summary>
		private void OnClickCommonMenu()
		{
			this.OnAnyUserAction();
			this.isShowPopup = true;
			this.EnableTouchBlocker(0.1f);

			this.commonMenu.OnClickCommonMenuButton();
		}
		
		/// <summary>
		/// During auto-play it asks whether to quit auto-play; otherwise it opens the give-up
		/// popup.
		/// </summary>
		private void OnClickExitButton()
		{
			OpenStopGameMainPopup();
		}

		private void OpenRetryPopup()
		{
			PopupUtil.CreatePopup<RetryPopup>(true, true);
		}

		private void OpenRetryUseCrystalPiecePopup()
		{
			var popup = PopupUtil.CreatePopup<RetryPopup>(true, true);
			popup.OnLeftButtonCloseFinish = () => { UseCrystalPieceRetry();};
		}

		/// <summary>
		/// After GUIDE_ITEM_AT_SERIAL_DEADLOCK give-ups without items, the guide shows first.
		/// Closing it resets the streak and re-enters this method, which then opens the normal
		/// deadlock popup. IsDeadlocked is set in both branches so that the labels show the
		/// deadlock state.
		/// </summary>
		private void OpenDeadlockPopup()
		{
			if(this.PlayData.DeadlockGiveUpAndNoUseItemCount >= GUIDE_ITEM_AT_SERIAL_DEADLOCK)
			{
				var popup = PopupUtil.CreatePopup<GuideItemPopup>(true, true);
				popup.ShowUndoAndRetryGuide();
				popup.OnCloseFinish = () => { this.PlayData.DeadlockGiveUpAndNoUseItemCount = 0; this.OpenDeadlockPopup();};
			}
			else
			{
				var popup = PopupUtil.CreatePopup<NormalDeadlockPopup>(true, true);
			}

			this.IsDeadlocked = true;
		}

		/// <summary>
		/// Returns the popup so that the caller can chain its action onto the close; returns null
		/// below the threshold.
		/// </summary>
		public GuideItemPopup TryOpenGuideUnlockItem()
		{
			if(this.PlayData.RetryCount >= GUIDE_ITEM_AT_RETRY)
			{
				this.PlayData.RetryCount = 0;
				var popup = PopupUtil.CreatePopup<GuideItemPopup>(true, true);
				popup.ShowUnlockGuide();
				return popup;
			}

			return null;
		}

		/// <summary>
		/// Fills in the round count, the area for the current difficulty, and the stage number
		/// before Init draws the popup.
		/// </summary>
		private void OpenDescriptionBossBattlePopup()
		{
			var ss = UserDataUtil.GetShanghaiStatus ();
			var isHard = this.commonManager.IsHard;
			
			var popup = PopupUtil.CreatePopup<DescriptionBossBattlePopup>(true, true);
			popup.QuestionCount = this.BossDataColumn.Count;
			popup.Area = isHard ? ss.CurrentAreaHard : ss.CurrentArea;
			popup.StageIndex = this.stageData.StageNum;
			popup.Init();
		}

		/// <summary>
		/// Turns the touch blocker on before opening the popup; this method never turns it off.
		/// </summary>
		private void OpenUseCrystalPiecePopup(MainGameMenu.ButtonType type)
		{
			this.EnableTouchBlocker(true);
			var popup = PopupUtil.CreatePopup<UseCrystalPiecePopup>(true, true);
			popup.ButtonType = type;
		}

		/// <summary>
		/// When the follow-up popup closes, undo runs the whole undo path again, while retry opens
		/// the use popup.
		/// </summary>
		private void OpenShortageCrystalPiecePopup(MainGameMenu.ButtonType type)
		{
			this.EnableTouchBlocker(true);

			var popup = PopupUtil.CreatePopup<ShortageCrystalPiecePopup>(true, true);
			popup.OnNextPopupCloseFinish = () =>
			{
				switch(type)
				{
					case MainGameMenu.ButtonType.Undo:
						UndoLastMinuteGetSeltaro();
						break;
					case MainGameMenu.ButtonType.Retry:
						OpenUseCrystalPiecePopup(MainGameMenu.ButtonType.Retry);
						break;
				}
			};
		}
		
		/// <summary>
		/// The round stays started until the popup reports that the stage info was sent.
		/// </summary>
		private void OpenNormalStageClearPopup()
		{
			var popup = PopupUtil.CreatePopup<NormalStageClearPopup>(true, true);
			
			popup.onSendStageInfoSuccess = () =>
			{
				isRoundStarted = false;
			};
			
			popup.GameScore(clearResult, stageData);
		}
		
		private void OpenStopGameMainPopup()
		{
			if (autoPlayManager.isAutoplay)
			{
				autoPlayManager.ShowAutoplayQuitPopup(true);
			}
			else
			{
				OpenGiveUpPopup();
			}
		}

		/// <summary>
		/// Before any auto-play has been used, offers give-up with auto-play, priced in crystals
		/// from the tile count; after that, a plain give-up popup opens. Both receive the boss
		/// round.
		/// </summary>
		public GiveUpPopup OpenGiveUpPopup()
		{
			GiveUpPopup popup = null;
			if (autoPlayManager.autoPlayCount == 0)
			{
				popup = PopupUtil.CreatePopup<GiveUpUseAutoplayPopup>(true, true);
				var crystalList = UserDataUtil.CalcNecessaryCrystalOfRetryFromAutoPlay(sm.getSeltaroCount(), this.commonManager.IsHard);
				popup.CurrentBossStageCount = BossStageCnt;
				var usePopup = popup as GiveUpUseAutoplayPopup;
				usePopup.Init(crystalList[0], crystalList[1]);
			}
			else
			{
				popup = PopupUtil.CreatePopup<GiveUpPopup>(true, true);
				popup.Title = Localization.Get("popup_give_up_title_0");
				popup.CurrentBossStageCount = this.BossStageCnt;
			}

			return popup;
		}

		public void EnableTouchBlocker(bool isEnabled)
		{
			touchBlocker.SetActive(isEnabled);
		}
		
		/// <summary>
		/// Restarts the timer instead of stacking. A 0.1 second call made while 0.05 seconds remain
		/// stops the old coroutine and blocks for a fresh 0.1 seconds.
		/// </summary>
		public void EnableTouchBlocker(float blockTime)
		{
			if (this.touchBlockCoroutine != null)
			{
				base.StopCoroutine(this.touchBlockCoroutine);
			}
			this.touchBlockCoroutine = base.StartCoroutine(TouchBlockerTimer(blockTime));
		}

		/// <summary>
		/// EnableTouchBlocker(false) can lift the block early; the timer still sets it inactive
		/// when it ends and then forgets the coroutine.
		/// </summary>
		private IEnumerator TouchBlockerTimer(float blockTime)
		{
			Debug.Log("EnableTouchBlocker");
			touchBlocker.SetActive(true);
			yield return new WaitForSeconds(blockTime);
			touchBlocker.SetActive(false);

			this.touchBlockCoroutine = null;
		}

		private void OpenConfirmCreateSeltaroPopup(Action callback)
		{
			//牌配置に失敗した場合ポップアップ
			var popup = PopupUtil.CreatePopup<ConfirmCreateSeltaroPopup>(true, true);
			// The left-button close retries through callback, and OnCloseFinish goes back to stage
			// select.
			popup.OnLeftButtonCloseFinish = () => 
			{
				if (callback != null) callback();	
			};
			popup.OnCloseFinish = () => { GotoStageSelect();};
		}

		/// <summary>
		/// A retry out of a deadlock resets the deadlock give-up streak before restarting the board
		/// and the timer.
		/// </summary>
		public void RetrySame(bool updateCount = true)
		{
			if(IsDeadlocked)
			{
				this.PlayData.DeadlockGiveUpAndNoUseItemCount = 0;
			}

			this.RetryStage(updateCount);
			this.TimeReplay ();
		}

		/// <summary>
		/// A retry paid by an ad does not count against the retry counter.
		/// </summary>
		public void RetrySameUseAd()
		{
			RetrySame(false);
		}

		/// <summary>
		/// An undo paid with crystal pieces also restarts the game BGM if it is not playing and
		/// reopens selection, which the deadlock flow had closed.
		/// </summary>
		public void UndoLastMinuteGetSeltaroBGM()
		{
			this.UndoLastMinuteGetSeltaro ();

			if(stageData != null)
			{
				this.PlayBGM(true);
				this.isSeltaroSelectable = true;
			}
		}

		/// <summary>
		/// An unlocked stage greys out the unlock button before the base class and retry labels
		/// refresh.
		/// </summary>
		public override void UpdateButtonLabel()
		{
			if(IsUnlockStage)
			{
				DisableUnlockButton();
			}

			base.UpdateButtonLabel();

			this.retryButtonLabel.text = FormatRemainingCount(Counter.Retry);

			// With UsePiece set, hint costs are refreshed, and each count badge is told whether
			// that item's free uses are gone.
			if (this.UsePiece)
			{
				int[] crystals = GetNeedCrystalOrCrystalPieceOfHint ();
				this.hintUI.SetNeedCrystal (crystals [0], crystals [1]);
				this.hintUI.SetNewHintData (this.priorHintData, false);
				this.menu.VisibleHintButtonCountDisplay ((Counter.Hint.RemainingFree <= 0));
				this.menu.VisibleUndoButtonCountDisplay ((Counter.Undo.RemainingFree <= 0));
				this.menu.VisibleRetryButtonCountDisplay ((Counter.Retry.RemainingFree <= 0));
			}

			if ( Counter.Hint.RemainingFree > 0 ) {
				this.hintUI.SetHintFreeCount( Counter.Hint.RemainingFree );
			}
			
			// The hint button is disabled during guide play, and a deadlock switches the hint UI
			// into its deadlock state.
			hintUI.SetButtonEnable(!autoPlayManager.isGuidePlay);
			hintUI.SetHintMode(this.ActiveHintMode);

			if(IsDeadlocked)
			{
				this.hintUI.ChangeDeadlock();
			}
		}

		/// <summary>
		/// The hint cost depends on retries, on removed tiles (pairs times 2) and on the pending
		/// hint.
		/// </summary>
		protected override int[] GetNeedCrystalOrCrystalPieceOfHint()
		{
			return this.sm.hint.GetNeedCrystalOrCrystalPiece(Counter.Retry.Current, this.undoBuffer.Count * 2, this.priorHintData);
		}

		/// <summary>
		/// Greys the unlock button and turns off its collider so it can no longer be tapped.
		/// </summary>
		private void DisableUnlockButton()
		{
			unlockButtonSprite.color = Consts.DISABLE_BUTTON_COLOR;
			unlockButtonSprite.GetComponent<Collider>().enabled = false;
		}
		
		/// <summary>
		/// Transition after round 1: the boss wrapper fades in over 2 seconds, GameBg3d is
		/// destroyed, the next round's data and background load, the wrapper fades out, then the
		/// boss animation plays and a new board starts.
		/// </summary>
		private IEnumerator BossStageChange()
		{
			EnableTouchBlocker(true);
			
			float fadeSpeed = 2f;
			TweenAlpha.Begin(BossBgWrapper.gameObject, fadeSpeed, 1);
			
			yield return new WaitForSeconds(fadeSpeed + 0.05f);
			
			NGUITools.Destroy(GameObject.Find("GameBg3d"));
			stageData = null;
			// BossStageCnt is 1-based, so it already indexes the next round. From round 1, entry
			// 1's clone becomes round 2.
			stageData = BossDataColumn[BossStageCnt].Clone() as StageDataColumn;
			BossStageCnt++;

			yield return base.StartCoroutine(LoadModelBG());
			
			BossBgWrapper.alpha = 1;
			TweenAlpha.Begin(BossBgWrapper.gameObject, fadeSpeed, 0);
			
			yield return new WaitForSeconds(fadeSpeed + 0.05f);
			BossBgWrapper.gameObject.SetActive(false);
			
			// BossStageCnt - 2 is the 0-based index of the round just finished.
			BossAnimation.GotoPlayAt(BossStageCnt - 2);
			
			yield return new WaitForSeconds(0.95f);
			
			yield return base.StartCoroutine(NewStage(null));
			GetPriorHintData ();
			
			DrawRankUpLabel.text = string.Format("{0}/{1}", BossStageCnt, BossDataColumn.Count);

			// Reaching the last round turns on the score display.
			if (BossDataColumn.Count == BossStageCnt)
			{
				ScoreActivity.SetActive(true); //「5/5」
			}

			EnableTouchBlocker(false);
			
			yield return null;
		}

		/// <summary>
		/// Transition for later rounds, without the background swap: it loads the next round's
		/// data, plays the finished round's animation, waits, and starts a new board.
		/// </summary>
		private IEnumerator SimpleBossStageChange()
		{			
			stageData = null;
			stageData = BossDataColumn[BossStageCnt].Clone() as StageDataColumn;
			BossStageCnt++;
			BossAnimation.GotoPlayAt(BossStageCnt - 2);

			yield return new WaitForSeconds(0.95f);
			
			yield return base.StartCoroutine(NewStage(null));
			GetPriorHintData ();
			
			DrawRankUpLabel.text = string.Format("{0}/{1}", BossStageCnt, BossDataColumn.Count);
			
			if (BossDataColumn.Count == BossStageCnt)
			{
				ScoreActivity.SetActive(true); //「5/5」
			}
		}

		/// <summary>
		/// Debug shortcuts. Rank B clears with the current score; A and S first set the score to
		/// that rank's border.
		/// </summary>
		private void DebugClearRankB()
		{
			ShowStageClearWindow();
		}

		private void DebugClearRankA()
		{
			ScoreTotal = GetBorderScore(STAGE_RANK.A);
			ShowStageClearWindow();
		}

		private void DebugClearRankS()
		{
			ScoreTotal = GetBorderScore(STAGE_RANK.S);
			ShowStageClearWindow();
		}

		/// <summary>
		/// Looks up the border score by the board's tile count, so 72 tiles at rank S give 8500. A
		/// tile count other than 48, 72, 108 or 144 throws KeyNotFoundException.
		/// </summary>
		private int GetBorderScore(STAGE_RANK stageRank)
		{
			var borderScores = new Dictionary<int, Dictionary<STAGE_RANK, int>>()
			{
				{ 48, new Dictionary<STAGE_RANK, int>() { { STAGE_RANK.A, 3000 }, { STAGE_RANK.S, 4100 } } },
				{ 72, new Dictionary<STAGE_RANK, int>() { { STAGE_RANK.A, 7000 }, { STAGE_RANK.S, 8500 } } },
				{ 108, new Dictionary<STAGE_RANK, int>() { { STAGE_RANK.A, 12000 }, { STAGE_RANK.S, 15000 } } },
				{ 144, new Dictionary<STAGE_RANK, int>() { { STAGE_RANK.A, 25000 }, { STAGE_RANK.S, 30000 } } }
			};
			
			return borderScores[SeltaroKazu][stageRank];
		}
		
		private void ShowStageClearWindow()
		{
			// A Mode 2 stage with rounds left removes the board and moves to the next round
			// instead of clearing. Round 1 takes the full transition; later rounds take the short
			// one.
			if (stageData.Mode == 2)
			{
				if (BossDataColumn.Count > BossStageCnt)
				{
					hdoList.ForEach(obj => { obj.Kill(false); });

					if (BossStageCnt == 1)
					{
						StartCoroutine(BossStageChange());
					}
					else
					{
						StartCoroutine (SimpleBossStageChange ());
					}

					return;
				}
				else
				{
					// After the final round, the remaining tiles are removed and the full boss
					// animation plays; its end (AnimationEnd) opens the clear popup with the result
					// built below.
					hdoList.ForEach(obj => { obj.Kill(false); });
					BossAnimation.GotoPlayAll();
					BossAnimation.GetComponent<Animation>().Play();
				}
			}
			
			// A new high score means beating the stored best score.
			var newHighScore = false;
			var bestScore = stageData.bestScore;
			if (stageData != null)
			{
				if (ScoreTotal > bestScore)
				{
					newHighScore = true;
				}
			}
			else
			{
				newHighScore = true;
			}

			this.roundTimer.TimerStop (true);

			int oldRank = stageData.ClearedRank;
			// The score is raised to at least 1 before ranking, so a score of 0 still gets a rank.
			ScoreTotal = Mathf.Max (ScoreTotal, 1);
			stageData.ClearedRank = ShLib.CheckRank(SeltaroKazu, ScoreTotal);

			bool isFinishTutorial = PlayerPrefsManager.IsFinishTutorial (PlayerPrefsManager.TutorialType.Finish);

			// Until the final tutorial is finished, the cleared rank is forced to 3.
			if(!isFinishTutorial)
			{
				stageData.ClearedRank = 3;
			}

			clearResult = new ClearResultData(newHighScore, ScoreTotal, bestScore, (STAGE_RANK)oldRank, (STAGE_RANK)stageData.ClearedRank);

			var ss = UserDataUtil.GetShanghaiStatus ();

			// Crystal pieces from the result are always added, while level points are added only
			// when the rank improved.
			ss.CrystalPieceCnt += clearResult.CrystalPieceCount;

			if (oldRank < stageData.ClearedRank)
			{
				dataManager.ShStatus.LevelPoint += this.clearResult.GetExperience;
			}

			// A stage that is not Mode 2 opens its clear popup right away.
			if (stageData.Mode != 2)
			{
				OpenNormalStageClearPopup();
			}

			// A stage cleared before passes its data on to the next scene.
			if (stageData.isCleared)
			{
				commonManager.nextSceneParm.Add(NextSceneParamKey.ClearedStageData, this.stageData);
			}

			// Clearing the current stage marks it cleared and raises the max stage for the
			// difficulty. MaxArea 0 with MaxStage 1, and MaxArea 1 with MaxStage 15, set the two
			// first-clear flags.
			if (stageData.isCurrent)
			{
				CommonManager.GetInstance().SetCurrentStageCleared(this.commonManager.IsHard, true);

				if(this.commonManager.IsHard)
				{
					ss.MaxStageHard = stageData.StageNum;
				}
				else
				{
					ss.MaxStage = stageData.StageNum;
				}
		
				Debug.Log("<color=red>check >>" + ss.MaxArea + "   " + ss.MaxStage + "</color>");
	
				//クリア直後にタイトル戻って開始時の場合
				if(ss.MaxArea == 0 && ss.MaxStage == 1)
				{
					ss.FirstStageClear = true;
					Debug.Log ("<color=red>first</color>");
				}
				
				if(ss.MaxArea == 1 && ss.MaxStage == 15)
				{
					ss.FirstFiveTeenClear = true;
					Debug.Log ("<color=red>first</color>");
				}
			}
			
			Debug.Log("stageData.StageNum = " + stageData.StageNum + " ClearedRank =  " + clearResult.BestRank);

			// Saves the clear with the result's best rank, then switches to the clear-stage BGM.
			this.dataManager.WriteStageClear(stageData.StageNum, ScoreTotal, (int)clearResult.BestRank);

			var bgmManager = commonManager.GetOptionManager<BGMManager>();
			bgmManager.StopBGM(false);
			bgmManager.StartBGM(BGMManager.BGMType.ClearStage, false, false);
		}

		/// <summary>
		/// Leaving while deadlocked adds to the streak that OpenDeadlockPopup checks. Play data is
		/// saved and the play-stage tutorial is marked finished.
		/// </summary>
		public void GotoStageSelect()
		{
			if(this.IsDeadlocked)
			{
				this.PlayData.DeadlockGiveUpAndNoUseItemCount++;
			}

			this.dataManager.WriteSaveDataPlayData();
			SceneChange("StageSelectVer2", true, null);

			PlayerPrefsManager.SetFinishTutorial(PlayerPrefsManager.TutorialType.PlayStage, true);
		}

		//あっぱれポップ
		private void setAcPare()
		{
			Debug.Log("<color=red>あっぱれ</color>");
			// Boss clear popup, fed the clearResult built in ShowStageClearWindow. The round ends
			// once the stage info is sent.
			var popup = PopupUtil.CreatePopup<BossStageClearPopup>(true, true);

			popup.onSendStageInfoSuccess = () =>
			{
				isRoundStarted = false;
			};

			popup.GameScore(clearResult, stageData);
		}

		/// <summary>
		/// Opens the deadlock flow, stops the timer and switches to the deadlock BGM.
		/// </summary>
		private void ShowStageRetryWindow()
		{
			OpenDeadlockPopup();

			roundTimer.TimerStop (true);
			
			var bgmManager = commonManager.GetOptionManager<BGMManager>();
			bgmManager.StopBGM(false);
			bgmManager.StartBGM(BGMManager.BGMType.Tezumari, false, false);
		}

		/// <summary>
		/// Shows the game-over overlay again, hides the tap collider and reopens the deadlock flow.
		/// </summary>
		private void TapHidenCollider ()
		{
			GameOverFadeOut.gameObject.SetActive (true);
			HidenCollider.SetActive (false);
			this.OpenDeadlockPopup();
		}

		private void TimeStop()
		{
			roundTimer.TimerStop (true);
		}

		public void TimeReplay()
		{
			roundTimer.TimerReStart ();
		}
		
		public void RetryStage (bool countUpdate = true)
		{
			// A counted retry outside auto-play raises the retry counter. On a locked stage it
			// also counts toward the unlock guide and refills the free hints and undos.
			if (!this.autoPlayManager.isAutoplay && countUpdate)
			{
				this.Counter.Retry.Current++;

				if (!this.IsUnlockStage)
				{
					this.PlayData.RetryCount++;
					this.Counter.Hint.Reset();
					this.Counter.Undo.Reset();
				}
			}
			
			GameOverFadeOut.gameObject.SetActive (false);
			RoundStart(false);
			StartCoroutine (ShowSeltaroView (false));
			PlayBGM(false);
			lastHintData = null;
			gcScore.ResetBar();
			gcScore.ResetStar();
			
			ResetFuseHais();
			// The floor pairs are removed before guide play starts, so guide play continues from
			// that reduced board.
			DeleteSeltaroOfGuidePlay();
			
			// Guide play starts only when serial hints reached a max; the serial hint state is
			// reset afterwards.
			if(this.SerialHintCount.Max > 0)
			{
				StartGuidePlay();
			}
			ResetSerialHint();
			this.autoPlayManager.TryStartAutoPlayOrGuidePlay();

			if(this.autoPlayManager.isGuidePlay)
			{
				this.hintUI.ShowHintMessage(this.sm.hint.GetMessageStartGuidplay());
				this.hintUI.StartGuidePlay();
			}

			GetPriorHintData ();
			UpdateButtonLabel();

			// The validity icon gets its impact animation when the hint rules call for it at the
			// current undo count.
			if(this.sm.hint.IsValidityIconImpactAnimation(this.Counter.Undo.Current))
			{
				this.hintUI.ShowValidityIconToImpact();
			}

			if (this.onRetryStage != null)
			{
				this.onRetryStage();
			}
		}

		/// <summary>
		/// Fresh board with the timer reset; the callback runs after the tiles are shown.
		/// </summary>
		public override IEnumerator NewStage (Action callback = null)
		{
			RoundStart(true);
			roundTimer.Reset();
			yield return StartCoroutine (ShowSeltaroView (true));
			PlayBGM(false);
			Debug.Log("NewStage");

			if (callback != null) callback();
		}

		public override void PlayBGM(bool checkPlaying = false)
		{
			// Nothing plays while deadlocked or without stage data, and an uncleared rank-up stage
			// uses the hard track. With checkPlaying, a track starts only when it is not already
			// playing, so an undo does not restart it.
			if (stageData != null && IsDeadlocked == false)
			{
				var bgmManager = commonManager.GetOptionManager<BGMManager>();
				if (stageData.isRankUp && !stageData.isCleared)
				{
					if (!checkPlaying || (checkPlaying && !this.bgmManager.IsPlaying(BGMManager.BGMType.Game_hard)))
					{
						bgmManager.StartBGM(BGMManager.BGMType.Game_hard, true, true);
					}
				}
				else
				{
					if (!checkPlaying || (checkPlaying && !this.bgmManager.IsPlaying(BGMManager.BGMType.Game_noarml)))
					{
						bgmManager.StartBGM(BGMManager.BGMType.Game_noarml, true, true);
					}
				}
			}
		}

		/// <summary>
		/// Continue data is saved only when the app pauses, not when it resumes.
		/// </summary>
		protected override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);

			if (pause)
			{
				SaveContinueData();
			}
		}

		/// <summary>
		/// A started round is saved unless full auto-play runs; guide play still saves. Otherwise
		/// the continue file for the difficulty is deleted. Play data is written in every case.
		/// </summary>
		public override void SaveContinueData()
		{
			if (this.isRoundStarted)
			{
				if (!this.autoPlayManager.isAutoplay || this.autoPlayManager.isGuidePlay)
				{
					var dic = new Dictionary<string, object>();
					dic.Add("stage_num", this.stageData.StageNum);
					dic.Add("random_seed", this.SaveRandSeed);
					dic.Add("timer", this.roundTimer.timeCount);
					dic.Add("undo_num", this.Counter.Undo.Current);
					dic.Add("undo_max", this.Counter.Undo.freeCount);
					dic.Add("hintList", this.hintList);
					dic.Add("hint_num", this.Counter.Hint.Current);
					dic.Add("hint_max", this.Counter.Hint.freeCount);
					dic.Add("mode", this.stageData.Mode);
					dic.Add("score", this.ScoreTotal);
					dic.Add("seltaro_combo", this.ScoreSeltaroCount);
					dic.Add("boss_stage_count", this.BossStageCnt);
					dic.Add("retry_num", this.Counter.Retry.Current);
					dic.Add("retry_max", this.Counter.Retry.freeCount);
					dic.Add("purchased", this.purchased);
					dic.Add("usepiece", this.UsePiece);
					dic.Add("is_hard", this.commonManager.IsHard);
					dic.Add("is_current", this.stageData.isCurrent);
					dic.Add("is_cleared", this.stageData.isCleared);
					dic.Add("cleared_rank", this.stageData.ClearedRank);
					dic.Add("best_score", this.stageData.bestScore);
					dic.Add("is_serial_hint", this.IsSerialHint);
					dic.Add ("serial_hint_count", this.SerialHintCount.GetJson());
					dic.Add("is_guide_play", this.autoPlayManager.isGuidePlay);
					dic.Add("auto_play_count", this.autoPlayManager.autoPlayCount);
					dic.Add("delete_seltaro_guide_play", this.deletePairSeltaroLengthOfGuidePlay);
					
					// Undo pairs are stored as tile id pairs. ResumeContinueData reverses this
					// list before pushing, so the stack comes back in its original order.
					var undoList = new List<List<int>>();
					foreach (var pair in this.undoBuffer)
					{
						var ids = new List<int>();
						ids.Add(pair.seltaro1.seltaroObject.id);
						ids.Add(pair.seltaro2.seltaroObject.id);
						undoList.Add(ids);
					}
					
					dic.Add("undoList", undoList);
					
					// The three stacks are saved as comma-joined strings in reversed enumeration
					// order, and resume pushes them back in read order. For a history with 30 on
					// top of 10, the string is 10,30.
					var text = string.Empty;
					foreach (var score in getScoreHistory.Reverse<int>())
					{
						text += score + ",";
					}
					text = text.TrimEnd(',');
					dic.Add("get_score_history", text);
					
					text = string.Empty;
					foreach (var score in prevCategory.Reverse<UInt16>())
					{
						text += score + ",";
					}
					text = text.TrimEnd(',');
					dic.Add("prev_category", text);
					
					text = string.Empty;
					foreach (var score in prevScoreSeltaroType.Reverse<UInt32>())
					{
						text += score + ",";
					}
					text = text.TrimEnd(',');
					dic.Add("prev_score_seltaro_type", text);

					// Normalized for MiniJSON, then written to the constellation continue file.
					this.dataManager.ContinueJson = ShanghaiTools.NormalizeDictionaryForMiniJSON(dic);
					this.dataManager.WriteSaveDataConstellationContinueData();
				}
				else
				{
					// An auto-play session leaves nothing to resume, so its saved record is
					// cleared.
					this.dataManager.ContinueJson = null;

					if(this.commonManager.IsHard)
					{
						this.dataManager.DeleteContinueHardFile();
					}
					else
					{
						this.dataManager.DeleteContinueFile();
					}
				}
			}
			else
			{
				this.dataManager.ContinueJson = null;

				if(this.commonManager.IsHard)
				{
					this.dataManager.DeleteContinueHardFile();
				}
				else
				{
					this.dataManager.DeleteContinueFile();
				}
			}

			this.dataManager.WriteSaveDataPlayData();
		}

		/// <summary>
		/// Collects clones of every entry sharing the stage number in the boss data of the current
		/// area for the difficulty, so rounds can change stageData without touching the shared
		/// table.
		/// </summary>
		private List<StageDataColumn> CreateBossStageDataList(int stage)
		{
			List<StageDataColumn> list = new List<StageDataColumn>();
			var ss = UserDataUtil.GetShanghaiStatus();
			var key = this.dataManager.GetZodiacStageDataKey(this.commonManager.IsHard, true, this.commonManager.IsHard? ss.CurrentAreaHard : ss.CurrentArea);
			
			// A missing key is logged and gives an empty list, which callers treat as a stage that
			// is not Mode 2.
			if(!this.dataManager.StageDatas.ContainsKey(key))
			{
				DeviceConsole.Log("-SH=:ShanghaiSceneManager::CreateBossStageDataList() ステージデータが見つかりません");
				return list;
			}
			
			List<StageDataColumn> datas = this.dataManager.StageDatas[key].StageList;
			
			foreach(var column in datas)
			{
				if(column.StageNum == stage)
				{
					list.Add(column.Clone() as StageDataColumn);
				}
			}
			return list;
		}

		public override void ResumeContinueData()
		{
			// Hard mode reads its own continue slot instead of the normal one.
			var data = this.dataManager.SaveData.ContinueConstellation;
			var dict = data.Data;

			if (this.commonManager.IsHard)
			{
				data = this.dataManager.SaveData.ContinueConstellationHard;
				dict = data.Data;
			}

			// A record whose LoadedVersion equals this value takes the conversion branches below
			// for retries, hints and purchases.
			var isConvert = data.LoadedVersion == 16777216;

			if(isConvert)
			{
				Debug.Log("<color=yellow>ConvertContinueData:" + System.Convert.ToString(16777216, 16) + "</color>");
			}

			int st_num = ObnedorTools.ToInt(dict["stage_num"], 0);

			if (dict.ContainsKey("boss_stage_count"))
			{
				this.BossStageCnt = ObnedorTools.ToInt(dict["boss_stage_count"], 0);
			}

			if (dict.ContainsKey("is_hard"))
			{
				this.commonManager.IsHard = ObnedorTools.ToBool(dict["is_hard"]);
			}

			// A saved boss round resumes at that round. A round list with count 0 uses its last
			// entry as a cleared mode-0 stage. Otherwise the stage comes from the current zodiac
			// list.
			this.BossDataColumn = this.CreateBossStageDataList(st_num);
			
			if (this.BossStageCnt > 0)
			{
				this.stageData = this.BossDataColumn[this.BossStageCnt - 1];
			}
			else if (this.BossDataColumn.Count > 0)
			{
				this.BossDataColumn[this.BossDataColumn.Count - 1].isCleared = true;
				this.BossDataColumn[this.BossDataColumn.Count - 1].Mode = 0;
				this.stageData = this.BossDataColumn[this.BossDataColumn.Count - 1];
			}
			else{
				var list = this.dataManager.GetCurrentZodiacStageDataList(false);
				this.stageData = list.Find(obj => obj.StageNum == st_num);
			}
			
			if (dict.ContainsKey("random_seed"))
			{
				this.SaveRandSeed = ObnedorTools.ToInt(dict["random_seed"], 0);
			}
			
			float timer = ObnedorTools.ToFloat(dict["timer"]);
			var score = 0;
			
			if (dict.ContainsKey("score"))
			{
				score = ObnedorTools.ToInt(dict["score"], 0);
			}
			
			if (dict.ContainsKey("seltaro_combo"))
			{
				this.ScoreSeltaroCount = ObnedorTools.ToInt(dict["seltaro_combo"], 0);
			}
			
			if (dict.ContainsKey("retry_num"))
			{
				int retryCount = ObnedorTools.ToInt(dict["retry_num"], 0);

				// In a converted record, a stored 4 unlocks the stage and starts retries at 0. Any
				// other value becomes freeCount minus the stored value, so freeCount 3 with a
				// stored 1 gives 2.
				if (isConvert)
				{
					if(retryCount == 4)
					{
						this.IsUnlockStage = true;
						retryCount = 0;
					}
					else
					{
						retryCount = this.Counter.Retry.freeCount - retryCount;
					}
				}

				this.Counter.Retry.Current = retryCount;
			}
			
			if (dict.ContainsKey("retry_max"))
			{
				this.Counter.Retry.freeCount = ObnedorTools.ToInt(dict["retry_max"], 0);
			}

			// The board is rebuilt from the saved seed before removed tiles are applied. On
			// failure, a popup offers to run the whole resume again.
			var isAvailable = CreateSeltaroView(this.SaveRandSeed);

			if (!isAvailable)
			{
				OpenConfirmCreateSeltaroPopup(() => { ResumeContinueData(); });
				return;
			}

			// A converted record counts hint uses from the list length; hint_num overrides that
			// when present.
			if (dict.ContainsKey("hintList"))
			{
				foreach (var i in dict["hintList"] as List<object>)
				{
					this.hintList.Add(ObnedorTools.ToInt(i, 0));
				}

				if(isConvert)
				{
					this.Counter.Hint.Current = hintList.Count;
				}
			}
			
			if (dict.ContainsKey("hint_num"))
			{
				this.Counter.Hint.Current = ObnedorTools.ToInt(dict["hint_num"], 0);
			}
			
			if (dict.ContainsKey("hint_max"))
			{
				this.Counter.Hint.freeCount = ObnedorTools.ToInt(dict["hint_max"], 0);
			}
			
			if (dict.ContainsKey("mode"))
			{
				stageData.Mode = ObnedorTools.ToInt(dict["mode"], 0);
			}
			
			// A Mode 2 stage is marked rank-up so the counter label and the hard BGM apply.
			if (stageData.Mode == 2)
			{
				stageData.isRankUp = true;
			}
			
			var strScoreHistory = string.Empty;
			if (dict.ContainsKey("get_score_history"))
			{
				strScoreHistory = dict["get_score_history"].ToString();
			}
			
			var strCategory = string.Empty;
			if (dict.ContainsKey("prev_category"))
			{
				strCategory = dict["prev_category"].ToString();
			}
			
			var strScoreSeltaroType = string.Empty;
			if (dict.ContainsKey("prev_score_seltaro_type"))
			{
				strScoreSeltaroType = dict["prev_score_seltaro_type"].ToString();
			}
			
			if (dict.ContainsKey("purchased"))
			{
				this.purchased = ObnedorTools.ToInt(dict["purchased"], 0);

				if(this.purchased != 0 && isConvert)
				{
					this.Counter.Hint.IsInfinity = true;
				}
			}
			
			if (dict.ContainsKey("usepiece"))
			{
				this.UsePiece = ObnedorTools.ToBool(dict["usepiece"]);
			}
			
			if (dict.ContainsKey("is_current"))
			{
				this.stageData.isCurrent = ObnedorTools.ToBool(dict["is_current"]);
			}
			
			if (dict.ContainsKey("is_cleared"))
			{
				this.stageData.isCleared = ObnedorTools.ToBool(dict["is_cleared"]);
			}
			
			if (dict.ContainsKey("cleared_rank"))
			{
				this.stageData.ClearedRank = ObnedorTools.ToInt(dict["cleared_rank"], 0);
			}
			
			if (dict.ContainsKey("best_score"))
			{
				this.stageData.bestScore = ObnedorTools.ToInt(dict["best_score"], 0);
			}
			
			// Each saved pair is found by tile id, killed with true, and pushed back. The earlier
			// reverse restores the original stack order.
			if (dict.ContainsKey("undoList"))
			{
				var lists = ShanghaiTools.ToList<List<object>>(dict["undoList"]);
				lists.Reverse();

				foreach (var i in lists)
				{
					SeltaroDisplayObject hdo1 = hdoList.Find(obj => { return obj.seltaroObject.id == ObnedorTools.ToInt(i[0], 0); });
					SeltaroDisplayObject hdo2 = hdoList.Find(obj => { return obj.seltaroObject.id == ObnedorTools.ToInt(i[1], 0); });
					hdo1.Kill (true);
					hdo2.Kill (true);
					undoBuffer.Push(new SeltaroDisplayObjectPair(hdo1, hdo2));
				}
			}
			
			if (dict.ContainsKey("undo_num"))
			{
				this.Counter.Undo.Current = ObnedorTools.ToInt(dict["undo_num"], 0);
			}
			
			if (dict.ContainsKey("undo_max"))
			{
				this.Counter.Undo.freeCount = ObnedorTools.ToInt(dict["undo_max"], 0);
			}
			
			// Serial hint comes from the record. A record without it turns serial hint on only
			// when no pairs were removed.
			this.IsSerialHint = false;
			this.isSerialHintBuf = false;

			if (dict.ContainsKey("is_serial_hint"))
			{
				this.IsSerialHint = ObnedorTools.ToBool(dict["is_serial_hint"]);
			}
			else if(this.undoBuffer.Count == 0)
			{
				this.IsSerialHint = true;
				this.isSerialHintBuf = true;
			}

			if(dict.ContainsKey("serial_hint_count"))
			{
				this.SerialHintCount.SetJson(dict["serial_hint_count"].ToString());
			}
			
			if(dict.ContainsKey("is_guide_play"))
			{
				this.isGuidePlayFromResume = ObnedorTools.ToBool(dict["is_guide_play"]);
			}

			if (dict.ContainsKey("auto_play_count"))
			{
				this.autoPlayManager.ContinueFromData(ObnedorTools.ToInt(dict["auto_play_count"], 0));
			}
			if (dict.ContainsKey("delete_seltaro_guide_play"))
			{
				this.deletePairSeltaroLengthOfGuidePlay = ObnedorTools.ToInt(dict["delete_seltaro_guide_play"], 0);
			}

			// An empty history yields no entries, as the two lists below are skipped when empty.
			var scores = strScoreHistory.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			
			foreach (var score1 in scores)
			{
				getScoreHistory.Push(ObnedorTools.ToInt(score1, 0));
			}
			
			if (!String.IsNullOrEmpty(strCategory))
			{	
				string[] categories = strCategory.Split(',');
				foreach(var categoryStr in categories)
				{
					prevCategory.Push((UInt16)int.Parse(categoryStr));
				}			
			}
			
			if (!String.IsNullOrEmpty(strScoreSeltaroType))
			{
				string[] scoreSeltaroTypes = strScoreSeltaroType.Split(',');
				foreach(var scoreSeltaroTypeStr in scoreSeltaroTypes)
				{
					prevScoreSeltaroType.Push((UInt32)int.Parse(scoreSeltaroTypeStr));
				}
			}
			
			// Hints, labels and selectability are refreshed, the timer restarts at the saved time,
			// and the score is restored. CheckStatus runs last so that a save taken in a deadlock
			// is caught again.
			GetPriorHintData();
			UpdateButtonLabel();
			sm.updateSelectable();
			gcShowSeltaroView.SetColliderEnabled(false);
			isSeltaroSelectable = true;
			roundTimer.TimerStart(timer, 0);
			this.UpdateCurrentScore(score);
			// Continue data is cleared after use so the same record does not load again.
			dataManager.ContinueJson = null;
			this.hdoList.ForEach(obj => { obj.alpha = 1.0f;});
			isRoundStarted = true;
			CheckStatus();
			ShowGettableHais();
			OnFreeFuseHais();
			FittingSeltaroPanel.Fitting(targetPanel, seltaroAreaSize, false, !isFit);
		}

		/// <summary>
		/// Per frame, this drives the fade-in and, during a round, the pause state that depends on
		/// whether any popup is open.
		/// </summary>
		void Update()
		{
			if(onFadeIn && fadeTexture.alpha > 0f)
			{
				// Alpha drops by deltaTime each frame, so a full fade takes about one second.
				fadeTexture.alpha -= 1f * Time.deltaTime;

				if (fadeTexture.alpha <= 0f)
				{
					fadeTexture.alpha = 0f;
					EnableTouchBlocker(false);
				}
			}

			if (isRoundStarted)
			{
				// Any child under the popup root stops the timer and fuses every tile. With none,
				// isShowPopup is cleared, the timer resumes, and each tile's fuse follows its
				// isBack.
				if(commonManager.popupRoot.transform.childCount > 0)
				{
					roundTimer.TimerStop(false);
					hdoList.ForEach(obj => { obj.isFuse = true; });
				}
				else{

					this.isShowPopup = false;
					roundTimer.TimerReStart();	
					hdoList.ForEach(obj => { obj.isFuse = obj.isBack; });
				}
			}
		}

		/// <summary>
		/// Sends the piece decrease through the main status call with input blocked. The reply
		/// updates the stored status and the piece view, then runs callback. The blocker is lifted
		/// after either outcome.
		/// </summary>
		void SendCrystalPiecePayment(int paymentCrystalPieceCnt, Action callback = null)
		{
			this.EnableTouchBlocker(true);
			
			var dic = new Dictionary<string, object>()
			{
				{ "piece_crystal_decrease" , paymentCrystalPieceCnt}
			};
			
			// The debug connection type for this call turns on debug communication.
			if(CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ShanghaiSceneManager_SendCrystalPiecePayment)
			{
				CommunicationUtil.isDebug = true;
			}
			
			CommunicationUtil.MainStatus((result) =>
			                             {
				// Any exception while reading the reply or in the callback opens a communication
				// error whose retry resends the same payment.
				try
				{
					var ss = UserDataUtil.GetShanghaiStatus();
					var mainStatus = new MainStatus(result);
					ss.SetMainStatus(mainStatus);
					UpdateCrystalPieceView ();
					
					if(callback != null) callback();	
				}
				catch (ArgumentException e)
				{
					PopupUtil.CommunicationError(result, true, () => { SendCrystalPiecePayment(paymentCrystalPieceCnt, callback); }, string.Empty);
					DeviceConsole.Log ("-SH-:Exception " + e);
				}
				catch (Exception e)
				{
					PopupUtil.CommunicationError(result, true, () => { SendCrystalPiecePayment(paymentCrystalPieceCnt, callback); }, string.Empty);
					DeviceConsole.Log ("-SH-:Exception " + e);
				}
				
				EnableTouchBlocker(false);
			},CommunicationUtil.CreateParam(dic), true);
		}

		/// <summary>
		/// Calls to this method are kept only when the ENGLISH symbol is defined. Outside area
		/// MOUSE it sets the given stage's Set24Rate to 1.
		/// </summary>
		[Conditional("ENGLISH")]
		void WorldVersionSet24RateFix(StageDataColumn stageData)
		{
			var ss = UserDataUtil.GetShanghaiStatus();

			if(ss.CurrentArea != SELECTED_AREA.MOUSE)
			{
				stageData.Set24Rate = 1.0f;
			}
		}
	}
}
