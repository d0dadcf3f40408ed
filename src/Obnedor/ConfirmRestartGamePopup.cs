/*
 * Offers to resume a saved stage. Continuing asks the server for the stage saved in the continue
 * data, in the hard or normal area, stores the returned stage data as a next scene parameter and
 * moves to the Shanghai scene. Closing instead deletes the continue file and returns to stage
 * select. The isPushButton flag lets only one of these paths run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Obnedor;
using Obnedor.UniLib;

namespace Obnedor
{
    public class ConfirmRestartGamePopup : ConfirmRestartPopup
    {
        public override void OnClickLeftButton()
        {
            if (isPushButton)
            {
                return;
            }

            // With communication switched off in the debug tool, the tap is ignored and
            // isPushButton stays clear.
            if (!Renvotor.DebugTool.IS_COMMUNICATION)
            {
                return;
            }

            isPushButton = true;
            SendStageInfo();
        }

        public override void OnClose()
        {
            if (isPushButton)
            {
                return;
            }
            // Closing discards the saved game: the continue file is deleted and stage select is
            // opened before the popup's own close runs.
            isPushButton = true;
            DeleteRestartGameData();
            GoToScene("StageSelectVer2");

            base.OnClose();
        }

        void GoToScene(string sceneName)
        {
            SceneBase currentScene = ShanghaiTools.FindObject<SceneBase>();

            TitleSceneManager titleScene = currentScene as TitleSceneManager;
            if (titleScene != null)
            {
                titleScene.TrySceneChange(sceneName);
            }
            else
            {
                currentScene.SceneChange(sceneName, true, null);
            }
        }

        void DeleteRestartGameData()
        {
            dataManager.DeleteConstellationContinueFile();
        }

        #region 通信

        /// <summary>
        /// ステージ情報取得通信
        /// </summary>
        void SendStageInfo()
        {
            // インジゲータ表示
            Indicator.Show();
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () => { SendStageInfo(); });
            });

            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            CommonManager commonMng = CommonManager.GetInstance();
            DataManager dataManafer = UserDataUtil.GetDataManager();
            // The stage number comes from the continue data's stage_num, with 0 passed as the
            // fallback.
            int stageNo = ObnedorTools.ToInt(dataManafer.ContinueJson["stage_num"], 0);
            bool isHard = commonMng.IsHard;

            // Hard mode reads the hard area, so the request matches the mode being resumed.
            SELECTED_AREA area = isHard ? shanghaiStatus.CurrentAreaHard : shanghaiStatus.CurrentArea;
            // For example, a constellation index of 0 is sent as area 1.
            int areaIndex = StageDataUtil.GetConstellationIndex(area) + 1/*API判別用+1*/;

            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "area", areaIndex },
                { "stage", stageNo }
            };

            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ConfirmRestartGamePopup_SendStageInfo)
            {
                CommunicationUtil.isDebug = true;
            }
            // On success, the first stage entry of the response is added as StageData, the scene
            // change starts, and then the base left-button handling runs. A parse failure with
            // response code 2000 goes to the Shanghai scene without StageData. Other failures show
            // the error with a retry of the same request, and Indicator.Stop runs after every
            // path.
            CommunicationUtil.StageInfo((result) =>
            {
                try
                {
                    // Communicationクラスのパース処理
                    StageInfo info = new StageInfo(result);

                    StageInfo.StageData stageData = info.StageDataList[0];

                    // シャンハイ画面へ遷移する前に必要な情報を取得
                    commonMng.nextSceneParm.Add(NextSceneParamKey.StageData, stageData);

                    GoToScene("Shanghai");

                    base.OnClickLeftButton();
                }
                catch (ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);

                    try
                    {
                        if (result.responseCode == "2000")
                        {
                            GoToScene("Shanghai");

                            base.OnClickLeftButton();
                        }
                        else
                        {
                            PopupUtil.CommunicationError(result, true, () => { SendStageInfo(); });
                        }
                    }
                    catch (Exception e2)
                    {
                        PopupUtil.CommunicationError(result, true, () => { SendStageInfo(); });
                        DeviceConsole.Log("-SH-:Exception " + e2);
                    }

                }
                catch (Exception e)
                {
                    PopupUtil.CommunicationError(result, true, () => { SendStageInfo(); });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }

                Indicator.Stop();
            }, "get", CommunicationUtil.CreateParam(dic), true);
        }

        #endregion
    }
}
