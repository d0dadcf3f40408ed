/*
 * Shows the detail popup for a survival event and starts a run from it. Init fills the labels from
 * the cached survival event status and player data. OnSelectionStart then picks a path: free play
 * goes straight to the event status call, while a paid run checks stamina, spends it through the
 * main status call and then makes the event status call, with a shortage popup or an ad video
 * offered when stamina runs short. A successful event status call reaches GameStart, which either
 * changes scene at once or first plays heart tweens and waits in _GameStart until they finish. The
 * inherited isPushStart flag blocks repeat taps and closing while a start is in progress.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using static Renvotor.DebugTool;

namespace Obnedor
{
	/// <summary>
	/// サバイバルの詳細ポップアップ
	/// </summary>
	public class SurvivalSelectPopup : StageSelectPopup
	{

		[SerializeField]
		private UILabel bestRoundLabel = null;
        [SerializeField]
        private UILabel currentRankingLabel = null;
		[SerializeField]
		private UILabel periodLabel = null;
		[SerializeField]
		private ConsumeStaminaView staminaView;
		[SerializeField]
		private StaminaCountOverView staminaCountOverView;
		[SerializeField]
		private UILabel FreePlayLabel;
		[SerializeField]
		private Transform StartButtonTrans;
		[SerializeField]
		private SimpleBezierTweenPosition heartTP;
		[SerializeField]
		private TweenAlpha heartTA;
		[SerializeField]
		private TweenScale heartTS;
		[SerializeField]
		private GameObject HeartAnimGO;

		/// <summary>
		/// Write-only override: the column goes into the inherited data field, and nothing here
		/// reads it back.
		/// </summary>
		public override StageDataColumn StageDataColumn
		{
			set {data = value; }
		}
        private bool isAdFlg;

		private bool isCheckStatus = true;

		/// <summary>
		/// Set by UpdateStaminaView when the player holds more than five stamina; GameStart uses it
		/// to choose the counter animation over the per-heart one.
		/// </summary>
		private bool isOverStamina;

		/// <summary>
		/// Counts heart tweens that have reached the start button; _GameStart waits for it to reach
		/// CAMMON_STAMINA_COST before changing scene.
		/// </summary>
		private byte readyCount;

        private Event2Data eventData;

		private Event2StatusDataSurvival _eventStatus;
		/// <summary>
		/// Loaded on first read and cached; a null result is not cached, so the next read asks the
		/// data manager again.
		/// </summary>
		private Event2StatusDataSurvival eventStatus
		{
			get
			{
				if (_eventStatus == null)
				{
					_eventStatus = dataManager.EventStatus.GetStatusSurvival();
				}
				return _eventStatus;
			}
		}

		private SceneBase sceneManager;
		private static System.Action<MFResponseCode> errorCallBack;

		/// <summary>
		/// Inits.
		/// </summary>
        public void Init(SceneBase sceneManager, Event2Data eventData)
        {
			this.sceneManager = sceneManager;
			// eventData must be set before UpdateView, because UpdatePeriod reads it.
			this.eventData = eventData;
			this.UpdateView();

			// The loading overlay stays up for one frame only: CheckLoading yields once, then
			// hides and deletes it.
			ShowNowLoading(true, true);
			StartCoroutine(CheckLoading());
        }

		private IEnumerator CheckLoading()
		{
			yield return null;
			HideNowloading();
			DeleteNowLoading();
			yield break;
		}

        /// <summary>
        /// Updates the view.
        /// </summary>
		protected override void UpdateView()
		{
			this.UpdateTitle();
			this.UpdateScore();
			this.UpdateShowArrow();
			this.UpdatePeriod();
			this.UpdateStaminaView();
		}

		#region UpdateBaseView
		/// <summary>
		/// タイトルをサバイバルに合わせる
		/// </summary>
		protected override void UpdateTitle()
		{
			base.UpdateTitle();
			this.Title = Localization.Get("survival_title");
		}

        /// <summary>
        /// スコアをサバイバルに合わせる
        /// </summary>
		protected override void UpdateScore()
		{
			base.UpdateScore();
			// Without a status, the best-round, score and ranking labels keep whatever the base
			// update left in them.
			if (this.eventStatus == null)
			{
				Debug.LogWarning("Get Event2Status Failed.");
				return;
			}

            // 一度も進んでいないときは、ベストラウンド数を文言に差し替え
			if (this.eventStatus.daily_score > 0)
			{
				bestRoundLabel.text = dataManager.PlayData.Survival.BestFloor.ToString();
			}
			else
			{
				bestRoundLabel.text = "15";
			}
			bestScoreLabel.text = this.eventStatus.daily_score.ToString();

            // A rank of zero or below shows the out_range text; otherwise, for example, rank 12 is
            // formatted into ranking_1 as "12".
            int rank = dataManager.EventRanking.GetSurvivalRank(dataManager.ShStatus.MemberId);
            string rankText = string.Format(Localization.Get("ranking_1"), rank.ToString());
            if (rank <= 0)
            {
                rankText = Localization.Get("out_range");
            }
            currentRankingLabel.text = rankText;
		}
		#endregion

		private void UpdatePeriod()
		{
			// Keeps the first ten characters of each time string; a shorter string makes Substring
			// throw ArgumentOutOfRangeException.
			string period = string.Format("{0}\n{1} - {2}",
				Localization.Get("event_period"),
				eventData.start_time.Substring(0, 10),
				eventData.end_time.Substring(0, 10));
			periodLabel.text = period;
		}

		private void UpdateStaminaView()
		{
			// Free play leaves both stamina views and isOverStamina untouched; the free-play start
			// plays no heart animation, so it needs neither.
			if (eventStatus.free_play_possible)
			{
				FreePlayLabel.gameObject.SetActive(true);
			}
			else
			{
				ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
				// Above five, the counter replaces the hearts: 6 stamina shows the counter view,
				// and 5 shows the heart view.
				isOverStamina = shanghaiStatus.StaminaCnt > 5;
				if (isOverStamina)
				{
					// カウント
					staminaCountOverView.gameObject.SetActive(true);
					staminaView.gameObject.SetActive(false);
					staminaCountOverView.StaminaCount = shanghaiStatus.StaminaCnt;
				}
				else
				{
					// ハート
					staminaView.gameObject.SetActive(true);
					staminaCountOverView.gameObject.SetActive(false);
					staminaView.StaminaCount = shanghaiStatus.StaminaCnt;
				}
			}
		}

		#region イベント処理
		public void OnSelectionStart()
		{
			Debug.Log("OnSelectionStart");

			if (isAdFlg)
			{
				SendEventStatus();
				return;
			}


			if (!eventStatus.free_play_possible)
			{
				// 所有スタミナチェック
				if (!UserDataUtil.IsSufficientStamina(CAMMON_STAMINA_COST))
				{
					// Not enough stamina for the cost: the shortage popup's left-button close
					// refreshes both stamina views and re-enters OnSelectionStart, so the check
					// runs again with the new count.
					ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();

					ShortageStaminaPopup shortageStaminaPopup = PopupUtil.CreatePopup<ShortageStaminaPopup>(true, true);
					shortageStaminaPopup.ShanghaiStatus = shanghaiStatus;
					shortageStaminaPopup.Init(true, "timeAttackSelect");
					shortageStaminaPopup.OnLeftButtonCloseFinish = () =>
					{
						UpdateStaminaView();
						shortageStaminaPopup.UpdateView();
						OnSelectionStart();
					};
					shortageStaminaPopup.OnAdVideoClick = () =>
					{
						shortageStaminaPopup.OnClose();

						AdVideoRecoverStaminaPopup adPopup = PopupUtil.CreatePopup<AdVideoRecoverStaminaPopup>(true, true);
						adPopup.OnCloseFinish = () =>
						{
							OnSelectionStart();
						};
						isCheckStatus = false;
						adPopup.OnLeftButtonCloseFinish = () =>
						{
							// The callbacks are assigned before StartAdVideoWatch. A watched video
							// starts the run through SendEventStatus without SendMainStatus, so no
							// stamina is charged; a failed one goes back through the stamina
							// check.
							admanager.onWatchAdVideoSuccess = () =>
							{
								SendEventStatus();
								isCheckStatus = true; 
							};
							admanager.onWatchAdVideoFailure = () =>
							{
								OnSelectionStart();
								isCheckStatus = true; 
							};
							admanager.SetFlg("survivalEmptyStamina");
							admanager.StartAdVideoWatch();
						};
					};
				}
				else
				{
					// isPushStart stays set through the server calls and is cleared only on error
					// paths, so a second tap cannot send a second stamina payment.
					if (isPushStart)
					{
						return;
					}
					isPushStart = true;
					SendMainStatus();
				}
			}
			else
			{
				// Free play skips the main status call, and SendEventStatus defaults to no heart
				// animation.
				if (isPushStart)
				{
					return;
				}
				isPushStart = true;
				SendEventStatus();
			}
		}

		/// <summary>
		/// Stamina spent per run; it is also the number of hearts animated and the readyCount
		/// target in _GameStart.
		/// </summary>
		private const int CAMMON_STAMINA_COST = 3;
		#endregion

		public override void OnClose()
		{
			// Closing is refused while a start is running, so the error paths clear isPushStart
			// before they call OnClose.
			if (isPushStart)
			{
				return;
			}
			base.OnClose();
		}

		private void GameStart(bool heartAnimation = true)
		{
			// In the heart branch, the animation and the waiting coroutine start together, and
			// only _GameStart changes scene.
			nextScene = "Survival_Shanghai";

			if (heartAnimation)
			{
				if (isOverStamina)
				{
					StartCoroutine(StartHeartsAnimOver());
				}
				else
				{
					StartCoroutine(StartHeartsAnim());
				}
				StartCoroutine(_GameStart());
			}
			else
			{
				this.SetSceneParameter();
				GoToShanghaiScene();
			}

		}

		/// <summary>
		/// スタミナ回数がOver状態からののアニメーション
		/// </summary>
		/// <returns>The hearts animation over.</returns>
		private IEnumerator StartHeartsAnimOver()
		{
			var path = new List<Vector3>();

			// アニメーション開始地点から相対で座標を指定
			Transform parent = this.transform;
			Transform start = staminaCountOverView.GetHeartTransform();
			path.Add(parent.InverseTransformPoint(start.position));

			// ゲーム開始ボタン地点から相対で座標を指定
			var end = parent.InverseTransformPoint(StartButtonTrans.position);
			// All path points are in this popup's local space. For example, an end of (100, -200)
			// gives a middle point of (164, -72), so each heart arcs up and to the right before it
			// lands on the button.
			float adjust = 64.0f;
			var middle = new Vector3(end.x + adjust, end.y + 128, 0);
			path.Add(middle);
			path.Add(end);

			// ハートのアニメーション
			for (int i = 0; i < CAMMON_STAMINA_COST; i++)
			{
				// Each pass takes one off the shown count and spawns one heart clone, so a count
				// of 8 reads 5 after three passes; every clone uses the same path.
				staminaCountOverView.StaminaCount--;
				staminaCountOverView.PlayAnimation();
				var heartAnim = GameObject.Instantiate(HeartAnimGO);
				heartAnim.transform.parent = HeartAnimGO.transform.parent;
				heartAnim.transform.position = Vector3.zero;
				var heartTPCopy = heartAnim.GetComponent<SimpleBezierTweenPosition>();
				var heartTACopy = heartAnim.GetComponent<TweenAlpha>();
				var heartTSCopy = heartAnim.GetComponent<TweenScale>();
				heartTPCopy.enabled = true;

				// Play starts only after this wait, so the hearts leave about 0.3 seconds apart.
				yield return new WaitForSeconds(0.3f);

				heartTPCopy.Play(path, true,
					() =>
					{
						readyCount++;
					});
				heartTACopy.PlayForward();
				heartTSCopy.PlayForward();
			}
		}
		/// <summary>
		/// ハートからボタンのアニメーションが完了してからゲームスタート
		/// </summary>
		/// <returns>The hearts animation.</returns>
		private IEnumerator StartHeartsAnim()
		{
			var path = new List<Vector3>();

			// アニメーション開始地点から相対で座標を指定
			Transform parent = this.transform;
			// Takes one heart and one effect per unit of cost; effects is indexed in step with
			// start, so it needs at least as many entries.
			List<Transform> start = staminaView.GetHeartTransforms(CAMMON_STAMINA_COST);
			List<ConsumeStaminaEffect> effects = staminaView.GetPlayAnimations(CAMMON_STAMINA_COST);
			int index = 0;
			foreach (Transform heartTransform in start)
			{
				effects[index].PlayAnimation();
				index++;
				// Each heart builds its path from its own position, and path is cleared after Play
				// so that the next heart starts from an empty list.
				path.Add(parent.InverseTransformPoint(heartTransform.position));

				// ゲーム開始ボタン地点から相対で座標を指定
				var end = parent.InverseTransformPoint(StartButtonTrans.position);
				float adjust = 64.0f;
				var middle = new Vector3(end.x + adjust, end.y + 128, 0);
				path.Add(middle);
				path.Add(end);

				var heartAnim = GameObject.Instantiate(HeartAnimGO);
				heartAnim.transform.parent = HeartAnimGO.transform.parent;
				heartAnim.transform.position = Vector3.zero;
				var heartTPCopy = heartAnim.GetComponent<SimpleBezierTweenPosition>();
				var heartTACopy = heartAnim.GetComponent<TweenAlpha>();
				var heartTSCopy = heartAnim.GetComponent<TweenScale>();
				heartTPCopy.enabled = true;

				yield return new WaitForSeconds(0.3f);
				heartTPCopy.Play(path, true,
					() =>
					{
						readyCount++;
					});
				heartTACopy.PlayForward();
				heartTSCopy.PlayForward();
				path.Clear();

			}
		}

		/// <summary>
		/// ハートからボタンのアニメーションが完了してからゲームスタート
		/// </summary>
		/// <returns>The game start.</returns>
		private IEnumerator _GameStart()
		{
			// First waits for both stamina views to stop playing, then for every heart tween to
			// report through readyCount; the scene parameters are set only after both waits.
			while (staminaCountOverView.isPlaying || staminaView.isPlaying)
			{
				yield return null;
			}
			while (readyCount < CAMMON_STAMINA_COST)
			{
				yield return null;
			}
			this.SetSceneParameter();

			GoToShanghaiScene();
		}

		private void SetSceneParameter()
		{
			// Must run before GoToShanghaiScene so that the next scene receives the event data and
			// the cached status.
			commonManager.bhManager.BlackHole = 2;
			commonManager.AddNextSceneParam(NextSceneParamKey.EventData, eventData);
			commonManager.AddNextSceneParam(NextSceneParamKey.EventStatus, eventStatus);
		}

		#region helpボタン

		/// <summary>
		/// isPushStart stays set while help is open, which blocks start, ranking and close. Fade
		/// goes from 1 to 0 now and from 0 to 1 after help closes and the flag is cleared.
		/// </summary>
		void OnClickHelpButton()
		{
			if (isPushStart)
			{
				return;
			}
			isPushStart = true;
			SurvivalHelpPopup popup = PopupUtil.CreatePopup<SurvivalHelpPopup>(true, true);
			popup.OnCloseFinish = () =>
			{
				isPushStart = false;
				Fade(0.0f, 1.0f, 0.2f, 0f);
			};
			Fade(1.0f, 0.0f, 0.2f, 0f);
			
		}
		#endregion
		#region ランキングボタン
		void OnClickRankingButton()
		{
			
			if (isPushStart)
			{
				return;
			}
			isPushStart = true;
			RankingV2Popup popup = PopupUtil.CreatePopup<RankingV2Popup>(true, true);
			popup.Init(eventData.id, "survival");

			popup.OnCloseFinish = () =>
			{
				isPushStart = false;
			};
		}
		#endregion
		
		#region 通信処理

		private void SendEventStatus(bool heartAnimation = false)
		{
			// is_playing 1 marks the run as started on the server. heartAnimation is true only
			// when the call comes from SendMainStatus, after stamina was spent.
			Dictionary<string, object> paramDic = new Dictionary<string, object>
			{
				{ "id", eventData.id },
				{ "type", eventData.type },
				{ "is_playing", 1 }
			};

			// On an error the popup shows the code and isPushStart is cleared.
			dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(paramDic),
				()=>
				{
					GameStart(heartAnimation);
				}
				,
				(MFResponseCode pesponseCode)=>
				{
					// エラー画面
					isPushStart = false;
					SimplePopup simple = PopupUtil.CreatePopup<SimplePopup>(true, true);
					simple.Title = Localization.Get("popup_get_product_error_title");
					simple.Body =  Localization.Get("error_code") + " : " + pesponseCode.code;
				},true);
		}

		void SendMainStatus()
		{
			Indicator.Show();
            // On timeout, a popup's retry shows the indicator again and repeats this whole call.
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () =>
                {
                    Indicator.Show();
                    SendMainStatus();
                });
            });
            Indicator.ResetTimeOut();
			Dictionary<string, object> paramDic = new Dictionary<string, object>();

			// スタミナ消費量
			paramDic.Add("heart_payment_amount", CAMMON_STAMINA_COST);

			if (CommonManager.GetInstance().type == ConnectionType.NormalStageSelectPopup_SendMainStatus)
			{
				CommunicationUtil.isDebug = true;
			}

			// On success, the server's main status is applied to the local ShanghaiStatus, and
			// then SendEventStatus(true) starts the animated launch.
			CommunicationUtil.MainStatus((result) =>
			{
				try
				{
					MainStatus mainStatus = new MainStatus(result);
					ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
					shanghaiStatus.SetMainStatus(mainStatus);

					SendEventStatus(true);

				}
				catch (System.ArgumentException ex)
				{
					#region 例外処理
					// On a parse failure, the popup root comes to the front and OnCloseFinish is
					// swapped. After this popup closes, the communication error shows, and then a
					// new SurvivalSelectPopup is built with the same scene manager and event data
					// and given the original close callback.
					var front = PopupUtil.GetPopupRoot();
					front.ForceFront(true);

					var sendCloseFinish = OnCloseFinish;
					OnCloseFinish = () =>
					{
						PopupUtil.CommunicationError(result, false,() =>
						{
							var popup = PopupUtil.CreatePopup<SurvivalSelectPopup>(true,true);
							popup.Init(sceneManager, eventData);
							front.ForceFront(false);
							popup.OnCloseFinish = sendCloseFinish;
						});
					};

					#endregion
					// Cleared first, because OnClose does nothing while isPushStart is set.
					isPushStart = false;
					OnClose();
					DeviceConsole.Log("-SH-:Exception " + ex);
				}
				catch (System.Exception ex)
				{
					#region 例外処理
					// Same recovery as the ArgumentException branch.
					var front = PopupUtil.GetPopupRoot();
					front.ForceFront(true);

					var sendCloseFinish = OnCloseFinish;
					OnCloseFinish = () =>
					{
						PopupUtil.CommunicationError(result, false, () =>
						{
							var popup = PopupUtil.CreatePopup<SurvivalSelectPopup>(true, true);
							popup.Init(sceneManager, eventData);
							front.ForceFront(false);
							popup.OnCloseFinish = sendCloseFinish;
						});
					};

					#endregion
					isPushStart = false;
					OnClose();
					DeviceConsole.Log("-SH-:Exception " + ex);
				}
				// Runs after the success path and after both catch branches.
				if (Indicator.isShow())
				{
					Indicator.Stop();
				}
			}, CommunicationUtil.CreateParam(paramDic));
		}

		#endregion
	}
}
