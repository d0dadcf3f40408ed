/*
 * Offers a way to cut the wait before the next blackhole event play by spending a crystal, with
 * ranking and shop buttons beside it. Callers set EventList and StatusData before Start, since
 * Start draws the view from them and later requests use the first event in EventList. The
 * short-time path confirms with the player, turns on the stage select scene's touch blocker and
 * blackhole, and sends the event status with short_time set. It then stops the wait timer and
 * sends a one-crystal decrease. Once that is accepted, it closes and switches the stage select
 * scene to its blackhole view. All buttons share isPushButton, so only one action runs at a time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 短縮ポップアップ.
	/// </summary>
	public class ShortTimePopup : SimpleTwoButtonPopup
	{
        // Publicな項目
        public EventList EventList { get; set; }
        public EventStatus.Status StatusData { get; set; }
        public int PlayWaitTime { get; set; }

		[SerializeField]
        private UILabel timeLabel;      // 時間ラベル

        [SerializeField]
        private UILabel statusLabel;    // ステータスラベル

		[SerializeField]
		private UISprite shortTimeButton;				// 短縮ボタン

        [SerializeField]
        private CrystalView crystalView;

        /// <summary>
        /// Set by each button and cleared by the close handler of the popup it opened, or by a 4119
        /// failure. After a successful short-time request or a close, it stays set.
        /// </summary>
        private bool isPushButton = false;              // ボタンを押した.

		/// <summary>
		/// スタート.
		/// </summary>
		protected override void Start () {
			base.Start ();

			// Viewを更新.
		    UpdateView();
		}
        void Update()
        {
            SetTime();
        }

        /// <summary>
        /// Viewの更新
        /// </summary>
        private void UpdateView()
        {
            SetTime();

            SetStatusLabel();

            if (CanShortTime() == false)
            {
                shortTimeButton.alpha = 0.5f;
                Body = string.Format("{0}\n[ff0000]{1}", Localization.Get("popup_short_time_body0"), Localization.Get("popup_short_time_body1"));
            }
            else
            {
                shortTimeButton.alpha = 1.0f;
                Body = Localization.Get("popup_short_time_body0");
            }

            var shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            crystalView.CrystalCount = shanghaiStatus.CrystalCnt;
        }

        /// <summary>
        /// ステータスラベルの更新
        /// </summary>
        private void SetStatusLabel()
        {
            var status = UserDataUtil.GetShanghaiStatus();
            var rank = PlayerPrefsManager.GetCurrentRanking();
            var rankText = string.Format(Localization.Get("ranking_1"), rank);

            // Ranks outside 1 to 100 show the out-of-range text instead of a number; for example,
            // 150 does.
            if (rank <= 0 || rank > 100)
            {
                rankText = Localization.Get("out_range");
            }

            // Shows StatusData's best score, so StatusData must be set before Start runs.
            statusLabel.text = string.Format(Localization.Get("popup_short_time_body2"), status.Nickname, StatusData.bestScore, rankText);
        }
        /// <summary>
        /// 「残り時間」の更新
        /// </summary>
        private void SetTime()
        {
            var commonManager = CommonManager.GetInstance();
            // Redrawn every frame from Update, so the label follows the running wait timer.
            timeLabel.text = string.Format(Localization.Get("remaining_time"), commonManager.BlackholePlayWaitTime);
        }

        /// <summary>
        /// 左ボタンタップ.
        /// </summary>
        public override void OnClickLeftButton()
        {
            if (isPushButton == true)
            {
                return;
            }
            isPushButton = true;

            OpenRankingPopup();

        }

        /// <summary>
        /// クリスタルが足りて、短縮が出来るか.
        /// </summary>
        private bool CanShortTime()
        {
            var status = UserDataUtil.GetShanghaiStatus();
            // Any positive crystal count allows it, matching the single crystal_decrease sent
            // later.
            return status.CrystalCnt > 0;
        }

        /// <summary>
        /// 短縮ボタンを押した.
        /// </summary>
        private void OnClickShortTimeButton()
        {
            if (isPushButton == true)
            {
                return;
            }

            if (CanShortTime() == false)
            {
                return;
            }

            isPushButton = true;

            var commonManager = CommonManager.GetInstance();

            // While the timer is still counting, ask for confirmation. If it is already at zero,
            // nothing is spent: the popup closes and the stage select scene shows its blackhole
            // view.
            if (commonManager.BlackholePlayWaitTimeCount > 0)
            {
                OpenConfirmShortTimePopup();
            }
            else
            {
                // ブラックホールのイベント待ち時間が終了したら、イベントステージ選択画面を出す.
                OnCloseFinish = ()=>{

                    StageSelectVer2SceneManager scene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
                    scene.SelectBlackholeView();
                };
                // base.OnClose is used because this class's OnClose returns early while
                // isPushButton is set, as it is now.
                base.OnClose();
            }
        }

        /// <summary>
        /// クリスタル購入ボタンを押した.
        /// </summary>
        private void OnClickBuyButton()
        {
            if (isPushButton == true)
            {
                return;
            }
            isPushButton = true;

            OpenShopPopup();
        }

        /// <summary>
        /// 閉じる.
        /// </summary>
        public override void OnClose()
        {
            if (isPushButton == true)
            {
                return;
            }
            isPushButton = true;
            base.OnClose();
        }

		/// <summary>
		/// 短縮確認ポップアップを開く.
		/// </summary>
		private void OpenConfirmShortTimePopup()
		{
			var popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);

			popup.Title = Localization.Get("popup_confirm_short_time_title");
			popup.Body = Localization.Get("popup_confirm_short_time_body");

            popup.OnLeftButtonCloseFinish = ()=>{

                var commonManager = CommonManager.GetInstance();

                StageSelectVer2SceneManager scene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();

                // Checked again because the timer may have ended while the dialog was open; in
                // that case the popup just closes to the blackhole view.
                if (commonManager.BlackholePlayWaitTimeCount > 0)
                {
                    // The scene's load touch blocker and blackhole are enabled before the status
                    // is sent.
                    scene.EnableLoadResourceTouchBlocker(true);
                    scene.EnableBlackhole(true);
                    // ステータスの送信.
                    SendEventStatus();
                }
                else
                {

                    OnCloseFinish = () =>
                    {
                        scene.SelectBlackholeView();
                    };

                    base.OnClose();
                }

            };
			popup.OnCloseFinish = ()=>{
                // Runs whichever button closed the dialog, so declining it unlocks the buttons.
                isPushButton = false;
			};
		}

		/// <summary>
		/// ランキングポップアップを開く.
		/// </summary>
		private void OpenRankingPopup()
		{
			var popup = PopupUtil.CreatePopup<RankingPopup>(true, true);

            // The ranking is for the first event in EventList, so the list must hold at least one
            // entry.
            popup.EventData = EventList.List[0];

			popup.OnCloseFinish = ()=>{
                isPushButton = false;
			};
		}

        /// <summary>
        /// ショップ画面に遷移する.
        /// </summary>
        private void OpenShopPopup()
        {
            var popup = PopupUtil.CreatePopup<ShopPopup>(true, true);

            popup.IsSameClose = true;

            popup.OnCloseFinish = () =>
            {
                // Redraws with any crystals bought, refreshes the stage select status view too,
                // and then unlocks the buttons.
                this.UpdateView();

                popup.UpdateStageSelectStatusView();
                isPushButton = false;
            };
        }

		/// <summary>
		/// イベント待ち時間を止める.
		/// </summary>
		private void StopEventWaitTime()
		{
			var commonManager = CommonManager.GetInstance();
			commonManager.StopBlackholePlayWaitTimer();
		}

        #region Sorry for no reason.

		/// <summary>
		/// ステータス送信.
		/// </summary>
		private void SendEventStatus()
		{
			Indicator.Show();

			// If the indicator's callback runs, a resend-enabled timeout popup appears whose
			// callback sends this request again.
			Indicator.SetCallback(()=>
			{
				Indicator.OpenTimeOutPopup(true, ()=>
				{
					SendEventStatus();
				});
			});

			var sendParam = new Dictionary<string, object>()
			{
				{"id", EventList.List[0].id},	// event2のid
                {"short_time", 1},	// 短縮の場合は1
			};
			if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ShortTimePopup_SendEventStatus) {
				CommunicationUtil.isDebug = true;
			}
			//送信する.
			CommunicationUtil.EventStatus((MFRequestData result) =>
			{
				try
				{
					// The result object is not kept. If building it throws, the catch blocks run
					// and the timer is not stopped. On success, the timer stops before the crystal
					// decrease is sent.
					new EventStatus(result);
					StopEventWaitTime();
					SendMainStatus();
				}
				catch(System.ArgumentException ex)
				{
					DeviceConsole.Log("-SH-:Exception " + ex);
					try{
						// Code 4184 closes this popup first. Once it has closed, an error popup
						// with the error_event_period text is shown, and its callback changes the
						// scene to Title. Any other code offers a retry of this request.
						if (result.responseCode == "4184")
						{
							OnCloseFinish = ()=>{
								PopupUtil.CommunicationError(result, false, ()=>{
									SceneBase scene = ShanghaiTools.FindObject<SceneBase>();
									scene.SceneChange("Title");
								},  Localization.Get("error_event_period"));
							};
							base.OnClose();
						}else{
							PopupUtil.CommunicationError(result, true, ()=>{
								this.SendEventStatus();
							});
						}
					}catch(System.Exception innerEx){
						PopupUtil.CommunicationError(result, true, ()=>{
							this.SendEventStatus();
						});
						DeviceConsole.Log("-SH-:Exception " + innerEx);
					}
				}
				catch(System.Exception ex)
				{
					PopupUtil.CommunicationError(result, true, ()=>{
						this.SendEventStatus();
					});
					DeviceConsole.Log("-SH-:Exception " + ex);
				}
				// Runs after success or any catch, so the indicator stops on every path.
				Indicator.Stop();
			},
			method: "set", param: CommunicationUtil.CreateParam(sendParam));
		}

		/// <summary>
		/// ステータスの送信.
		/// </summary>
		private void SendMainStatus()
		{
			var sendParam = new Dictionary<string, object>()
			{
				{"crystal_decrease", 1},
			};

			if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ShortTimePopup_SendMainStatus) {
				CommunicationUtil.isDebug = true;
			}

			CommunicationUtil.MainStatus((MFRequestData result) =>
			{
				try
				{
					var eData = new MainStatus(result);
					var status = UserDataUtil.GetShanghaiStatus();
					status.SetMainStatus(eData);
                    
                    // After success the popup closes. Once closed, the stage select scene's status
                    // view is refreshed and its blackhole view selected. base.OnClose skips the
                    // isPushButton check in this class's OnClose.
                    OnCloseFinish = ()=>{
                        StageSelectVer2SceneManager scene2 = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
                        scene2.UpdateStatusView();
                        scene2.SelectBlackholeView();
                    };

                    base.OnClose();
				}
				catch(System.ArgumentException ex)
				{
                    DeviceConsole.Log("-SH-:Exception " + ex);
					try{
						// 4119 shows a non-retrying error and unlocks the buttons, while other
						// codes retry this request. The inner try falls back to the retry error if
						// reading responseCode throws.
						if (result.responseCode == "4119")
						{ // クリスタル足りなかった
							PopupUtil.CommunicationError(result, false, ()=>{
								isPushButton = false;
							});

						}else{
							PopupUtil.CommunicationError(result, true, ()=>{
								this.SendMainStatus();
							});
						}
					}catch(System.Exception){
						PopupUtil.CommunicationError(result, true, ()=>{
							this.SendMainStatus();
						});
					}
				}
				catch(System.Exception ex)
				{
					PopupUtil.CommunicationError(result, true, ()=>{
						this.SendMainStatus();
					});
                    DeviceConsole.Log("-SH-:Exception " + ex);
				}
				// Runs after success or any catch, so the indicator stops on every path.
				Indicator.Stop();
			},
			param: CommunicationUtil.CreateParam(sendParam), maintenanceResend: true);
		}
#endregion

	}
}
