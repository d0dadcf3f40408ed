/*
 * Drives the stage-select scene. Awake resets the init flags, and the Start coroutine runs a fixed
 * sequence: sync stage data with the server if needed, build the map, and wait for downloads and
 * map loading behind a progress bar. It then optionally plays an area-clear camera zoom, frames
 * the camera on a stage sphere, and shows clear popups followed by the login bonus. Popups report
 * completion through areaClearPopupFinish and the login bonus through FinishLoginBonus; Start
 * polls each of these every frame before setting isInitFinish, and the menu handlers ignore taps
 * until then.
 */
namespace Obnedor
{
	using System;
	using System.Collections;
	using UnityEngine;

	public class StageSelectVer2SceneManager : SceneBase
	{
		/// <summary>
		/// Seconds for the zoom tween that starts an area-clear animation; the delay below
		/// postpones it, and the end duration is shared by the return zoom and the camera pan in
		/// InitViewport.
		/// </summary>
		public const float AREA_CLEAR_START_CAMERA_ANIM_DURATION = 1.5f;
		public const float AREA_CLEAR_START_CAMERA_ANIM_DELAY    = 0.65f;
		public const float AREA_CLEAR_END_CAMERA_ANIM_DURATION   = 1.1f;
		private const string EDITOR_DEBUG_FORCE_AREA_CLEAR       = "ShanghaiDebug_ForceAreaClear";

		[SerializeField]
		private StageSelectStatusView statusView;
		[SerializeField]
		private BlackholeView blackholeView;
		[SerializeField]
		private StageSelectMapManager map;
		[SerializeField]
		private PinchInOut viewportCamera;
		[SerializeField]
		private TouchBlocker touchBlocker;
		[SerializeField]
		private GameObject loadResourceTouchBlocker;
		[SerializeField]
		private GameObject loadingDisplay;
		[SerializeField]
		private StageSelectBg stageSelectBg;
		[SerializeField]
		private MyMenuButton myMenuButton;

		/// <summary>
		/// Set when the viewport reaches its first scale, either at once or when the return zoom
		/// tween completes; Start polls it.
		/// </summary>
		private bool isViewPortInit;

		[SerializeField]
		private AssetBundleDownloadProgress progress;

		private int loadCount;
		[SerializeField]
		private VisibleController modeDisplay;

		/// <summary>
		/// True when an area was cleared on normal mode and the opened normal-area count is still
		/// below the friend slot area limit; it makes the clear popups chain into the friend slot
		/// popup.
		/// </summary>
		private bool showFriendSlotIncreacePopup;
		public bool isOpenStageSelectPopup;
		/// <summary>
		/// Focus marker placed under the selected stage sphere; it is reset to null on each
		/// InitViewport call.
		/// </summary>
		private GameObject focusSphere;
		/// <summary>
		/// Captured in Start before SetCurrentStageCleared resets the stored flag, so InitViewport
		/// still sees the cleared state.
		/// </summary>
		private bool isCurrentStageCleared;

		public OnCallMainStatusFinish onCallMainStatusFinish;

		public bool isFinishLoginBonus { get; private set; }

		public bool isInitFinish { get; private set; }

		[SerializeField]
		private float viewportFirstScale = 1.3f;

		private void Awake()
		{
			isInitFinish = false;
			isFinishLoginBonus = false;

			// Blocks touches while blackhole resources load when the previous scene passed that
			// parameter; EnableLoadResourceTouchBlocker can turn it off again.
			if (commonManager.nextSceneParm.ContainsKey(NextSceneParamKey.OnLoadBlackholeResource))
			{
				loadResourceTouchBlocker.SetActive(true);
			}
		}

		private IEnumerator Start()
		{
			if (commonManager.GetCurrentStageCleared(commonManager.IsHard))
			{
				isCurrentStageCleared = true;
			}

			modeDisplay.Change(commonManager.IsHard);

			myMenuButton.Init();
			myMenuButton.onMyPage       = OnMyPage;
			myMenuButton.onFriendList   = OnFriendList;

			bool isFinished = false;
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();

			// Stage info is fetched only while StageDataSync is unset; on success the max stage is
			// updated and the wait below ends.
			if (!status.StageDataSync)
			{
				SELECTED_AREA currentArea = (commonManager.IsHard) ? status.CurrentAreaHard : status.CurrentArea;

				dataManager.stageDataManager.SendGetStageInfo(currentArea, () =>
				{
					dataManager.stageDataManager.UpdateMaxStage();
					isFinished = true;
				}, () =>
				{
					SendMainStatus(() =>
					{
						dataManager.stageDataManager.UpdateMaxStage();
						commonManager.AddNextSceneParam(NextSceneParamKey.StageData, true, true);
						StartCoroutine(FadeIn());
						SceneChange("Title", false, null);
						Debug.Log("TitleSceneChange");
					});
				});

				while (!isFinished)
				{
					yield return 0;
				}

				status.StageDataSync = true;
			}

			dataManager.UpdateCurrentStage();

			// Seeds Unity's random generator with the date as an eight-digit yyyyMMdd integer, so
			// random results repeat for the whole calendar day.
			int date = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
			UnityEngine.Random.InitState(date);

			bool isHard = commonManager.IsHard;
			ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
			map.Init(isHard, ss.AreaClearFlg, ss.AllAreaClearFlg);

			stageSelectBg.ChangeDifficulty(isHard);

			PlayBGM();
			SettingTouchEffect();
			UpdateStatusView();

			LoginBonusManager loginBonusMng = new LoginBonusManager();
			loginBonusMng.Check();

			InitBlackhole1();

			bool fade = true;
			bool load = false;
			// With files still queued, the download bar is shown and the fade-in starts now, and
			// fade is cleared so the fade-in below is not started a second time.
			if (Shanghai.FileDownLoader.QueueLength > 0)
			{
				progress.onUpdateProgress = GetDownloadProgress;
				progress.SetLabelDonwloading();
				progress.OnUpdate();
				progress.Activate();
				StartCoroutine(FadeIn());
				fade = false;
			}

			while (!map.isLoadFinish)
			{
				// Once the download bar reads at least 0.99, it switches once to loading progress;
				// if the bundle queue is empty at that moment, the loader's own current progress
				// is shown instead of a counted ratio.
				if (!load && progress.prevValue >= 0.99f)
				{
					load      = true;
					loadCount = Shanghai.AssetBundleLoader.QueueLength;

					if (loadCount == 0)
					{
						progress.onUpdateProgress = GetLoadingProgress2;
					}
					else
					{
						progress.onUpdateProgress = GetLoadingProgress;
					}

					progress.SetLabelLoading();
				}

				yield return null;
			}

			progress.Fade(1.0f, 0.0f, 0.0f, () =>
			{
				progress.Deactivate();
			});

			if (fade)
			{
				StartCoroutine(FadeIn());
			}

			// Keeps the original max scale so InitViewport can restore it after the area-clear
			// animation raises the limit.
			float max = viewportCamera.maxScale;
			bool viewPortAnim = false;
			if (map.isAreaClearAnimation)
			{
				viewPortAnim = true;
				float current = viewportCamera.currentScale;

				isFinished = false;
				// The max scale is raised to the target first so the tween can zoom past the usual
				// limit; the clear animation itself starts only when the zoom tween completes,
				// after its delay.
				viewportCamera.maxScale = map.areaClearAnimationStartCaleraScale;
				GeneralTweener.Begin(gameObject,
					current,
					map.areaClearAnimationStartCaleraScale,
					AREA_CLEAR_START_CAMERA_ANIM_DURATION,
					AREA_CLEAR_START_CAMERA_ANIM_DELAY,
					(value) => {
						viewportCamera.SetScale(value);
					},
					() => {
						map.PlayAreaClearAnimation();
					});
				
				map.MapFadeOut();
				while (map.isAreaClearAnimation)
				{
					yield return null;
				}

				yield return new WaitForSeconds(0.5f);
			}

			// isViewPortInit is false on the first pass, so this runs once per Start; the wait
			// covers the animated case, where the tween callback sets the flag.
			if (!isViewPortInit)
			{
				InitViewport(viewPortAnim, max);

				while (!isViewPortInit)
				{
					yield return null;
				}

				yield return new WaitForSeconds(0.4f);
			}

			int openNormal = StageDataUtil.CalcAreaOpenCounter(ss);
			int openHard   = StageDataUtil.CalcHardAreaOpenCounter(ss);

			// Example: with friend_slot_area_max 5, an open normal count of 4 gives 4 > 4, which
			// is false, so the popup is shown, while a count of 5 suppresses it; the test equals
			// openNormal < friend_slot_area_max.
			showFriendSlotIncreacePopup = !isHard && ss.AreaClearFlg && !(openNormal > dataManager.FriendInfo.friend_slot_area_max-1);
			Debug.Log("allAreaClearFlg = " + ss.AllAreaClearFlg);
			Debug.Log("areaClearFlg = " + ss.AreaClearFlg);
			// Exactly one branch runs. Each either opens a popup whose close sets
			// areaClearPopupFinish or sets it directly, and the consumed clear flag is reset on
			// ShanghaiStatus.
			if (ss.AllAreaClearFlg)
			{
				if (isHard)
				{
					OpenAllHardAreaClearPopup();
				}
				else
				{
					OpenAllAreaClearPopup();
				}

				ss.AllAreaClearFlg = false;
			}
			else if (ss.AreaClearFlg)
			{
				if (isHard)
				{
					// On hard mode, clearing an area while fewer hard areas than normal areas are
					// open shows the no-release popup.
					if (openHard < openNormal)
					{
						OpenNoReleaseAreaPopup();
					}
					else
					{
						areaClearPopupFinish = true;
					}
				}
				else
				{
					// An open normal count of 1 gives the hard-mode release popup, which can chain
					// into the friend slot popup.
					if (openNormal == 1)
					{
						OpenReleaseHardModePopup();
					}
					else if (showFriendSlotIncreacePopup)
					{
						OpenFriendSlotIncreacePopup();
					}
					else
					{
						areaClearPopupFinish = true;
					}
				}

				ss.AreaClearFlg = false;
			}
			else
			{
				areaClearPopupFinish = true;
			}

			// Resets the stored cleared flag for this difficulty, after InitViewport has already
			// used isCurrentStageCleared.
			commonManager.SetCurrentStageCleared(commonManager.IsHard, false);

			while (!areaClearPopupFinish)
			{
				yield return null;
			}

			// The login bonus is shown only after the clear popups close; FinishLoginBonus ends
			// this wait.
			loginBonusMng.Show();
			while (!isFinishLoginBonus)
			{
				yield return null;
			}

			// OnMyPage, OnFriendList and OnBlackholeSelect respond only after this point.
			isInitFinish = true;
		}

		private void Update()
		{
		}

		// ダウンロードの進捗
		public float GetDownloadProgress()
		{
			return Shanghai.FileDownLoader.currentProgress;
		}

		// ロードの進捗
		public float GetLoadingProgress()
		{
			// バンドル数 - キュー = 何個ロードされたか
			int loaded = loadCount - Shanghai.AssetBundleLoader.QueueLength;
			// loadCount is taken from the bundle queue when loading starts; for example, 8 queued
			// with 2 left gives 6 / 8 = 0.75.
			float res  = 0.0f;
			
			try
			{
				res = (float)loaded / (float)loadCount;
			}
			catch (DivideByZeroException)
			{
				res = 0.0f;
			}

			return res;
		}

		// ロードの進捗(マップからのロード用)
		public float GetLoadingProgress2()
		{
			return Shanghai.AssetBundleLoader.currentProgress;
		}

		private void PlayBGM()
		{
			BGMManager bgmManager = commonManager.GetOptionManager<BGMManager>();
			bgmManager.StartBGM(BGMManager.BGMType.StageSelect, true, true);
		}

		private void SettingTouchEffect()
		{
			TouchEffectManager touchEffectManager = commonManager.TouchEffectManager;
			touchEffectManager.IsManual = false;
		}

		public void UpdateStatusView()
		{
			statusView.UpdateView();
		}

		public void FinishLoginBonus()
		{
			// Ends the login bonus wait in Start, refreshes the status display and runs the second
			// blackhole check.
			isFinishLoginBonus = true;
			UpdateStatusView();
			InitBlackhole2();
		}

		private void FinishLoadBlackholeResource()
		{
		}

		public void SelectBlackholeView()
		{
		}

		private void InitBlackhole1()
		{
			// Handles the RESIDENT state before the login bonus: plays the animation, jumps the
			// status view tween to its end with touches blocked, then calls
			// FinishBlackholeAnimation at once to unblock.
			blackholeView.Init();
			UITweener tween = statusView.GetComponent<UITweener>();

			if (blackholeView.State == BlackholeView.Status.RESIDENT)
			{
				blackholeView.ShowAndPlayAnim();
				tween.enabled = true;
				touchBlocker.SetEnable(true);
				tween.tweenFactor = 1.0f;

				FinishBlackholeAnimation();
			}
		}

		private void InitBlackhole2()
		{
			UITweener tween = statusView.GetComponent<UITweener>();
			// Handles the ARRIVAL state after the login bonus; touches stay blocked until
			// FinishBlackholeAnimation is called.
			if (blackholeView.State == BlackholeView.Status.ARRIVAL)
			{
				blackholeView.ShowAndPlayAnim();
				tween.enabled = true;
				touchBlocker.SetEnable(true);
			}
		}

		public void FinishBlackholeAnimation()
		{
			touchBlocker.SetEnable(false);

			// After giving up a main game, the stage is selected again instead of running the
			// first-clear check; the flag is cleared so this happens once.
			if (commonManager.IsGiveUpMainGame)
			{
				GiveUpMainGameToRetry();
				commonManager.IsGiveUpMainGame = false;
			}
			else
			{
				ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();

				// The blackhole release popup is shown once, then its flag is cleared.
				if (ss.FirstFiveTeenClear)
				{
					ReleaseBlackHoleModePopup();
					ss.FirstFiveTeenClear = false;
				}
			}
		}

		private void InitViewport(bool anim, float max)
		{
			// Linear curve for the non-animated pan; in the animated case it is replaced by the
			// zoom tween's curve so pan and zoom move alike.
			AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

			// カメラのアニメーション演出
			if (anim)
			{
				GeneralTweener tw = GeneralTweener.Begin(gameObject,
					viewportCamera.currentScale,
					viewportFirstScale,
					AREA_CLEAR_END_CAMERA_ANIM_DURATION,
					0.0f,
					(value) => {
						viewportCamera.SetScale(value);
					},
					() => {
						// Restores the max scale saved before the area-clear zoom.
						viewportCamera.maxScale = max;
						isViewPortInit = true;
					});

				curve = tw.curve;
				
				map.MapFadeIn();
			}
			else
			{
				viewportCamera.SetScale(viewportFirstScale);
				isViewPortInit = true;
			}

			ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
			int currentStage = ss.GetCurrentStage(commonManager.IsHard);

			focusSphere = null;

			StageSphereBase selectedSphere = null;

			// beforeSphere is the sphere with a stage number one lower than the current sphere, on
			// the same difficulty.
			StageSphereBase currentSphere = (map.CurrentStageSphere != null) ? map.CurrentStageSphere.GetComponent<StageSphereBase>() : null;
			StageSphereBase beforeSphere = null;
			if (currentSphere != null)
			{
				beforeSphere = map.GetStageSphere(commonManager.IsHard, currentSphere.StageData.StageNum - 1);
			}

			// 初期値設定
			bool isSetFocus = true;
			// Default focus is stage 1; the branches below may move it or pick a sphere to mark.
			Vector3 focusedPos = map.GetStageSphere(commonManager.IsHard, 1).transform.localPosition;

			// After a clear, the camera centers halfway between the previous and current spheres
			// and no marker is shown; with neither sphere present, the all-clear stage is chosen
			// and marked instead.
			if (isCurrentStageCleared)
			{
				isSetFocus = false;
				if (currentSphere != null && beforeSphere != null)
				{
					focusedPos = Vector3.Lerp(beforeSphere.transform.localPosition, currentSphere.transform.localPosition, 0.5f);
				}
				else if (currentSphere != null)
				{
					focusedPos = currentSphere.transform.localPosition;
				}
				else if (beforeSphere != null)
				{
					focusedPos = beforeSphere.transform.localPosition;
				}
				else
				{
					selectedSphere = SetAndGetStageAllClear(ss, ref currentStage);
					isSetFocus = true;
				}
			}
			else if (currentStage == -1)
			{
				// With a current stage of -1 the marker stays hidden; without a current sphere,
				// the stage becomes 1 and that sphere is selected.
				isSetFocus = false;
				if (currentSphere != null)
				{
					focusedPos = currentSphere.transform.localPosition;
				}
				else
				{
					currentStage = 1;
					selectedSphere = map.GetStageSphere(commonManager.IsHard, currentStage);
				}
			}
			else if (currentStage == 0)
			{
				// Stage 0 focuses the current sphere without a marker when one exists, and
				// otherwise falls back to the all-clear stage with the marker shown.
				if (currentSphere != null)
				{
					focusedPos = currentSphere.transform.localPosition;
					isSetFocus = false;
				}
				else
				{
					selectedSphere = SetAndGetStageAllClear(ss, ref currentStage);
				}
			}
			else
			{
				selectedSphere = map.GetStageSphere(commonManager.IsHard, currentStage);
			}

			if (selectedSphere != null)
			{
				focusedPos = selectedSphere.transform.localPosition;
			}

			// In the animated case, the scale is set to the first scale so FitAndOffset computes
			// the pan at the final zoom, then restored so the running zoom tween continues from
			// where it was.
			float currentScale = viewportCamera.currentScale;
			if (anim)
			{
				viewportCamera.SetScale(viewportFirstScale);
			}

			viewportCamera.FitAndOffset(focusedPos, curve, anim, AREA_CLEAR_END_CAMERA_ANIM_DURATION);

			if (anim)
			{
				viewportCamera.SetScale(currentScale);
			}

			// Because focusSphere was reset to null above, a new marker is created under the
			// selected sphere.
			if (selectedSphere != null)
			{
				if (focusSphere == null)
				{
					focusSphere = StageDataUtil.CreateStageSphereFocus(selectedSphere.gameObject);
				}
				else
				{
					Transform transform = focusSphere.transform;
					transform.parent      = selectedSphere.transform;
					transform.localPosition = Vector3.zero;
				}
			}

			// フォーカス表示非表示
			if (focusSphere != null)
			{
				// isSetFocus decides whether the marker is visible; without a selected sphere no
				// marker exists.
				focusSphere.SetActive(isSetFocus);
			}
		}

		private StageSphereBase SetAndGetStageAllClear(ShanghaiStatus ss, ref int stage)
		{
			// Example: when this difficulty's current area is MOUSE the stage becomes 105,
			// otherwise 100; it is stored as the current stage and its sphere is returned.
			stage = 100;

			// どのエリアに行くか
			SELECTED_AREA currentAreaSelected = ss.CurrentArea;
			if (commonManager.IsHard)
			{
				currentAreaSelected = ss.CurrentAreaHard;
			}

			if (currentAreaSelected == SELECTED_AREA.MOUSE)
			{
				stage += 5;
			}
			
			ss.SetCurrentStage(commonManager.IsHard, stage);
			return map.GetStageSphere(commonManager.IsHard, stage);
		}

		public void EnableLoadingDisplay(bool isEnabled)
		{
			loadingDisplay.SetActive(isEnabled);
		}

		public void EnableTouchBlocker(bool isEnabled)
		{
			touchBlocker.SetEnable(isEnabled);
		}

		public void EnableLoadResourceTouchBlocker(bool isEnabled)
		{
			loadResourceTouchBlocker.SetActive(isEnabled);
		}
		
		public void EnableBlackhole(bool isEnabled)
		{
			blackholeView.SetWaitMove(isEnabled);
		}

		/// <summary>
		/// リタイアしたらメインゲームからブラックホール演出に入らず改めてステージ選択にしてrequestを押す
		/// </summary>
		private void GiveUpMainGameToRetry()
		{
			// Reruns map stage selection so the player returns to selection instead of the
			// blackhole sequence.
			map.OnSelectStage();
		}

		private void OnClickExitButton()
		{
			// With communication enabled, the main status is sent before returning to Title.
			if (Renvotor.DebugTool.IS_COMMUNICATION)
			{
				SendMainStatus(() =>
				{
					SceneChange("Title", true, null);
				});
			}
			else
			{
				SceneChange("Title", true, null);
			}
		}

		private void OnApplicationPause(bool pause)
		{
			// On resume the main status is fetched again, the status view is refreshed, and any
			// onCallMainStatusFinish listener is notified.
			if (!pause)
			{
				CommunicationUtil.CallGetMainStatus(() =>
				{
					statusView.UpdateView();

					if (onCallMainStatusFinish != null)
					{
						onCallMainStatusFinish();
					}
				});
			}
		}

		private void OpenReleaseHardModePopup()
		{
			Debug.Log("<color=red>openHard</color>");
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title   = Localization.Get("popup_info_title");
			popup.Body    = Localization.Get("popup_release_hard_mode_body");
			popup.SpacingY = 18;
			// If the friend slot popup is due, closing this popup chains into it and that popup
			// sets areaClearPopupFinish; otherwise closing sets the flag directly.
			if (showFriendSlotIncreacePopup)
			{
				popup.OnCloseFinish += () =>
				{
					OpenFriendSlotIncreacePopup();
				};
			}
			else
			{
				popup.OnCloseFinish = () =>
				{
					areaClearPopupFinish = true;
				};
			}
		}


		private void OpenNoReleaseAreaPopup()
		{
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title = Localization.Get("popup_info_title");
			popup.Body = Localization.Get("popup_no_release_area_body");
			popup.SpacingY = 18;
			if(showFriendSlotIncreacePopup)
			{
				popup.OnCloseFinish += () =>
				{
					OpenFriendSlotIncreacePopup();
				};
			}
			else
			{
				popup.OnCloseFinish = () =>
				{
					areaClearPopupFinish = true;
				};
			}
		}

		private void OpenAllAreaClearPopup()
		{
			SimpleTwoRowPopup popup = PopupUtil.CreatePopup<SimpleTwoRowPopup>(true, true);
			popup.Title    = Localization.Get("popup_all_area_clear_title");
			popup.BodyKey  = "popup_all_area_clear_0_1";
			popup.BodyKey2 = "popup_all_area_clear_0_2";
			popup.SpacingY = 8;
			popup.FontSize2 = 22;
			popup.PosY = 32;
			popup.PosY2 = -64;
			popup.Color2 = Color.red;
			if (showFriendSlotIncreacePopup)
			{
				popup.OnCloseFinish += () =>
				{
					OpenFriendSlotIncreacePopup();
				};
			}
			else
			{
				popup.OnCloseFinish = () =>
				{
					areaClearPopupFinish = true;
				};
			}
		}

		private void ReleaseBlackHoleModePopup()
		{
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title   = Localization.Get("popup_blackhole_release_title");
			popup.Body    = Localization.Get("popup_blackhole_release_body");
			popup.SpacingY = 18;
		}

		private void OpenFriendSlotIncreacePopup()
		{
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
			popup.Title       = Localization.Get("friend_increace_area_popup_title");
			popup.Body        = string.Format(Localization.Get("friend_increace_area_popup_body"), StageDataUtil.GetAreaName(dataManager.ShStatus.CurrentArea));
			popup.OnCloseFinish = () =>
			{
				areaClearPopupFinish = true;
			};
			// Each time this popup opens, the local friend slot maximum rises by one.
			dataManager.FriendInfo.friend_slot_max++;
		}

		private void OpenAllHardAreaClearPopup()
		{
			SimpleTwoRowPopup popup = PopupUtil.CreatePopup<SimpleTwoRowPopup>(true, true);
			popup.Title   = Localization.Get("popup_all_area_clear_title");
			popup.BodyKey = "popup_all_area_clear_1_1";
			popup.BodyWidth += 32;
			popup.BodyKey2 = "popup_all_area_clear_1_2";
			popup.SpacingY = 8;
			popup.FontSize2 = 22;
			popup.PosY = 48;
			popup.PosY2 = -80;
			popup.Color2 = Color.red;
			// The hard all-clear popup never chains to the friend slot popup, since
			// showFriendSlotIncreacePopup requires normal mode.
			popup.OnCloseFinish = () =>
			{
				areaClearPopupFinish = true;
			};
		}

		/// <summary>
		/// MainStatusの送信
		/// </summary>
		private void SendMainStatus(Action callBack = null)
		{
			Indicator.Show();
			// On timeout, a popup offers to resend with the same callback.
			Indicator.SetCallback(() =>
			{
				Indicator.OpenTimeOutPopup(true, () =>
				{
					SendMainStatus(callBack);
				});
			});
			if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.StageSelectVer2SceneManager_SendMainStatus)
				CommunicationUtil.isDebug = true;
			// The response is parsed into a MainStatus and stored before the callback runs; any
			// exception opens a communication error popup whose retry sends again, and the
			// indicator stops on both paths.
			CommunicationUtil.MainStatus((result) => {
						try
						{
							MainStatus mainStatus = new MainStatus(result);
							ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
							ss.SetMainStatus(mainStatus);
							if (callBack != null) callBack();
						}
						catch (ArgumentException)
						{
							PopupUtil.CommunicationError(result, true, () =>
							{
								SendMainStatus(callBack);
							}, string.Empty);
						}
						catch (Exception)
						{
							PopupUtil.CommunicationError(result, true, () =>
							{
								SendMainStatus(callBack);
							}, string.Empty);
						}

						Indicator.Stop();
					}, null, true);
		}

		private void OnMyPage()
		{
			// Ignored until Start has finished, so the scene is not left mid-setup.
			if (!isInitFinish)
			{
				return;
			}

			// Records this scene as the return target before switching.
			commonManager.AddNextSceneParam(NextSceneParamKey.MyPageBackScene, "StageSelectVer2", true);
			SceneChange("MyPage", true, null);
		}

		private void OnFriendList()
		{
			if (!isInitFinish)
			{
				return;
			}

			commonManager.AddNextSceneParam(NextSceneParamKey.FriendListBackScene, "StageSelectVer2", true);
			SceneChange("FriendsList", true, null);
		}

		private void OnBlackholeSelect()
		{
			if (!isInitFinish)
			{
				return;
			}

			commonManager.AddNextSceneParam(NextSceneParamKey.BlackholeBackScene, "StageSelectVer2", true);
			SceneChange("BlackholeSelect", true, null);
		}

		/// <summary>
		/// Signature for onCallMainStatusFinish, invoked after the main status refresh on resume.
		/// </summary>
		public delegate void OnCallMainStatusFinish();
		/// <summary>
		/// Set by the clear popups' close handlers or directly by Start; Start waits on it before
		/// the login bonus.
		/// </summary>
		private bool areaClearPopupFinish;
	}
}
