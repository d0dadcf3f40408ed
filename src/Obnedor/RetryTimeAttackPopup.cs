/*
 * Shows a two-button retry prompt for time-attack mode. The player can pay a heart, pay a crystal,
 * or go to the shop when neither is available. Start picks the view from the current stamina and
 * UpdateView draws it. Update rewrites the stamina recovery timer every frame, and returning from
 * the background refetches the main status and redraws. A left-button press goes through
 * OnClickLeftButton, which either sends a payment request or opens the shop; a successful payment
 * applies the returned status and runs the base left-button handling. The isPushButton flag blocks
 * repeat presses until a request fails, times out or the shop closes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    /// <summary>
    /// リトライポップアップ(タイムアタック用).
    /// </summary>
    public class RetryTimeAttackPopup : SimpleTwoButtonPopup
    {
        /// <summary>
        /// 表示タイプ.
        /// </summary>
        public enum ViewType
        {
            /// <summary>
            /// Start only ever assigns Normal or ShortageStamina; ChangeView draws UseCrystalPiece
            /// the same way as Normal through its default branch.
            /// </summary>
            Normal,             // 通常
            ShortageStamina,    // スタミナ不足
            UseCrystalPiece,    // クリスタルピースを利用する
        }

        [SerializeField]
        private GameObject normalStatusView;            // 通常状態View

        [SerializeField]
        private GameObject shortageStaminaStatusView;   // スタミナ不足状態View

        [SerializeField]
        private GameObject useCrystalPieceView;         // クリスタルピースを利用するView

        [SerializeField]
        private CrystalView crystalView;                // クリスタルView

        [SerializeField]
        private UILabel normalBodyLabel;                // 通常テキストラベル

        [SerializeField]
        private UILabel useCrystalPieceLabel;           // クリスタルピース利用ラベル

        [SerializeField]
        private UILabel timeLabelJa;                    // 時間ラベル[JP]

        [SerializeField]
        private UILabel timeLabelUs;                    // 時間ラベル[US]

        [SerializeField]
        private GameObject topLabelJa;                  // 上部ラベルJa

        [SerializeField]
        private GameObject topLabelUs;                  // 上部ラベルUs

        private ViewType viewType;                      // 表示タイプ

        private int stageRetryCnt = 0;                  // ステージごとのリトライ回数
        private bool isPushButton = false;              // ボタンを押した.

        /// <summary>
        /// Looked up in Start and used by the open-finish handler to switch the scene's touch
        /// blocker off.
        /// </summary>
        private Speed_ShanghaiSceneManager scene;

        /// <summary>
        /// スタート.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            scene = ShanghaiTools.FindObject<Speed_ShanghaiSceneManager>();

            // ポップアップを開く処理が終わった
            OnOpenFinish += () =>
            {
                // The touch blocker is released only after opening finishes. The handler is added
                // with += rather than assigned, so any handler already on OnOpenFinish still runs
                // too.
                scene.EnableTouchBlocker(false);
            };

            // 表示タイプ変更.
            if (UserDataUtil.IsSufficientStamina(1))
            {
                // One stamina unit is the amount checked, matching the single heart that
                // SendHeartPayment sends.
                viewType = ViewType.Normal;
            }
            else
            {
                viewType = ViewType.ShortageStamina;
            }

            // Viewを更新する.
            UpdateView();
        }

        private void Update()
        {
            // ChoseByLanguage returns one of the two labels by the current language. Its text is
            // rewritten every frame so the recovery countdown stays live while the popup is open.
            UILabel trimTarget = LanguageUtil.ChoseByLanguage<UILabel>(timeLabelJa, timeLabelUs);
            trimTarget.text = commonManager.RecoverStaminaTime;
        }

        private void OnApplicationPause(bool pause)
        {
            // Only resuming matters. After the main status is refetched, UpdateView redraws with
            // the fresh crystal count, but the view type chosen in Start is kept as it is.
            if (pause == true)
            {
                return;
            }

            CommunicationUtil.CallGetMainStatus(() =>
            {
                UpdateView();
            });
        }

        /// <summary>
        /// Viewを更新する.
        /// </summary>
        private void UpdateView()
        {
            // Only the label for the current language is activated here.
            GameObject trimTarget = LanguageUtil.ChoseByLanguage<GameObject>(topLabelJa, topLabelUs);
            trimTarget.SetActive(true);

            // ステータスViewの更新.
            ChangeView();

            // クリスタルの数を更新
            var shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            crystalView.CrystalCount = shanghaiStatus.CrystalCnt;
        }

        /// <summary>
        /// 表示タイプの変更.
        /// </summary>
        private void ChangeView()
        {
            // Normal shares the default branch, so any other value, including UseCrystalPiece,
            // gets the normal view.
            switch (viewType)
            {
                case ViewType.Normal:
                default:
                    normalStatusView.SetActive(true);
                    // The body is two localized strings joined by a newline: the time-attack text
                    // first, then the normal retry text.
                    normalBodyLabel.text = Localization.Get("popup_retry_body_time_attack");
                    normalBodyLabel.text += "\n" + Localization.Get("popup_retry_body_normal_1");
                    break;

                case ViewType.ShortageStamina:
                    shortageStaminaStatusView.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// 左ボタンクリック処理.
        /// </summary>
        public override void OnClickLeftButton()
        {
            // ボタンの2重タップ防止.
            if (isPushButton == true)
            {
                return;
            }

            switch (this.viewType)
            {
                case ViewType.Normal:
                case ViewType.ShortageStamina:
                    // Stamina is checked again here rather than trusting viewType, since it may
                    // have changed after Start. The order is heart, then crystal, then shop. For
                    // example, with 0 stamina and 3 crystals the crystal payment is sent.
                    if (UserDataUtil.IsSufficientStamina(1))
                    {
                        // ハートがあるのでそのまま挑戦する.
                        if (Renvotor.DebugTool.IS_COMMUNICATION == true)
                        {
                            SendHeartPayment();
                        }
                    }
                    else if (UserDataUtil.IsSufficientCrystal(1))
                    {
                        // クリスタルが足りていたらクリスタル支払い.
                        if (Renvotor.DebugTool.IS_COMMUNICATION == true)
                        {
                            SendCrystalPayment();
                        }
                    }
                    else
                    {
                        // クリスタルが足りなかったらショップ表示.
                        OpenShopPopup();
                    }
                    break;

            }
            // ボタンの2重タップ防止.
            isPushButton = true;
        }

        /// <summary>
        /// ショップシーンに遷移する.
        /// </summary>
        private void OpenShopPopup()
        {
            var popup = PopupUtil.CreatePopup<ShopPopup>(true, true);

            // IsSameClose makes the shop close itself after its purchase-complete popup closes,
            // returning straight to this prompt.
            popup.IsSameClose = true;

            // Assignment replaces any earlier close handler. The redraw picks up crystals bought
            // in the shop, and then the left button works again.
            popup.OnCloseFinish = () =>
            {
                // 再度ポップアップが表示されたらViewを更新する
                this.UpdateView();
                isPushButton = false;
            };
        }

        /// <summary>
        /// ハート支払い処理.
        /// </summary>
        private void SendHeartPayment()
        {
            // The callback handed to the indicator opens a non-resending timeout popup, whose own
            // callback unlocks the left button.
            Indicator.Show();
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(isResend: false,
                callback: () =>
                {
                    // ボタンの2重タップ防止解除.
                    isPushButton = false;
                });
            });

            // Fetched before sending so the callback writes the server's answer into this same
            // status object.
            var status = UserDataUtil.GetShanghaiStatus();
            var sendParam = new Dictionary<string, object>()
            {
                {"heart_payment", 1},
            };
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.RetryPopup_SendHeartPayment)
            {
                CommunicationUtil.isDebug = true;
            }
            CommunicationUtil.MainStatus((MFRequestData result) =>
            {
                try
                {
                    // Building MainStatus from the result can throw. If it does, both catch blocks
                    // show a non-retrying communication error and unlock the button. Only on
                    // success does base.OnClickLeftButton run.
                    var eData = new MainStatus(result);
                    status.SetMainStatus(eData);

                    base.OnClickLeftButton();
                }
                catch (System.ArgumentException ex)
                {
                    PopupUtil.CommunicationError(result, false);
                    // ボタンの2重タップ防止解除.
                    isPushButton = false;
                    DeviceConsole.Log("-SH-:Exception " + ex);
                }
                catch (System.Exception ex)
                {
                    PopupUtil.CommunicationError(result, false);
                    // ボタンの2重タップ防止解除.
                    isPushButton = false;
                    DeviceConsole.Log("-SH-:Exception " + ex);
                }
                // Runs after success or either catch, so the indicator stops on every path through
                // the callback.
                Indicator.Stop();
            },
            param: CommunicationUtil.CreateParam(sendParam), maintenanceResend: true);

        }

        /// <summary>
        /// クリスタル支払い処理.
        /// </summary>
        private void SendCrystalPayment()
        {
            Indicator.Show();
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(isResend: false,
                callback: () =>
                {
                    // ボタンの2重タップ防止解除.
                    isPushButton = false;
                });
            });

            var shanghaiStatus = UserDataUtil.GetShanghaiStatus();

            // A crystal payment and a heart payment are sent together in one request, whereas
            // SendHeartPayment sends only the heart.
            var sendParam = new Dictionary<string, object>()
            {
                {"crystal_payment", 1},
                {"heart_payment", 1},
            };
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.RetryPopup_SendCrystalPayment)
            {
                CommunicationUtil.isDebug = true;
            }
            CommunicationUtil.MainStatus((MFRequestData result) =>
            {
                try
                {
                    var eData = new MainStatus(result);
                    shanghaiStatus.SetMainStatus(eData);

                    base.OnClickLeftButton();
                }
                catch (System.ArgumentException ex)
                {
                    // Unlike the heart path, this error popup is the retry-enabled kind, and the
                    // button is unlocked only once that popup finishes closing.
                    PopupUtil.CommunicationError(result, true, onCloseFinish: () =>
                       {
                           // ボタンの2重タップ防止解除.
                           isPushButton = false;
                       });
                    DeviceConsole.Log("-SH-:Exception " + ex);
                }
                catch (System.Exception ex)
                {
                    PopupUtil.CommunicationError(result, true, onCloseFinish: () =>
                       {
                           // ボタンの2重タップ防止解除.
                           isPushButton = false;
                       });
                    DeviceConsole.Log("-SH-:Exception " + ex);
                }
                Indicator.Stop();
            },
            param: CommunicationUtil.CreateParam(sendParam), maintenanceResend: true);
        }
    }
}
