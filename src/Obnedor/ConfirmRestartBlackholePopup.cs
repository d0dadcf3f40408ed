/*
 * Offers to resume a saved black hole game. Continuing looks up the event named in the saved
 * continue data and fetches its status from the server. After the popup closes, it switches to the
 * game scene or to the asset bundle loading scene, depending on whether black hole resources are
 * loaded. Deleting asks for confirmation, then sends a reset of the event status, sets the local
 * wait timer, removes the continue data and disables the black hole button. isPushButton blocks
 * further taps and closes while a request or confirmation is in progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Obnedor;
using Obnedor.UniLib;

namespace Obnedor
{
    public class ConfirmRestartBlackholePopup : ConfirmRestartPopup
    {
        /// <summary>
        /// The events GetEventData searches for the id saved in the continue data; this must be set
        /// before either request is sent.
        /// </summary>
        public EventList EventList
        {
            get;
            set;
        }

        public override void OnClickLeftButton()
        {
            if (isPushButton)
            {
                return;
            }

            // With communication switched off in the debug tool, the tap is ignored without
            // setting isPushButton.
            if (!Renvotor.DebugTool.IS_COMMUNICATION)
            {
                return;
            }

            isPushButton = true;

            SendGetEventStatus();
        }

        public override void OnClose()
        {
            // Ignored while a request or confirmation is pending, so the popup cannot be closed
            // mid-request.
            if (isPushButton)
            {
                return;
            }

            base.OnClose();
        }

        /// <summary>
        /// Opens the delete confirmation; isPushButton stays set until that confirmation closes.
        /// </summary>
        void OnClickDeleteButton()
        {
            if (isPushButton)
            {
                return;
            }

            isPushButton = true;

            OpenConfirmDeleteDataPopup();
        }

        void DeleteRestartGameData()
        {
            // Clears both the file and the in-memory copy of the continue data.
            DataManager dataManager = UserDataUtil.GetDataManager();
            dataManager.DeleteContinueBHFile();
            dataManager.ContinueBHJson = null;
        }

        /// <summary>
        /// Sets the main game mode and the next scene parameters before the scene change, so they
        /// are in place when the change is requested.
        /// </summary>
        void GoToScene(EventStatus.Status eventData, string sceneName)
        {
            SetMainGame();
            SetSceneParameter(eventData);

            SceneBase currentScene = ShanghaiTools.FindObject<SceneBase>();
            currentScene.SceneChange(sceneName, true, null);
        }

        void SetMainGame()
        {
            CommonManager commonMng = CommonManager.GetInstance();
            BlackHoleManager bhMng = commonMng.bhManager;
            bhMng.BlackHole = 2;
        }

        /// <summary>
        /// Returns the EventList entry whose id equals the continue data's event_id, read as an int
        /// with 0 as the fallback. With no event_id key or no matching id it returns null. For
        /// event_id 7 and ids 3, 7, 9, the second entry is returned.
        /// </summary>
        EventList.EventData GetEventData()
        {
            EventList.EventData targetEvent = null;
            var dataManager = UserDataUtil.GetDataManager();
            if (dataManager.ContinueBHJson.ContainsKey("event_id"))
            {
                int eventId = ObnedorTools.ToInt(dataManager.ContinueBHJson["event_id"], 0);
                // 該当idのイベントデータ取得
                foreach (var event_data in EventList.List)
                {
                    if (event_data.id == eventId)
                    {
                        targetEvent = event_data;
                        break;
                    }
                }
            }
            return targetEvent;
        }

        void SetSceneParameter(EventStatus.Status eventStatus)
        {
            CommonManager commonMng = CommonManager.GetInstance();
            commonMng.AddNextSceneParam(NextSceneParamKey.EventData, GetEventData(), true);
            commonMng.AddNextSceneParam(NextSceneParamKey.EventStatus, eventStatus, true);

            // NextScene is always set to the game scene, even when GoToScene switches to the
            // loading scene first. Any earlier NextScene entry is removed before the new one is
            // added.
            commonMng.RemoveNextSceneParam(NextSceneParamKey.NextScene);
            commonMng.nextSceneParm.Add(NextSceneParamKey.NextScene, "Unlimited_Shanghai");

            // ブラックホールリソースが未ロードの場合
            AssetBundleManager abm = AssetBundleManager.Instance;
            // When black hole resources are not loaded yet, a flag asking for them to be loaded is
            // added to the parameters, again replacing any earlier entry.
            if (!abm.IsLoadingBlackhole)
            {
                commonMng.RemoveNextSceneParam(NextSceneParamKey.OnLoadBlackholeResource);
                commonMng.nextSceneParm.Add(NextSceneParamKey.OnLoadBlackholeResource, true);
            }
        }

        /// <summary>
        /// イベントの待機時間をセットする
        /// </summary>
        void RestartEventWaitTime(EventStatus.Status status)
        {
            CommonManager commonMng = CommonManager.GetInstance();
            commonMng.SetBlackholePlayWaitTimer(status.playWaitTime);
        }

        void OpenConfirmDeleteDataPopup()
        {
            SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
            popup.Title = Localization.Get("popup_confirm_delete_continue_data_title");
            popup.Body = Localization.Get("popup_confirm_delete_continue_data_body");
            // Confirming sends the reset request. The close handler clears isPushButton so this
            // popup's buttons respond again.
            popup.OnLeftButtonCloseFinish = () =>
            {
                SendSetEventStatus();
            };
            popup.OnCloseFinish = () =>
            {
                isPushButton = false;
            };
        }

        #region API通信

        void SendGetEventStatus()
        {
            EventList.EventData eventData = GetEventData();
            // Without a saved event id or a matching event, no request is sent and taps are
            // accepted again.
            if (eventData == null)
            {
                isPushButton = false;
                return;
            }

            Indicator.Show();
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () => { SendGetEventStatus(); });
            });

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "id", eventData.id }
            };

            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ConfirmRestartBlackholePopup_SendGetEventStatus)
            {
                CommunicationUtil.isDebug = true;
            }
            // A parse failure arrives as ArgumentException. Response code 2000 then continues with
            // a null status, and any other code shows the error with a retry. Every other
            // exception also shows the error with a retry, and Indicator.Stop runs after every
            // path.
            CommunicationUtil.EventStatus((result) =>
            {
                try
                {
                    // Communicationクラスのパース処理
                    EventStatus info = new EventStatus(result);
                    // 参加したイベントの状態情報を保持
                    FinishSendEventStatus(info.StatusDatas[0]);
                }
                catch (ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);

                    try
                    {
                        if (result.responseCode == "2000")
                        {
                            FinishSendEventStatus(null);
                        }
                        else
                        {
                            PopupUtil.CommunicationError(result, true, () => { SendGetEventStatus(); });
                        }
                    }
                    catch (Exception e2)
                    {
                        PopupUtil.CommunicationError(result, true, () => { SendGetEventStatus(); });
                        DeviceConsole.Log("-SH-:Exception " + e2);
                    }
                }
                catch (Exception e)
                {
                    PopupUtil.CommunicationError(result, true, () => { SendGetEventStatus(); });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }

                Indicator.Stop();
            }, "get", CommunicationUtil.CreateParam(dic));
        }

        void SendSetEventStatus()
        {
            EventList.EventData eventData = GetEventData();
            if (eventData == null)
            {
                isPushButton = false;
                return;
            }

            Indicator.Show();
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () => { SendSetEventStatus(); });
            });

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "id", eventData.id },
                { "reset_wait_countdown", 1 },
                { "is_playing", 0 }
            };

            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ConfirmRestartBlackholePopup_SendSetEventStatus)
            {
                CommunicationUtil.isDebug = true;
            }
            CommunicationUtil.EventStatus((result) =>
            {
                // The scene is looked up once and used by the close handlers below, which need a
                // StageSelectVer2SceneManager to be present.
                StageSelectVer2SceneManager scene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();

                try
                {
                    EventStatus info = new EventStatus(result);
                    // On success the wait timer is set from the returned status before the popup
                    // closes. The continue data is deleted and the black hole button disabled only
                    // after closing finishes.
                    RestartEventWaitTime(info.StatusDatas[0]);

                    OnCloseFinish = () =>
                    {
                        DeleteRestartGameData();
                        // ブラックホールボタンを無効
                        scene.EnableBlackhole(false);
                    };
                    // base.OnClose is called directly because this class's OnClose returns early
                    // while isPushButton is set.
                    base.OnClose();
                }
                catch (ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);

                    try
                    {
                        // Response codes 2000 and 4184 both close the popup and then show an error
                        // with the event period message; confirming it goes to the Title scene,
                        // and the continue data is kept. Other codes offer a retry.
                        if (result.responseCode == "2000")
                        {
                            OnCloseFinish = () =>
                            {
                                PopupUtil.CommunicationError(result, false, () =>
                                  {
                                      // 対象ブラックホールが存在しない
                                      scene.SceneChange("Title", true, null);
                                  }, Localization.Get("error_event_period"));
                            };
                            base.OnClose();
                        }
                        else if (result.responseCode == "4184")
                        {
                            OnCloseFinish = () =>
                            {
                                // 参加したイベントがイベント期間外の場合
                                PopupUtil.CommunicationError(result, false, () =>
                                {
                                    scene.SceneChange("Title", true, null);
                                }, Localization.Get("error_event_period"));
                            };
                            base.OnClose();
                        }
                        else
                        {
                            PopupUtil.CommunicationError(result, true, () => { SendSetEventStatus(); });
                        }
                    }
                    catch (Exception e2)
                    {
                        PopupUtil.CommunicationError(result, true, () => { SendSetEventStatus(); });
                        DeviceConsole.Log("-SH-:Exception " + e2);
                    }
                }
                catch (Exception e)
                {
                    PopupUtil.CommunicationError(result, true, () => { SendSetEventStatus(); });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }

                Indicator.Stop();
            }, "set", CommunicationUtil.CreateParam(dic));
        }

        // 参加したブラックホールの情報を確認終了
        void FinishSendEventStatus(EventStatus.Status eventData)
        {
            // The resource check happens after the popup has closed; eventData may be null when
            // the get request returned code 2000.
            OnCloseFinish = () =>
            {
                AssetBundleManager abm = AssetBundleManager.Instance;
                if (abm.IsLoadingBlackhole)
                {
                    // ブラックホールリソースがロードされている
                    GoToScene(eventData, "Unlimited_Shanghai");
                }
                else
                {
                    // ロードされていない場合
                    GoToScene(eventData, "LoadAssetBundle");
                }
            };
            base.OnClose();
        }

        #endregion
    }
}
