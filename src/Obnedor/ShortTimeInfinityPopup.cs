/*
 * Offers, for the unlimited-mode event, a way to cut the wait before the next play by spending a
 * crystal, alongside ranking and shop buttons. Init must be called with the scene, event data and
 * event status, since it runs the base Start and draws the view from that data. Update then
 * refreshes the remaining-time label every frame. The short-time path confirms with the player and
 * sends the event status with short_time set. It then stops the wait timer, sends a one-crystal
 * decrease, and runs the base left-button handling once the server accepts. All buttons share
 * isPushButton, so only one action runs at a time, and each is unlocked by the popup or request it
 * started.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    /// <summary>
    /// 短縮ポップアップ（無制限モードのイベント）.
    /// </summary>
    public class ShortTimeInfinityPopup : SimpleTwoButtonPopup
    {
        // Publicな項目
        public int PlayWaitTime { get; set; }

        [SerializeField]
        private UILabel timeLabel;      // 時間ラベル

        [SerializeField]
        private UILabel statusLabel;    // ステータスラベル

        [SerializeField]
        private UISprite shortTimeButton;               // 短縮ボタン

        [SerializeField]
        private CrystalView crystalView;

        /// <summary>
        /// Shared by the ranking, short-time, buy and close buttons. Set on entry, then cleared by
        /// the close handler of the popup the button opened or by a 4119 failure.
        /// </summary>
        private bool isPushButton = false;              // ボタンを押した.

        protected SceneBase sceneManager;
        protected Event2Data eventData;        // イベントデータ
        protected Event2StatusDataInfinity eventStatus; // ステータス


        /// <summary>
        /// イベントデータ等をセットして、リザルトの初期化を行う.
        /// </summary>
        /// <param name="eventData">イベントデータ.</param>
        /// <param name="eventStatus">ステータスデータ.</param>
        public void Init(SceneBase sceneManager, Event2Data eventData, Event2StatusDataInfinity eventStatus)
        {
            this.sceneManager = sceneManager;
            this.eventData = eventData;         // イベントデータをセット（イベント情報）.
            this.eventStatus = eventStatus;

            // There is no Start override here, so base.Start is called directly. The fields are
            // set first because UpdateView reads eventStatus and eventData-dependent state.
            base.Start();    	// 強制的に1回Startを呼ぶ

            // Viewを更新.
            UpdateView();
        }

        private void Update()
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

            // With no crystals, the short-time button is dimmed to half alpha and a second body
            // line in the [ff0000] red colour tag is added. The button returns to full alpha once
            // crystals are present, for example after shopping.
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

            // Only ranks 1 to 100 show as a number; 0, negatives and 101 or above show the
            // out-of-range text. For rank 37, the ranking_1 format receives 37.
            if (rank <= 0 || rank > 100)
            {
                rankText = Localization.Get("out_range");
            }

            // Today's score comes from eventStatus, so Init must have set it.
            statusLabel.text = string.Format(Localization.Get("popup_short_time_body2"), status.Nickname, eventStatus.daily_score, rankText);
        }
        /// <summary>
        /// 「残り時間」の更新
        /// </summary>
        private void SetTime()
        {
            // Redrawn every frame from Update, so the label follows the running wait timer.
            timeLabel.text =string.Format( Localization.Get("remaining_time"),commonManager.BlackholePlayWaitTime);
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

            // The left button opens the ranking instead of the base handling; the base left-button
            // handling is reserved for a successful short-time request.
            OpenRankingPopup();
        }

        /// <summary>
        /// クリスタルが足りて、短縮が出来るか.
        /// </summary>
        private bool CanShortTime()
        {
            var status = UserDataUtil.GetShanghaiStatus();
            // One crystal is enough: a count of 1 returns true and 0 returns false, matching the
            // single crystal_decrease sent later.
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

            // While the wait timer is still counting, the player confirms first. When it has
            // already reached zero, the base left-button handling runs at once and isPushButton
            // stays set.
            if (commonManager.BlackholePlayWaitTimeCount > 0)
            {
                OpenConfirmShortTimePopup();
            }
            else
            {
                base.OnClickLeftButton();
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
            // The flag is set before closing so a second close tap is ignored; nothing here clears
            // it afterwards.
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

            popup.OnLeftButtonCloseFinish = () =>
                {
                    var commonManager = CommonManager.GetInstance();

                    // Checked again because the timer may have run out while the dialog was open;
                    // in that case the popup closes without spending a crystal. base.OnClose is
                    // called since this class's OnClose would refuse while isPushButton is set.
                    if (commonManager.BlackholePlayWaitTimeCount > 0)
                    {
                        // ステータスの送信.
                        SendEventStatus();
                    }
                    else
                    {
                        base.OnClose();
                    }
                };
            popup.OnCloseFinish = () =>
                {
                    // Runs whichever button closes the dialog, so a cancelled confirmation unlocks
                    // the buttons.
                    isPushButton = false;
                };
        }

        /// <summary>
        /// ランキングポップアップを開く.
        /// </summary>
        private void OpenRankingPopup()
        {
            var popup = PopupUtil.CreatePopup<RankingV2Popup>(true, true);

            // Uses eventData's id and type, so Init must have run first.
            popup.Init(eventData.id, eventData.type);

            popup.OnCloseFinish = () =>
                {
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
                    // Redraws with any crystals bought, refreshes the stage select status view as
                    // well, and then unlocks the buttons.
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
            // Carries the event id and type with short_time set to 1.
            var sendParam = new Dictionary<string, object>()
            {
                {"id", eventData.id},   // event2のid
                {"type", eventData.type},
                {"short_time", 1},  // 短縮の場合は1
            };

            //送信する.
            dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(sendParam),
                                        // 成功時
                                        () =>
                                        {
                                            // The wait timer is stopped only after the server
                                            // accepts the event status, and only then is the
                                            // crystal decrease sent, so the two requests run
                                            // strictly in that order.
                                            StopEventWaitTime();
                                            SendMainStatus();
                                        },
                                        // エラー時
                                        (MFResponseCode code) =>
                                        {
                                            // Code 4184 closes the popup through base.OnClose;
                                            // other error codes get no handling in this callback.
                                            if (code == "4184")
                                            {
                                                base.OnClose();
                                            }
                                        }, true);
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

            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ShortTimePopup_SendMainStatus)
            {
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.MainStatus((MFRequestData result) =>
            {
                try
                {
                    var eData = new MainStatus(result);
                    var status = UserDataUtil.GetShanghaiStatus();
                    status.SetMainStatus(eData);

                    // On success the status is applied, and then the base left-button handling
                    // runs, the only path to it after a crystal is spent.
                    base.OnClickLeftButton();
                }
                catch (System.ArgumentException ex)
                {
                    DeviceConsole.Log("-SH-:Exception " + ex);
                    try
                    {
                        // A 4119 response shows a non-retrying error and unlocks the buttons; any
                        // other code offers a retry that resends this request. The inner try
                        // covers reading responseCode and falls back to the retry error if that
                        // throws.
                        if (result.responseCode == "4119")
                        { // クリスタル足りなかった
                            PopupUtil.CommunicationError(result, false, () =>
                                {
                                    isPushButton = false;
                                });

                        }
                        else
                        {
                            PopupUtil.CommunicationError(result, true, () =>
                            {
                                this.SendMainStatus();
                            });
                        }
                    }
                    catch (System.Exception)
                    {
                        PopupUtil.CommunicationError(result, true, () =>
                        {
                            this.SendMainStatus();
                        });
                    }
                }
                catch (System.Exception ex)
                {
                    PopupUtil.CommunicationError(result, true, () =>
                        {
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
