/*
 * Drives automatic and guided play of a tile-clearing stage: a coroutine walks a precomputed play
 * list, moves a cursor sprite onto each selectable tile and clicks it through onSelectSeltaro.
 * Init binds the scene and callbacks, SetAutoPlayList supplies the lists, a Start method sets the
 * mode, and TryStartAutoPlayOrGuidePlay launches the coroutine. AutoPlayTools supplies the pause
 * state and speed that hold and pace each click. Stopping, stage clear and the quit popup all end
 * in StopAutoPlay, which returns the mode to Standby.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ShanghaiLib;

namespace Obnedor {
	public class AutoPlayManager : MonoBehaviour {
		[SerializeField]
		private UISprite imgCursor;

		[SerializeField]
		private Vector3 imgCursorOffset = new Vector3(20, -25, 0);

		[SerializeField]
		private AnimationCurve cursorAnimation;

		[SerializeField]
		private int cursorSpeed;

		[SerializeField]
		private AutoPlayTools autoPlayTools;

		[SerializeField]
		private UIBase[] autoPlayHideUIs;
		private UIBase imgCursorUI;

		/// <summary>
		/// Handle of the running AutoPlay coroutine; StopAutoPlay stops and clears it, and the
		/// private StartAutoPlay overwrites it.
		/// </summary>
		private Coroutine coroutine;

		/// <summary>
		/// Performs a click on a tile; the coroutine treats a false result while no tiles remain as
		/// the end of the run.
		/// </summary>
		public delegate bool OnSelectSeltaro(SeltaroDisplayObject seltaro);
		public OnSelectSeltaro onSelectSeltaro;

		public delegate void OnRetryStage(bool countUpdate);
		public OnRetryStage onRetryStage;

		public delegate void OnEndAutoPlay();
		public OnEndAutoPlay onEndAutoPlay;

		public delegate void OnPause();
		public OnPause onPause;

		/// <summary>
		/// autoPlayList sets the run length (clicks allowed and the denominator of
		/// GetCurrentPlayAmount), while playList gives the click order.
		/// </summary>
		private List<SeltaroObject> autoPlayList;
		private List<SeltaroObject> playList;

		private ShanghaiSceneBase shanghaiScene;

		private CommonManager commonManager;
		public bool isAutoplay {
			get {
				return playMode == PlayMode.AutoPlay;
			}
		}
		/// <summary>
		/// True while a popup is open or the tool bar is paused.
		/// </summary>
		public bool isAutoplayPause {
			get {
				return isShowPopup || autoPlayTools.IsPlaying == false;
			}
		}
		public int autoPlayCount { get; private set; }
		public int playCount { get; private set; }

		public enum PlayMode {
			Standby,
			AutoPlay,
			GuidePlay,
		}

		public enum PlayType {
			None,
			OneOfFour,
			OneOfThree,
		}

		public PlayMode playMode { get; private set; }
		public bool isGuidePlay {
			get {
				return playMode == PlayMode.GuidePlay;
			}
		}
		private ShanghaiManager sm {
			get {
				if (shanghaiScene != null) {
					return shanghaiScene.sm;
				}
				return null;
			}
		}
		private List<SeltaroDisplayObject> hdoList {
			get {
				if (shanghaiScene != null) {
					return shanghaiScene.hdoList;
				}
				return null;
			}
		}
		private bool isShowPopup {
			get {
				if (shanghaiScene != null) {
					return shanghaiScene.isShowPopup;
				}
				return false;
			}
		}
		private bool isDeadlocked {
			get {
				if (shanghaiScene != null) {
					return shanghaiScene.IsDeadlocked;
				}
				return false;
			}
		}
		/// <summary>
		/// The coroutine idles at the start of each pass while a pause callback is registered.
		/// </summary>
		private bool isPauseFromPlayAmount {
			get {
				return onPause != null;
			}
		}

		/// <summary>
		/// Hides the tool bar and cursor and makes sure the cursor carries a UIBase, so Move, Fade
		/// and alpha can be used on it later; the mode is left at Standby.
		/// </summary>
		public void Init(ShanghaiSceneBase scene, OnSelectSeltaro onSelectSeltaro, OnRetryStage onRetryStage, OnEndAutoPlay onEndAutoPlay) {
			shanghaiScene = scene;
			this.onSelectSeltaro = onSelectSeltaro;
			this.onRetryStage = onRetryStage;
			this.onEndAutoPlay = onEndAutoPlay;

			commonManager = CommonManager.GetInstance();

			autoPlayTools.Hide();
			imgCursor.gameObject.SetActive(false);
			imgCursorUI = imgCursor.GetComponent<UIBase>();
			if (imgCursorUI == null) {
				imgCursorUI = imgCursor.gameObject.AddComponent<UIBase>();
			}

			playMode = PlayMode.Standby;
		}

		public void SetAutoPlayList(List<SeltaroObject> list, List<SeltaroObject> sortedList) {
			this.autoPlayList = list;
			this.playList = sortedList;
		}

		/// <summary>
		/// オートプレイ開始
		/// </summary>
		public void StartAutoPlay(int playCount, OnPause onPause) {
			// Only sets the mode and restarts the stage through onRetryStage(false); the coroutine
			// itself starts from TryStartAutoPlayOrGuidePlay. On the first use the ad event
			// records whether it came from a deadlock or a give-up.
			playMode = PlayMode.AutoPlay;
			this.playCount = playCount;
			this.onPause = onPause;

			if (autoPlayCount == 0) {
				commonManager.GetOptionManager<AdManager>().EventUseAutoPlayFrom(isDeadlocked ? "Deadlock" : "Giveup");
			}

			if (onRetryStage != null) {
				onRetryStage.Invoke(false);
			}
		}

		/// <summary>
		/// Restarts the stage in autoplay mode without touching playCount, onPause or the ad
		/// events; the quit popup's left button uses this.
		/// </summary>
		public void StartAutoPlayReplay() {
			playMode = PlayMode.AutoPlay;

			if (onRetryStage != null) {
				onRetryStage.Invoke(false);
			}
		}

		/// <summary>
		/// ガイドプレイ開始
		/// </summary>
		public void StartGuidePlay(int playCount, OnPause onPause) {
			// Unlike autoplay, guided play does not restart the stage.
			playMode = PlayMode.GuidePlay;
			this.playCount = playCount;
			this.onPause = onPause;
		}

		/// <summary>
		/// Does nothing in Standby; guided play sets the tile autoplay flags here because the
		/// private StartAutoPlay sets them only for autoplay.
		/// </summary>
		public void TryStartAutoPlayOrGuidePlay() {
			if (isAutoplay) {
				StartAutoPlay();
			} else if (isGuidePlay) {
				hdoList.ForEach(obj => {
					obj.SetAutoplay(true);
				});
				StartAutoPlay();
			}
		}

		/// <summary>
		/// オートプレイが開始された時コールされる
		/// </summary>
		private void StartAutoPlay() {
			// autoPlayCount counts autoplay runs only, so guided play leaves it unchanged.
			if (isGuidePlay == false) {
				autoPlayCount++;
			}

			Debug.Log("StartAutoPlay:" + autoPlayCount + ", GuidePlay:" + isGuidePlay);

			commonManager.GetOptionManager<AdManager>().EventUseAutoPlay(autoPlayCount);

			if (isGuidePlay == false) {
				// An inactive cursor is reset to the origin and made transparent before showing,
				// so it does not reappear at its last position.
				if (imgCursor.gameObject.activeSelf == false) {
					imgCursorUI.alpha = 0;
					imgCursorUI.lpos = Vector3.zero;
				}
				imgCursorUI.Activate();

				autoPlayTools.PlayStart(cursorSpeed);
				if (autoPlayHideUIs != null && autoPlayHideUIs.Length > 0) {
					foreach (var ui in autoPlayHideUIs) {
						ui.Fade(0, 0.2f);
					}
				}
				hdoList.ForEach(x => {
					x.SetAutoplay(true);
					x.isDontGet = false;	// 検出不可装備でリトライしてオートプレイだとバグるバグ修正
				});
			}
			coroutine = StartCoroutine(AutoPlay());
		}

		/// <summary>
		/// オートプレイが終了/抜けた時コールされる
		/// </summary>
		/// <param name="fadeAnim">Fadeアニメをするか</param>
		private void StopAutoPlay(bool fadeAnim = true) {
			// isGuidePlay is read before the mode is reset, so the cursor is faded only when
			// stopping autoplay.
			if (coroutine != null) {
				StopCoroutine(coroutine);
				coroutine = null;
			}
			if (isGuidePlay == false) {
				imgCursor.spriteName = "cursor03";
				if (fadeAnim && imgCursorUI) {
					imgCursorUI.Fade(0, 0.35f, 0, () => {
						imgCursorUI.Deactivate();
					});
				}
			}
			playMode = PlayMode.Standby;
		}

		/// <summary>
		/// 抜けて、ゲーム再開
		/// </summary>
		public void StopAutoPlayAndGameResume() {
			Debug.Log("<color=yellow>StopAndPlayAndGameResume()</color>");

			// Guided play never showed the tool bar or hid the UIs, so only autoplay restores
			// them.
			if (isGuidePlay == false) {
				autoPlayTools.PlayEnd();
				if (autoPlayHideUIs != null && autoPlayHideUIs.Length > 0) {
					foreach (var ui in autoPlayHideUIs) {
						ui.Fade(1, 0.2f);
					}
				}
			}
			StopAutoPlay();
		}

		public void ResumeAutoPlay() {
			if (isGuidePlay == false) {
				autoPlayTools.SetPauseWithCollider(false);
			}
		}

		/// <summary>
		/// オートプレイのシンガルコルーチン
		/// </summary>
		private IEnumerator AutoPlay() {
			// count holds the clicks of this run across all passes; playCount persists between
			// runs and feeds GetCurrentPlayAmount.
			var count = 0;
			while (true) {
				while (isPauseFromPlayAmount || isShowPopup) {
					yield return null;
				}

				// willPlay records whether this pass clicked anything; a pass with no selectable
				// alive tile ends the run.
				var willPlay = false;
				for (var i = 0; i < playList.Count; ++i) {
					var seltaroObject = playList[i];
					if (seltaroObject.isSelectable == false || seltaroObject.isAlive == false) continue;
					// Autoplay holds before its next tile while its tool bar is paused; guided play
					// has no tool bar.
					while (isAutoplay && autoPlayTools.IsPlaying == false) {
						yield return null;
					}
					// playCount is shared with GetCurrentPlayAmount, so it is advanced before
					// moving; a run ends once it has clicked as many tiles as the list holds.
					++playCount;
					if (count >= autoPlayList.Count) {
						break;
					}

					// 速度に合わせて間隔を開ける
					var distance = Screen.width * 0.9f;

					// Looks the display object up by reference to get the tile's on-screen
					// position.
					var hdo = hdoList.Find(obj => {
						return obj.seltaroObject == seltaroObject;
					});
					var targetPos = hdo.transform.localPosition;
					var startPos = imgCursor.transform.localPosition;
					// Travel time assumes a fixed distance of 90% of the screen width: at width
					// 1000, cursorSpeed 300 and speed 1 it is 900 / 300 / 1 = 3 s, speed 2 gives
					// 1.5 s, and speed 4 gives 0 so moves and waits are instant.
					var time = autoPlayTools.Speed >= 4 ? 0 : (distance / cursorSpeed / autoPlayTools.Speed);

					// The first two clicks use one direct move lasting a quarter of time; the rest
					// of time passes in the wait below.
					if (++count <= 2) {
						// 最初の二回は動かす
						imgCursorUI.Move(targetPos + imgCursorOffset, time / 4.0f, 0, () => {
							// 一番目と二番目はクリック
							if (hdo.isAlive && hdo.isSelectable) {
								onSelectSeltaro(hdo);
							}
						});
					} else {
						// Later clicks take two legs that together last time: three quarters of it
						// to a point short of the target by a quarter of the vertical gap, then
						// the last quarter to the target. With time 3 s and a gap of 100 in y, the
						// cursor is 25 short after 2.25 s and on the tile at 3 s.
						var timeMove = time / 4.0f;
						var timeClick = time / 2.0f;
						var offset = new Vector3(0, (targetPos.y - startPos.y) / 4.0f, 0);
						imgCursorUI.Move(targetPos + imgCursorOffset - offset, timeMove * 3, 0, () => {
							imgCursorUI.Move(targetPos + imgCursorOffset, timeMove, 0, () => {
								// 三番目以降はクリック
								if (hdo.isAlive && hdo.isSelectable) {
									// A refused click with no tiles left ends the run from inside
									// the move callback; StopAutoPlay also stops the coroutine, so
									// no further clicks follow.
									if (onSelectSeltaro(hdo) == false && shanghaiScene.RestSeltaroAmount <= 0) {
										StopAutoPlay();
										return;
									}
								}
							});
						});
					}
					// The wait spans the whole move, so the next move does not start before this
					// one finishes.
					yield return new WaitForSeconds(time);
					willPlay = true;
				}

				// After a full pass the run ends if the board is deadlocked or nothing was
				// clicked; otherwise another pass is made over the updated tiles.
				if (sm.isDeadlocked || willPlay == false) {
					break;
				}
			}
			FinishAutoPlay();
		}

		/// <summary>
		/// After a run ends, the quit popup is shown in its finished form.
		/// </summary>
		private void FinishAutoPlay() {
			StopAutoPlay();

			ShowAutoplayQuitPopup(false);
		}

		/// <summary>
		/// nowPlaying selects what closing does: while playing it unpauses the tool bar, after a
		/// run it stops and reports the end through onEndAutoPlay. The left button restarts as a
		/// replay, first moving a fully visible cursor back to the origin over 0.5 s; the quit
		/// button ends autoplay.
		/// </summary>
		public void ShowAutoplayQuitPopup(bool nowPlaying) {
			var popup = PopupUtil.CreatePopup<AutoplayQuitPopup>();
			popup.Init(nowPlaying);
			if (nowPlaying) {
				popup.OnCloseFinish = () => {
					autoPlayTools.SetPause(false);
				};
			} else {
				popup.OnCloseFinish = () => {
					StopAutoPlay();
					if (onEndAutoPlay != null) {
						onEndAutoPlay.Invoke();
					}
				};
			}
			popup.OnLeftButtonCloseFinish = () => {
				StopAutoPlay(false);

				if (imgCursorUI && imgCursorUI.alpha == 1) {
					imgCursorUI.Move(Vector3.zero, 0.5f, 0, () => {
						StartAutoPlayReplay();
					});
				} else {
					StartAutoPlayReplay();
				}
			};
			popup.OnQuitButtonFinish = () => {
				StopAutoPlay();
				if (onEndAutoPlay != null) {
					onEndAutoPlay.Invoke();
				}
			};
		}

		/// <summary>
		/// Returns true when autoplay handled the clear, fading the cursor out over 1 s before
		/// finishing so the quit popup follows the fade; returns false in other modes.
		/// </summary>
		public bool OnStageClear() {
			if (isAutoplay) {
				if (imgCursorUI) {
					imgCursorUI.Fade(0, 1f, 0, () => {
						FinishAutoPlay();
					});
				} else {
					FinishAutoPlay();
				}
				return true;
			}
			return false;
		}


		// 途中で抜けたら見せる 再生途中なら消す
		public float GetCurrentPlayAmount() {
			// Fraction of the run done, e.g. 15 clicks of a 30-tile list gives 0.5.
			return (float)playCount / (float)autoPlayList.Count;
		}

		/// <summary>
		/// Maps a play type to the share of the list to play; None and unknown values mean the
		/// whole list.
		/// </summary>
		private float GetPlayAmount(PlayType playType) {
			switch (playType) {
			case PlayType.None:
			default:
				return 1.0f;
			case PlayType.OneOfFour:
				return 0.25f;
			case PlayType.OneOfThree:
				return 0.3333f;
			}
		}
		/// <summary>
		/// Truncates the share and then rounds an odd count up to even: with 30 tiles, OneOfFour
		/// gives (int)7.5 = 7, then 8; OneOfThree gives (int)9.999 = 9, then 10.
		/// </summary>
		public int GetPlayCount(PlayType playType) {
			var count = (int)(autoPlayList.Count * GetPlayAmount(playType));
			count += count % 2;
			return count;
		}

		/// <summary>
		/// Restores the run counter, which decides whether the first-use ad event fires and grows
		/// by one per autoplay run.
		/// </summary>
		public void ContinueFromData(int autoPlayCount) {
			this.autoPlayCount = autoPlayCount;
		}
	}
}
