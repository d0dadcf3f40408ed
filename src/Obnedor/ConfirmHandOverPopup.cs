/*
 * Confirms an account hand-over code and sends it to the server when the confirming button is
 * pressed. A successful response replaces the local main status and resets areas, stage data,
 * player preferences and continue files, then refreshes friend helper info. The popup then closes
 * into a completion popup that returns to the Logo scene, or, if the refresh fails, into a popup
 * that quits the application. Closing through this class's OnClose opens the hand-over popup
 * afterwards.
 */
using System;
using UnityEngine;

namespace Obnedor
{
    public class ConfirmHandOverPopup : SimpleTwoButtonPopup
    {
        [SerializeField]
        UILabel handOverCodeLabel;

        /// <summary>
        /// Write-only. The code is put on the label when the open animation finishes, replacing any
        /// earlier open handler, and the label text is what SendHandoverRegist later sends.
        /// </summary>
        public string HandOverCode
        {
            set
            {
                OnOpenFinish = () =>
                {
                    handOverCodeLabel.text = value;
                };
            }
        }

        public override void OnClickLeftButton()
        {
            // With communication switched off in the debug tool, the button does nothing and the
            // popup stays open.
            if (!Renvotor.DebugTool.IS_COMMUNICATION)
            {
                return;
            }

            SendHandoverRegist();
        }

        public override void OnClose()
        {
            // Any close through this override goes back to the hand-over popup; the success paths
            // call base.OnClose directly so their own close handlers are not replaced.
            OnCloseFinish = () =>
            {
                PopupUtil.CreatePopup<HandOverPopup>(true, true);
            };
            base.OnClose();
        }

        /// <summary>
        /// アカウント引継ぎ申請API
        /// </summary>
        void SendHandoverRegist()
        {
            // インジゲータ表示
            Indicator.Show();
            // On timeout, a popup offers to retry the whole request.
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () => { SendHandoverRegist(); });
            });

            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ConfirmHandOverPopup_SendHandoverRegist)
            {
                CommunicationUtil.isDebug = true;
            }
            CommunicationUtil.HandoverRegist(handOverCodeLabel.text, (result) =>
            {
                try
                {
                    MainStatus mainStatus = new MainStatus(result);
                    FinishHandOver(mainStatus);
                }
                catch (ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);

                    try
                    {
                        // Response code 4141 shows the error without a retry option; other codes
                        // offer one. The inner try covers failures while reading the result
                        // itself.
                        if (result.responseCode == "4141")
                        {
                            PopupUtil.CommunicationError(result, false);
                        }
                        else
                        {
                            PopupUtil.CommunicationError(result, true, () => { SendHandoverRegist(); });
                        }
                    }
                    catch (Exception e2)
                    {
                        PopupUtil.CommunicationError(result, true, () => { SendHandoverRegist(); });
                        DeviceConsole.Log("-SH-:Exception " + e2);
                    }

                }
                catch (Exception e)
                {
                    PopupUtil.CommunicationError(result, true, () => { SendHandoverRegist(); });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }

                Indicator.Stop();
            });
        }

        /// <summary>
        /// 引き継ぎ終了
        /// </summary>
        /// <param name="mainStatus"></param>
        void FinishHandOver(MainStatus mainStatus)
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            shanghaiStatus.SetMainStatus(mainStatus);
            // エリアの初期化
            shanghaiStatus.CurrentArea = shanghaiStatus.CurrentAreaHard = SELECTED_AREA.MOUSE;
            // ステージデータ関連初期化
            shanghaiStatus.StageDataSync = false;
            shanghaiStatus.ClearCurrentStage();
            // プレイヤーPrefs初期化
            PlayerPrefsManager.InitializeForHandOver();
            // 継続ファイルを消す
            dataManager.DeleteContinueFile();
            dataManager.DeleteContinueHardFile();
            dataManager.DeleteContinueBHFile();
            dataManager.DeleteContinueSpeedFile();
            // DataManager初期化
            dataManager.InitStageDataForHandOver();
            dataManager.InitEventDataForHandOver();
            // 友達助っ人を更新
            dataManager.UpdateAllFriendInfo(() =>
            {
                //助っ人未設定の場合、MyPageの友達アイコンに矢印を表示する
                if (dataManager.FriendInfo.base_chara <= 0)
                {
                    PlayerPrefsManager.SetMypageSelectIconArrow(1);
                }
                OnCloseFinish = () =>
                {
                    OpenFinishHandOverPopup();
                };
                base.OnClose();
            }, (code) =>
            {
                DeviceConsole.Log("-SH-:ConfirmhandOverPopup::FinishHandOver() 初期化に失敗 : " + code.ToString());
                // The failure code is only logged; the status, preferences and files reset above
                // stay as they are.
                OnCloseFinish = () =>
                {
                    OpenFinishHandOverPopup2();
                };
                base.OnClose();
            });
        }


        void OpenFinishHandOverPopup()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            popup.Title = Localization.Get("popup_complete_hand_over_title");
            popup.Body = Localization.Get("popup_complete_hand_over_body"); ;
            popup.OnCloseFinish = () =>
            {
                // If no SceneBase is found, closing the completion popup changes no scene.
                SceneBase currentScene = ShanghaiTools.FindObject<SceneBase>();
                if (currentScene != null)
                {
                    currentScene.SceneChange("Logo", true, null);
                }
            };
        }

        void OpenFinishHandOverPopup2()
        {
            HandOverPopup popup = PopupUtil.CreatePopup<HandOverPopup>(true, true);
            popup.Title = Localization.Get("popup_complete_hand_over_title");
            popup.Body = Localization.Get("popup_complete_hand_over_body2");
            popup.OnCloseFinish = () =>
            {
                // 引き継ぎ後の初期化に失敗した場合、
                //アプリ終了
                Application.Quit();
            };
        }
    }
}
