/*
 * Builds the Blackhole time attack select popup: three mode columns are cloned from a template and
 * laid out side by side. Each column shows the best time and total score for one tile count, and a
 * heart view is chosen by stamina. Choosing a column goes through OnSelectionStart, which starts
 * at once under the ad-stamina flag, opens a stamina recovery or ad popup, or first fetches main
 * status with one heart paid. GameStart stores next-scene parameters, clears saved continue data,
 * optionally flies a heart onto the column, then closes and loads Speed_Shanghai. Failed requests
 * or failed ads close this popup and rebuild a fresh one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Renvotor.DebugTool;
using UnityEngine;

namespace Obnedor
{
	public class BlackholeTimeAttackSelectPopup : SimplePopup
	{	
		[SerializeField]
		private float margin = 24f;
		[SerializeField]
		private BlackholeTimeAttackSelectPopupModeColumn baseColumn;
		[SerializeField]
		private UISprite arrow;
		[SerializeField]
		private ConsumeStaminaView staminaView;
		[SerializeField]
		private StaminaCountOverView staminaCountOverView;
		[SerializeField]
		private SimpleBezierTweenPosition heartTP;
		[SerializeField]
		private TweenAlpha heartTA;
		[SerializeField]
		private TweenScale heartTS;
		[SerializeField]
		private VisibleController visibleController;
		[SerializeField]
		private TouchBlocker touchBlocker;
		
		/// <summary>
		/// Columns in creation order, so list[i] matches index i of
		/// Consts.EVENT_TIME_ATTACK_TILES_NUM as used by GameStart.
		/// </summary>
		private List<BlackholeTimeAttackSelectPopupModeColumn> list = new List<BlackholeTimeAttackSelectPopupModeColumn>();
		// SceneManagerの情報保持用		
		private SceneBase sceneManager;
		// イベントの情報保持用
		private Event2Data eventData;
		/// <summary>
		/// Day of the server date minus one, used as the stage data index for every column and for
		/// the next scene; day 15 gives 14.
		/// </summary>
		private int stageDataIndex;
		
	    /// <summary>
	    /// True when more than five hearts are held; it picks which heart view is shown and
	    /// animated.
	    /// </summary>
	    private bool isOverStamina;

		/// <summary>
		/// Cleared while the ad recovery flow runs, so a resume from pause does not refresh
		/// stamina; only the ad success path sets it again.
		/// </summary>
		private bool isCheckStatus = true;

		/// <summary>
		/// Read in Init from the ad manager's timeAttackEmptyStamina flag; when true, starting
		/// skips every stamina check and no heart is spent or animated.
		/// </summary>
		private bool isAdFlg;
		private bool isGameStart;
		private bool isPause;

		/// <summary>
		/// Columns start one column width plus the margin left of the template and step right by
		/// the same amount; with width 200, margin 24 and the template at x 0, they sit at -224, 0
		/// and 224. If any tile count has no time attack status, Init returns at once. Later
		/// columns are then not created, the template stays active, and the arrow, stamina view and
		/// ad setup are not done.
		/// </summary>
		public void Init(SceneBase sceneManager, Event2Data eventData)
		{
			this.sceneManager = sceneManager;
			this.eventData = eventData;
		
			Vector2 size = baseColumn.GetSize();
		
			Vector3 lpos = baseColumn.lpos;
			lpos.x -= size.x + margin;
			
			if (dataManager.EventList.serverDate.Day >= 1)
			{
				stageDataIndex = dataManager.EventList.serverDate.Day - 1;	
			}
			
			// ３つ分のタイムアタックポップアップモードコラムを用意する
			for (int i=0; i<3; i++) {
				BlackholeTimeAttackSelectPopupModeColumn column = CreateColumn();
				
				Event2StatusDataTimeAttack timeAttackStatus = dataManager.EventStatus.GetStatusTimeAttack(Consts.EVENT_TIME_ATTACK_TILES_NUM[i]);
				if (timeAttackStatus == null) {
					Debug.Log("Get status failed.:tiles_num = " + Consts.EVENT_TIME_ATTACK_TILES_NUM[i]);
					return;
				}
				
				StageDataColumn stageData = dataManager.GetSpeedSHStageData(i, stageDataIndex);
				
				column.Init(i, stageData, timeAttackStatus.best_time, timeAttackStatus.total_score.ToString());
				column.lpos = lpos;
				column.onSelectionStart = OnSelectionStart;
				column.onSelectionRanking = OnSelectionRanking;
				
				list.Add(column);

				lpos.x += size.x + margin;
			}
			
			// 用意したポップアップは非表示にする
			baseColumn.Deactivate();

			//遊び方の矢印表示がオンならアロー表示
			bool isShowInstruction = PlayerPrefsManager.IsBootSeltaroScale();
			// The instruction arrow is shown once: the stored flag is read and then cleared.
			arrow.gameObject.SetActive(isShowInstruction);
			PlayerPrefsManager.SetBootSeltaroScale(false);
			
			UpdateStaminaView();
			
			isAdFlg =admanager.GetFlg("timeAttackEmptyStamina");
			visibleController.Change(isAdFlg);
		}

		private BlackholeTimeAttackSelectPopupModeColumn CreateColumn()
		{
			BlackholeTimeAttackSelectPopupModeColumn column = 
				baseColumn.gameObject.DuplicateGameObject<BlackholeTimeAttackSelectPopupModeColumn>();
			
			// Each clone takes the template's sibling index, which pushes the template after it
			// among its siblings.
			column.transform.SetSiblingIndex(baseColumn.trans.GetSiblingIndex());
			
			return column;
		}
		
		// 挑戦する　をクリック
		// 目標ラインセレクトポップアッププモードコラムから呼ばれる
		private void OnSelectionStart(int tilesNum, StageDataColumn data)
		{
			Debug.Log("OnSelectionStart");

			// This blocker is turned off again only when the stamina recovery popup closes; the
			// other branches go on to close this popup.
			touchBlocker.SetEnable(true);
			
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			
			// The ad flag is checked first, so while it is set the game starts without any heart
			// check. The ad offer appears only when hearts are at or below
			// AD_VIDEO_ENABLE_STAMINA_COUNT and a video is ready and off cooldown; otherwise main
			// status is fetched.
			if (isAdFlg)
			{
				GameStart(tilesNum, data, false);
			}
			else if (!UserDataUtil.IsSufficientStamina(1))
			{
				// ハートが足りない場合、ハート回復ポップアップを表示する
				ShowStaminaRecoverPopup(tilesNum, data);
			}
			else if (status.StaminaCnt <= AdManager.AD_VIDEO_ENABLE_STAMINA_COUNT && admanager.isReadyAdVideo && admanager.FinishAdCoolTime)
			{
				// ハートが不足する状態からゲームスタートに進むときだけ、広告ダイアログを表示する	
				ShowAdVideoPopup(tilesNum, data);
			}
			else
			{
				// 最新のハート状態を取得する
				SendMainStatus(tilesNum, data);
			}
		}
		
		/// <summary>
		/// alreadyClose means this popup is already closed, as on the ad success path, so the
		/// collider changes and OnClose are skipped and the scene changes at once. Without heart
		/// animation the popup closes and then changes scene; with it, the change waits in
		/// _GameStart.
		/// </summary>
		private void GameStart(int tilesNum, StageDataColumn data, bool heartAnimation = true, bool alreadyClose = false)
		{
			if (isAdFlg)
			{
				admanager.SetFlg(false);
			}
			
			isGameStart = true;
			
			if (!alreadyClose)
			{
				// すべてのボックスコライダを一時的に無効にする
				BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();
				// Every box collider except the touch blocker's is disabled, so no other button
				// can be pressed while the start runs.
				if (colliders != null && colliders.Length > 0)
				{
					foreach(BoxCollider collider in colliders)
					{
						if (collider.gameObject != touchBlocker.gameObject)
						{
							collider.enabled = false;
						}
					}
				}

			}
			
			// パラメータを渡す
			commonManager.AddNextSceneParam(NextSceneParamKey.SpeedShanghaiStageDataIndex, stageDataIndex);
			// The tile count stored is the Consts value at the column index, not the index itself.
			commonManager.AddNextSceneParam(NextSceneParamKey.SpeedShanghaiStageDataTilesNum, Consts.EVENT_TIME_ATTACK_TILES_NUM[tilesNum]);
			commonManager.AddNextSceneParam(NextSceneParamKey.SpeedShanghaiPlayDate, commonManager.watch.Now);
			
			commonManager.AddNextSceneParam(NextSceneParamKey.EventData, eventData);
			commonManager.AddNextSceneParam(NextSceneParamKey.EventStatus, dataManager.EventStatus.GetStatusTimeAttack(Consts.EVENT_TIME_ATTACK_TILES_NUM[tilesNum]));
			
			// 再開データを消去しておく
			dataManager.ContinueSpeedJson = null;
			dataManager.DeleteContinueSpeedFile();
			
			if (heartAnimation)
			{
				// ハートを減らす
				if (!isOverStamina)
				{
					// staminaView animates one heart away; the count-over view instead lowers its
					// shown count by one before animating.
					staminaView.PlayAnimation(1);
				}
				else
				{
					staminaCountOverView.StaminaCount--;
					staminaCountOverView.PlayAnimation();
				}
				
				// ハートアニメを再生
				List<Vector3> controlPoints = new List<Vector3>();
				
				Transform transform = base.transform;
				
				Transform heartTransform = null;
				
				if (!isOverStamina)
				{
					heartTransform = staminaView.GetHeartTransform();
				}
				else
				{
					heartTransform = staminaCountOverView.GetHeartTransform();
				}
				
				// The heart path is a three-point curve in this popup's local space. It runs from
				// the heart icon, through a point 128 above and 64 right of the column's target
				// (64 left for column 2), to the target; a target at (100, 50) on column 0 gives a
				// middle point of (164, 178).
				controlPoints.Add(transform.InverseTransformPoint(heartTransform.transform.position));
				
				Vector3 heartTarget = transform.InverseTransformPoint(list[tilesNum].GetHeartTarget().position);
				float offset_width = 64f;
				if (tilesNum == 2)
				{
					offset_width = offset_width*-1;	
				}
				Vector3 lastControl = new Vector3(heartTarget.x+offset_width, heartTarget.y+128, 0);
				controlPoints.Add(lastControl);
				
				controlPoints.Add(heartTarget);
				heartTP.Play(controlPoints);
				
				heartTA.PlayForward();
				heartTS.PlayForward();
				
				StartCoroutine(_GameStart());
			}
			else if (!alreadyClose)
			{
				OnCloseFinish = () => {
					sceneManager.SceneChange("Speed_Shanghai");
				};
				
				OnClose();
			}
			else
			{
				sceneManager.SceneChange("Speed_Shanghai");	
			}
		}
		
		/// <summary>
		/// Waits frame by frame until neither stamina view is playing, then until the bezier tween
		/// reports finished and the alpha tween has disabled itself, and only then closes and
		/// changes scene.
		/// </summary>
		private IEnumerator _GameStart()
		{
			while(staminaCountOverView.isPlaying || staminaView.isPlaying)
			{
				yield return null;
			}

			while(!heartTP.isFinish || heartTA.enabled)
			{
				yield return null;
			}
			
			OnCloseFinish = () => {
				sceneManager.SceneChange("Speed_Shanghai");
			};
			
			OnClose();
		}

		// ランキングはこちらをクリック
		private void OnSelectionRanking(int tilesNum, StageDataColumn data)
		{
			// ランキングポップアップを作成
			RankingV2Popup popup = PopupUtil.CreatePopup<RankingV2Popup>(true, true);
			// The ranking popup is set up with the event id and the column index; this popup fades
			// out while it is open and fades back in when it closes.
			popup.InitTimeAttack(eventData.id, tilesNum);
			
			popup.OnCloseFinish = () => {
				Fade(0f, 1f, 0.2f, 0f);
			};
			
			Fade(1f, 0f, 0.2f, 0f);
		}
		
		// ポーズ時に呼ばれる
		private void OnApplicationPause(bool pause)
		{
			// Only a resume is handled. The refresh is skipped while the ad flow is active, after
			// a start has begun, or while an earlier refresh is pending. The touch blocker covers
			// the wait, and the view chosen by the last UpdateStaminaView is kept.
			if (pause)
			{
				return;
			}
			
			if (isCheckStatus && !isGameStart)
			{
				if (isPause)
				{
					return;
				}
				isPause = true;
				touchBlocker.SetEnable(true);
				
				CommunicationUtil.CallGetMainStatus(()=> {
					isPause = false;
					touchBlocker.SetEnable(false);
					
					ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
					staminaCountOverView.gameObject.SetActive(isOverStamina);
					staminaView.gameObject.SetActive(!isOverStamina);
					
					if (isOverStamina)
					{
						staminaCountOverView.StaminaCount = status.StaminaCnt;
					}
					else
					{
						staminaView.StaminaCount = status.StaminaCnt;
					}
				});
			}
		}
		
	    
		private void UpdateStaminaView()
		{
		    ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
		    // More than five hearts switches to the count-over view: 6 uses it, 5 uses the normal
		    // view. Only the chosen view is activated here; the other view's active state is left
		    // as it is.
		    isOverStamina = (status.StaminaCnt > 5);
		    
            if (isOverStamina)
            {
                staminaCountOverView.gameObject.SetActive(true);
                staminaCountOverView.StaminaCount = status.StaminaCnt;	
            }
            else
            {
                staminaView.gameObject.SetActive(true);
                staminaView.StaminaCount = status.StaminaCnt;	
            }	
		}
		
		private void SendMainStatus(int tilesNum, StageDataColumn data)
		{
			// インジケータを表示する
			Indicator.Show();
			// On timeout the indicator opens a timeout popup whose retry shows the indicator and
			// calls this method again with the same column.
			Indicator.SetCallback(()=> {
				Indicator.OpenTimeOutPopup(true, ()=> {
					Indicator.Show();
					SendMainStatus(tilesNum, data);
				});
			});
			
			// タイムアウトのカウントをリセットする
			Indicator.ResetTimeOut();
			
			Dictionary<string, object> p = new Dictionary<string, object>();
			p.Add("heart_payment", 1);

			if (ConnectionType.NormalStageSelectPopup_SendMainStatus == CommonManager.GetInstance().type)
			{
				CommunicationUtil.isDebug = true;
			}

			// On success the local status is updated from the response before GameStart runs with
			// heart animation.
			CommunicationUtil.MainStatus((MFRequestData result) => {
				try
				{
					MainStatus mainStatus = new MainStatus(result);
					
					// ユーザーステータス情報を更新する
					ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
					status.SetMainStatus(mainStatus);
					
					GameStart(tilesNum, data);
				}
				catch(ArgumentException e)
				{ // 通信失敗してリトライするとき、もとのポップアツプの前面にする
					PopupRoot popupRoot = PopupUtil.GetPopupRoot();
					popupRoot.ForceFront(true);
					
					// The current close callback is saved and handed to the rebuilt popup, so
					// whatever waited on this popup closing still runs when the replacement
					// closes.
					System.Action sendCloseFinish = OnCloseFinish;
					OnCloseFinish = () => {
						PopupUtil.CommunicationError(result, false, () => {
							BlackholeTimeAttackSelectPopup popup = 
								PopupUtil.CreatePopup<BlackholeTimeAttackSelectPopup>();
							popup.Init(sceneManager, eventData);

							popupRoot.ForceFront(false);
							popup.OnCloseFinish = sendCloseFinish;
						});
					};
					OnClose();
					DeviceConsole.Log("-SH-:Exception " + e);
				}
				catch(Exception e)
				{ // 通信失敗してリトライするとき、もとのポップアツプの前面にする
					PopupRoot popupRoot = PopupUtil.GetPopupRoot();
					popupRoot.ForceFront(true);
					
					System.Action sendCloseFinish = OnCloseFinish;
					OnCloseFinish = () => {
						PopupUtil.CommunicationError(result, false, () => {
							BlackholeTimeAttackSelectPopup popup = 
								PopupUtil.CreatePopup<BlackholeTimeAttackSelectPopup>();
							popup.Init(sceneManager, eventData);
							
							popupRoot.ForceFront(false);
							popup.OnCloseFinish = sendCloseFinish;
						});
					};
					OnClose();
					DeviceConsole.Log("-SH-:Exception " + e);
				}
				
				// インジケータを隠す
				if (Indicator.isShow())
				{
					Indicator.Stop();
				}
				
			}, CommunicationUtil.CreateParam(p), true);
		}
		
	    // ハートが足りない場合、ハート回復ポップアップを表示する
		private void ShowStaminaRecoverPopup(int tilesNum, StageDataColumn data)
		{
		    ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
		    
		    ShortageStaminaPopup popup = PopupUtil.CreatePopup<ShortageStaminaPopup>(true, true);
            popup.ShanghaiStatus = status;
            popup.Init(true, "timeAttackSelect");
            
            // Confirming recovery refreshes the stamina views and the recovery popup, then runs
            // the selection again with the same column, so the branch order is checked anew.
            popup.OnLeftButtonCloseFinish = () => {
            
            	UpdateStaminaView();
            	
            	popup.UpdateView();
	    		
                OnSelectionStart(tilesNum, data);            
			};
			
			popup.OnCloseFinish = () => {
				// This releases the touch blocker set in OnSelectionStart.
				touchBlocker.SetEnable(false);
			};
						
			// Choosing the ad closes both this popup and the recovery popup before the ad recovery
			// popup opens.
			popup.OnAdVideoClick = () => {
				// ポップアップを閉じる
				OnClose();
				popup.OnClose();
				
				ShowAdVideoRecoverStaminaPopup (tilesNum, data);
			};
		}
		
		
		private void ShowAdVideoPopup(int tilesNum, StageDataColumn data)
		{			
			// スタミナがありません。広告を見てゲームスタートへ
			OnCloseFinish = () => {
				ShowAdVideoRecoverStaminaPopup (tilesNum, data);
			};
			OnClose();
		}
		
		//スタミナ回復用広告再生 
		private void ShowAdVideoRecoverStaminaPopup (int tilesNum, StageDataColumn data)
		{
			AdVideoRecoverStaminaPopup popup = PopupUtil.CreatePopup<AdVideoRecoverStaminaPopup>(true, true);
			// Resume-time status checks stay off while the ad flow runs; only the ad success path
			// turns them back on.
			isCheckStatus = false;
			
			popup.OnLeftButtonCloseFinish = () => {
				// ポップアップを閉じた後で呼ばれる
				// ---------- 動画広告を再生
				// 動画を見た後は「スタミナインアイテム」を使用状態にする
				admanager.onWatchAdVideoSuccess = () => {
					// ---------- ゲームスタート
					GameStart(tilesNum, data, false, true);
					isCheckStatus = true;
				};
				
				admanager.onWatchAdVideoFailure = () => {
					// ---------- スタミナインアイテムを解除						
					admanager.SetFlg(false);
					admanager.ResetMainTimer();
					
					// ---------- TimeAttackSelectPopup
					BlackholeTimeAttackSelectPopup popup2 = PopupUtil.CreatePopup<BlackholeTimeAttackSelectPopup>(true, true);	
					popup2.Init(sceneManager, eventData);
				};
				
				// The flag is set before the ad starts and is read by Init of any select popup
				// built while it stays set; the failure path clears it before rebuilding.
				admanager.SetFlg("timeAttackEmptyStamina");
				admanager.StartAdVideoWatch();
			};
			
			popup.OnCloseFinish = () => {
				// ---------- TimeAttackSelectPopup
				admanager.ResetMainTimer();
				BlackholeTimeAttackSelectPopup popup2 = PopupUtil.CreatePopup<BlackholeTimeAttackSelectPopup>(true, true);
				popup2.Init(sceneManager, eventData);
			};
		}
		
		// ///////////////////////////////////////////////////////
		// ヘルプボタンをクリック
		private void OnClickHelpButton()
		{
			// Fades this popup out and blocks touches while help is open; both are undone when
			// help closes.
			touchBlocker.SetEnable(true);
			Fade(1f, 0f, 0.2f, 0f);
			
			BlackholeTimeAttackHelpPopup popup = PopupUtil.CreatePopup<BlackholeTimeAttackHelpPopup>(true, true);
			
			popup.OnCloseFinish = ()=> {
				touchBlocker.SetEnable(false);
				Fade(0f, 1f, 0.2f, 0f);
			};
		}
		
		public override void OnClose ()
		{
			// Clearing the ad flag here means the flag set by the ad flow does not stay set after
			// this popup closes.
			if (isAdFlg)
			{
				admanager.SetFlg(false);
			}
			
			base.OnClose ();
		}
	}
}
