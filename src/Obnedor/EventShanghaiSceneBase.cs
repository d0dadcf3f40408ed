/*
 * Shared play for the event mode scenes; each mode gives OnPairTaken and OnBoardCleared. InitBoard
 * builds the tile list and manager that every other method uses. A tap selects a tile; a second
 * tile with the same type ID is taken as a pair, pushed for undo, scored and handed to the mode,
 * which usually calls CheckStatus to find a cleared board or a deadlock. Shuffle and undo lead out
 * of a deadlock through ResumeFromDeadlock. AddBoardData saves the seed, timer, score and
 * histories, which ResumeRound and ResumeBoard replay by rebuilding the layout from the seed and
 * taking the saved pairs again.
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
	/// イベントモード（無限、サバイバル、タイムアタック）のシーンに共通の処理.
	/// 盤の用意、組の取得とそのあとの判定、手詰まりの演出、シャッフル、一手戻し、ギブアップ、中断時の保存と続きからの再開、
	/// BGM、タッチブロッカー、牌の外のタップ、ヒントと伏せ牌の表示、ラウンド中のポップアップでの時間の停止。
	/// </summary>
	public abstract class EventShanghaiSceneBase : ShanghaiSceneBase
	{
		[SerializeField]
		private GameObject touchBlocker;

		[SerializeField]
		private AudioClip[] gameSE;

		[SerializeField]
		protected AudioClip selectSeltaroSnd;

		/// <summary>
		/// 盤（牌の一覧、上海の盤面とヒントの設定）を用意し、タッチの演出を手動にする
		/// </summary>
		protected void InitBoard()
		{
			// Made fresh here; the rest of the class reads hdoList and sm, so InitBoard comes
			// first.
			this.hdoList = new List<SeltaroDisplayObject>();
			this.sm = new ShanghaiManager(0);
			this.sm.hint.SetHintSettingData(this.dataManager.HintSettingData);
			if (this.hintUI != null)
			{
				this.hintUI.Init(this, this.dataManager.FriendInfo);
			}
			// Touch effects are run by hand in play; the select scene sets this back to false.
			commonManager.TouchEffectManager.IsManual = true;
		}

		public void EnableTouchBlocker(bool isEnabled)
		{
			if (this.touchBlocker != null)
			{
				this.touchBlocker.SetActive(isEnabled);
			}
		}

		public override void PlayBGM(bool checkPlaying = false)
		{
			// While deadlocked the tune is left alone, so the Tezumari tune started by
			// OpenDeadlockPopup keeps playing.
			if (this.IsDeadlocked)
			{
				return;
			}
			// With checkPlaying, a Game_noarml tune already playing is not restarted; without it
			// the tune always starts over with a fade-in.
			if (!checkPlaying || !this.bgmManager.IsPlaying(BGMManager.BGMType.Game_noarml))
			{
				this.bgmManager.StartBGM(BGMManager.BGMType.Game_noarml, true, true);
			}
		}

		protected override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);
			// Continue data is saved only when the app pauses, not when it resumes.
			if (pause)
			{
				SaveContinueData();
			}
		}

		/// <summary>
		/// 1枚目を選ぶ。同じ絵柄の2枚目ならその組を取って得点を出し、モードごとの処理（OnPairTaken）へ。違う絵柄なら選び直す。
		/// </summary>
		public override bool OnSelectSeltaro(SeltaroDisplayObject seltaro)
		{
			// Taps are refused before the round starts, while tiles are locked and while a popup
			// is shown.
			if (!this.isRoundStarted || !this.isSeltaroSelectable || this.isShowPopup)
			{
				return false;
			}

			this.OnAnyUserAction();
			SEManager se = commonManager.GetOptionManager<SEManager>();

			// First tile: it is only selected and highlighted.
			if (this.selectedSeltaroObject == null)
			{
				this.selectedSeltaroObject = seltaro;
				seltaro.SetSelect(true);
				se.PlayOneShot(this.selectSeltaroSnd);
				seltaro.SelectScalAnimation(this.scoreRoot, true);
				return true;
			}

			var first = this.selectedSeltaroObject;
			// Tapping the selected tile again fails this test and ends in the branch below,
			// leaving it selected.
			if (first != seltaro && first.seltaroObject.type.ID == seltaro.seltaroObject.type.ID)
			{
				// Pushed before the kills, so UndoPair pops exactly this pair.
				this.undoBuffer.Push(new SeltaroDisplayObjectPair(first, seltaro));
				first.Kill(false);
				seltaro.Kill(false);
				this.selectedSeltaroObject = null;
				// Selectability is updated before the panel and shadows, so they see the tiles the
				// pair uncovered.
				this.sm.updateSelectable();
				SeltaroPanelUpdate();
				this.hdoList.ForEach(obj => { obj.CheckShadowFlag(); });

				// The pattern index is chosen once, so both effects and the sound use it; gameSE
				// needs a clip for every index.
				this.gcSeltaroDisappearanceEffect.CalcPatternIndex();
				this.gcSeltaroDisappearanceEffect.Show(first.gameObject);
				this.gcSeltaroDisappearanceEffect.Show(seltaro.gameObject);
				se.PlayOneShot(this.gameSE[this.gcSeltaroDisappearanceEffect.CurrentPatternIndex]);
				first.SelectScalAnimation(this.scoreRoot, false);
				seltaro.SelectScalAnimation(this.scoreRoot, false);

				// The score is worked out from the first tile only.
				int score = this.gcScore.CalclateAndPushScore(first.seltaroObject);
				this.gcScore.ShowScoreAndUpdateBar(score, first, seltaro);

				OnPairTaken();
				return true;
			}

			// A different tile moves the selection.
			first.SetSelect(false);
			this.selectedSeltaroObject = seltaro;
			seltaro.SetSelect(true);
			seltaro.SelectScalAnimation(this.scoreRoot, true);
			se.PlayOneShot(this.selectSeltaroSnd);
			return false;
		}

		/// <summary>
		/// 組を取ったあとのモードごとの処理：牌の表示の更新と、クリアや手詰まりの判定
		/// </summary>
		protected abstract void OnPairTaken();

		/// <summary>
		/// 残った牌の絵柄を入れ替える。取れる組が出るまで引き直す。
		/// </summary>
		public void OnShuffle()
		{
			// No free shuffles left: nothing happens and the counter is untouched.
			if (this.Counter.Shuffle.RemainingFree <= 0)
			{
				return;
			}
			this.Counter.Shuffle.Current++;

			// Tiles and faces are kept in the same order, so the shuffled faces are dealt back one
			// to one.
			var alive = this.hdoList.Where(x => x.seltaroObject.isAlive).ToList();
			var types = alive.Select(x => x.seltaroObject.type).ToList();
			// At most 100 tries; if none gives a pair, the last deal stays.
			for (int retry = 0; retry < 100; retry++)
			{
				// Fisher-Yates over the remaining faces.
				for (int i = types.Count - 1; i > 0; i--)
				{
					int j = UnityEngine.Random.Range(0, i + 1);
					var t = types[i];
					types[i] = types[j];
					types[j] = t;
				}
				for (int i = 0; i < alive.Count; i++)
				{
					alive[i].seltaroObject.type = types[i];
					alive[i].seltaroObject.displayType = types[i];
				}
				var free = this.sm.getSelectableSeltaroList(true);
				// Fewer distinct IDs than free tiles means two free tiles match, e.g. IDs 3, 5, 3
				// give 2 distinct against 3 tiles.
				if (free.Select(x => x.type.ID).Distinct().Count() < free.Length)
				{
					break;
				}
			}

			foreach (var hdo in alive)
			{
				// Turning the face down and up again redraws it from the new type.
				hdo.isFuse = true;
				hdo.isFuse = false;
			}
			// After the new deal, faces are redrawn, old hints dropped and new ones looked up;
			// leaving the deadlock comes before CheckStatus, which can enter it again if no pair
			// is free.
			RefreshFuseHais();
			ClearHint();
			GetPriorHintData();
			ResumeFromDeadlock();
			CheckStatus();
		}

		/// <summary>
		/// 一手戻す：最後に取った組を盤に戻し、得点と履歴も戻す。戻す組がないか回数が残っていなければ false
		/// </summary>
		protected bool UndoPair()
		{
			if (this.undoBuffer.Count == 0 || this.Counter.Undo.RemainingFree <= 0)
			{
				return false;
			}

			// A half-made selection is dropped so it cannot pair with a returned tile.
			if (this.selectedSeltaroObject != null)
			{
				this.selectedSeltaroObject.SetSelect(false);
				this.selectedSeltaroObject = null;
			}

			var pair = this.undoBuffer.Pop();
			pair.seltaro1.Respone();
			pair.seltaro2.Respone();
			this.sm.updateSelectable();
			// Only an undo that takes place is counted.
			this.Counter.Undo.Current++;

			if (this.getScoreHistory.Count > 0)
			{
				UpdateCurrentScore(this.ScoreTotal - this.getScoreHistory.Pop());
			}
			this.ScoreSeltaroCount--;
			// The combo starts again at 1 after an undo.
			this.ScoreSeltaroCombo = 1;
			// Category and tile type go back to the values pushed before the undone pair.
			if (this.prevCategory.Count > 0) this.ScoreCategory = this.prevCategory.Pop();
			if (this.prevScoreSeltaroType.Count > 0) this.ScoreSeltaroType = this.prevScoreSeltaroType.Pop();

			ClearHint();
			GetPriorHintData();
			SeltaroPanelUpdate();
			RefreshFuseHais();
			commonManager.GetOptionManager<SEManager>().PlayOneShot(this.selectSeltaroSnd);
			// Undo also works from the deadlock popup; the tune restarts only if Game_noarml is
			// not already playing.
			ResumeFromDeadlock();
			return true;
		}

		/// <summary>
		/// 中断：続きを保存して選択画面へ
		/// </summary>
		public virtual void ExitOnTheWay()
		{
			// Saved before leaving, so the select screen can offer the run again.
			SaveContinueData();
			SceneChange("BlackholeSelect");
		}

		private void OnClickExitButton()
		{
			// One popup at a time; Update clears isShowPopup once no popup remains.
			if (this.isShowPopup)
			{
				return;
			}
			this.isShowPopup = true;

			SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
			popup.Title = Localization.Get("popup_give_up_title_1");
			popup.Body = Localization.Get("popup_side_story_giveup_body");
			// Only the left button gives up; the other just closes.
			popup.OnLeftButtonCloseFinish = () => { ExitOnTheWay(); };
		}

		/// <summary>
		/// 組を取ったあとの判定：牌がなくなればクリア（OnBoardCleared）、取れる組がなければ手詰まり（DelayDeadlock）
		/// </summary>
		protected void CheckStatus()
		{
			// A cleared board goes to the mode and is never checked for deadlock.
			if (this.sm.getAliveSeltaroCount() <= 0)
			{
				OnBoardCleared();
				return;
			}

			if (this.sm.isDeadlocked)
			{
				// Set before the coroutine, so PlayBGM leaves the tune alone during the fade.
				this.IsDeadlocked = true;
				StartCoroutine(DelayDeadlock());
			}
		}

		/// <summary>
		/// ラウンドの牌を取りきったときのモードごとの処理
		/// </summary>
		protected abstract void OnBoardCleared();

		/// <summary>
		/// 手詰まり：盤面を暗くしてから手詰まりのポップアップを開く
		/// </summary>
		protected virtual IEnumerator DelayDeadlock()
		{
			EnableTouchBlocker(true);
			this.isSeltaroSelectable = false;
			this.GameOverFadeOut.alpha = 0;
			this.GameOverFadeOut.gameObject.SetActive(true);
			// NGUI's TweenAlpha.Begin takes the duration then the alpha: the cover fades to 0.5
			// over 0.9 s, within the 1.1 s wait below.
			TweenAlpha.Begin(this.GameOverFadeOut.gameObject, 0.9f, 0.5f);

			yield return new WaitForSeconds(1.1f);
			OpenDeadlockPopup();
			EnableTouchBlocker(false);
		}

		/// <summary>
		/// モードの手詰まりのポップアップを開いたあと：時間を止め、手詰まりのBGMにする
		/// </summary>
		protected virtual void OpenDeadlockPopup()
		{
			// The round timer stops here too; while the popup is open Update keeps it stopped.
			this.roundTimer.TimerStop(false);

			// The game tune stops at once and Tezumari plays once, without looping.
			this.bgmManager.StopBGM(false);
			this.bgmManager.StartBGM(BGMManager.BGMType.Tezumari, false, false);
		}

		private void OutSideClick()
		{
			if (this.selectedSeltaroObject != null)
			{
				this.selectedSeltaroObject.SetSelect(false);
				this.selectedSeltaroObject = null;
			}
		}

		protected void ClearHint()
		{
			this.hdoList.ForEach(obj => { obj.isHint = false; });
			this.lastHintData = null;
			this.priorHintData = null;
		}

		/// <summary>
		/// 取れる牌は表に、ふさがれた伏せ牌は裏に戻す
		/// </summary>
		protected void RefreshFuseHais()
		{
			foreach (var hdo in this.hdoList)
			{
				// Free tiles are shown; blocked tiles flagged isFuse are turned back; other tiles
				// are left as they are.
				if (hdo.seltaroObject.isSelectable)
				{
					hdo.OnFree();
				}
				else if (hdo.seltaroObject.isFuse)
				{
					hdo.OnReset();
				}
			}
		}

		protected void ResumeFromDeadlock()
		{
			// Cleared before PlayBGM, which would otherwise return without playing.
			this.IsDeadlocked = false;
			this.GameOverFadeOut.gameObject.SetActive(false);
			this.isSeltaroSelectable = true;
			UpdateButtonLabel();
			PlayBGM(true);
		}

		/// <summary>
		/// ラウンドの牌配置。現在のエリアのステージを順に使う。
		/// </summary>
		protected StageDataColumn CreateRoundStageData(int round)
		{
			List<StageDataColumn> list = this.dataManager.GetCurrentZodiacStageDataList(false);
			// Rounds cycle through the area's stages: with 3 stages, round 4 uses the stage at
			// index 1.
			StageDataColumn data = list[round % list.Count].Clone() as StageDataColumn;
			data.Mode = 0;
			return data;
		}

		protected static IEnumerable<int> SplitValues(object text)
		{
			// Empty entries are skipped: "1,,2" gives 1 and 2, and "" gives nothing.
			return text.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => ObnedorTools.ToInt(s, 0));
		}

		/// <summary>
		/// 盤面（配置の種、時間、スコア、取った牌の組と得点の履歴）を続きデータに加える
		/// </summary>
		protected void AddBoardData(Dictionary<string, object> dic)
		{
			// These keys are the ones ResumeRound and ResumeBoard read back.
			dic.Add("random_seed", this.SaveRandSeed);
			dic.Add("timer", this.roundTimer.timeCount);
			dic.Add("score", this.ScoreTotal);
			dic.Add("seltaro_combo", this.ScoreSeltaroCount);
			dic.Add("undoList", this.undoBuffer.Select(p => new List<int> { p.seltaro1.seltaroObject.id, p.seltaro2.seltaroObject.id }).ToList());
			// Reversed so the text runs oldest first; pushing it in text order in ResumeBoard
			// rebuilds the same stack, e.g. pushes of 10 then 20 save "10,20".
			dic.Add("get_score_history", string.Join(",", this.getScoreHistory.Reverse()));
			dic.Add("prev_category", string.Join(",", this.prevCategory.Reverse()));
			dic.Add("prev_score_seltaro_type", string.Join(",", this.prevScoreSeltaroType.Reverse()));
		}

		/// <summary>
		/// 続きデータの盤面を作り直した配置に戻す：取った牌を消し、得点の履歴とスコアを戻してラウンドを再開する
		/// </summary>
		protected void ResumeBoard(Dictionary<string, object> dict)
		{
			var pairs = ShanghaiTools.ToList<List<object>>(dict["undoList"]);
			// Saved newest first; pushing the reversed list restores the stack.
			pairs.Reverse();
			foreach (var ids in pairs)
			{
				// Pairs are found by tile id, so the rebuilt layout must give the same ids as the
				// saved one.
				var hdo1 = this.hdoList.Find(x => x.seltaroObject.id == ObnedorTools.ToInt(ids[0], 0));
				var hdo2 = this.hdoList.Find(x => x.seltaroObject.id == ObnedorTools.ToInt(ids[1], 0));
				hdo1.Kill(false);
				hdo2.Kill(false);
				this.undoBuffer.Push(new SeltaroDisplayObjectPair(hdo1, hdo2));
			}
			foreach (var s in SplitValues(dict["get_score_history"])) this.getScoreHistory.Push(s);
			foreach (var s in SplitValues(dict["prev_category"])) this.prevCategory.Push((ushort)s);
			foreach (var s in SplitValues(dict["prev_score_seltaro_type"])) this.prevScoreSeltaroType.Push((uint)s);
			this.ScoreSeltaroCount = ObnedorTools.ToInt(dict["seltaro_combo"], 0);
			// The top entries become current and stay on the stacks, where UndoPair pops them.
			if (this.prevCategory.Count > 0) this.ScoreCategory = this.prevCategory.Peek();
			if (this.prevScoreSeltaroType.Count > 0) this.ScoreSeltaroType = this.prevScoreSeltaroType.Peek();

			// Done after every saved pair is taken, so selectability matches the resumed board.
			this.sm.updateSelectable();
			UpdateCurrentScore(ObnedorTools.ToInt(dict["score"], 0));
			this.gcShowSeltaroView.SetColliderEnabled(false);
			this.isSeltaroSelectable = true;
			this.isRoundStarted = true;
		}

		/// <summary>
		/// 続きデータに盤面（配置の種）があれば同じ配置を作り直し、ラウンドの途中から再開する。作り直せなければ isContinue は false
		/// </summary>
		protected void ResumeRound(Dictionary<string, object> dict)
		{
			// Only data holding a seed counts as a round in progress.
			this.isContinue = dict.ContainsKey("random_seed");
			if (!this.isContinue)
			{
				return;
			}
			this.SaveRandSeed = ObnedorTools.ToInt(dict["random_seed"], 0);
			// The same seed rebuilds the same layout, which the saved tile ids refer to.
			if (!CreateSeltaroView(this.SaveRandSeed))
			{
				// The board can't be rebuilt: the round starts again.
				this.isContinue = false;
				return;
			}
			ResumeBoard(dict);
			RefreshFuseHais();
			GetPriorHintData();
			// The timer resumes from the saved count.
			this.roundTimer.TimerStart(ObnedorTools.ToFloat(dict["timer"]), 0f);
		}

		void Update()
		{
			if (!this.isRoundStarted)
			{
				return;
			}
			// The round timer stands still while any popup is open.
			if (commonManager.popupRoot.transform.childCount > 0)
			{
				this.roundTimer.TimerStop(false);
			}
			else
			{
				// With no popup left, tiles and the exit popup can be used again, and a stopped
				// timer restarts.
				this.isShowPopup = false;
				if (!this.roundTimer.isTimer)
				{
					this.roundTimer.TimerReStart();
				}
			}
		}
	}
}
