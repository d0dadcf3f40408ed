/*
 * Handles first-launch work: moving save data from the previous version, restoring purchased stage
 * progress from the server, and reporting the rewards earned. Boot checks for an old save file. If
 * one exists, it marks tutorials and help as read and opens a takeover popup. Accepting migrates
 * the data and may show a crystal reward. Declining asks for confirmation; confirming deletes the
 * continue file and grants 5 crystals. StageRestore asks the server for the purchased stage count
 * and caches a max crystal value. For a player still in the first area, it posts each unlocked
 * stage, sends the summed experience and crystal pieces, and shows a completion popup. The
 * callback stored by Boot is what the popup chain finally calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using static Renvotor.DebugTool;

namespace Obnedor
{
    public class FirstBoot : MonoBehaviour
    {
        /// <summary>
        /// Stored by Boot and called later by the popup handlers when the migration flow ends. The
        /// StageRestore path uses its own callback parameter instead.
        /// </summary>
        private Action callback;

        public void Boot(Action callback)
        {
            this.callback = callback;
            DataManager dataManager = UserDataUtil.GetDataManager();
            // Migration starts only when an old save exists; otherwise boot continues right away
            // through the callback.
            if (dataManager.IsExistOldSaveFile())
            {
                PlayerPrefsManager.SetAllFinishTutorial(true);  // チュートリアル終了設定
                PlayerPrefsManager.SetPushHelpFlg(true);        // FREE,WALLのヘルプ既読設定
                
                OpenTakeoverGameDataPopup();
            }
            else
            {
                if (callback != null) callback();
            }
        }

        public void StageRestore(Action callback)
        {
            SendStageRestore(callback);
        }

        /// <summary>
        /// プレイヤーの進行途中のステージを解放する
        /// </summary>
        /// <param name="stageNo">スタートを購入した回数、2回ならステージ5を解放した状態（0は無し）</param>
        private void UnlockStage(StageRestore stageRestore, Action callback)
        {
            DeviceConsole.Log("-SH-:LogoSceneManager::UnlockStage Result purchase stage : " + stageRestore.StageNo);
            // StageNo 0 means no stage was purchased, so nothing is unlocked and the flow ends
            // here.
            if (stageRestore.StageNo == 0)  // 1以下は未プレイステージ未解放
            {
                Indicator.Stop();
                if (callback != null) callback();
                return;
            }

            ShanghaiStatus shStatus = UserDataUtil.GetShanghaiStatus();
            SaveDataVer1 save = new SaveDataVer1();
            // maxUnlockStage is the current stage in the old-format save. For example, with server
            // MaxStage 3 and saved stage 10 while in area 1, stages 4 through 10 are posted.
            int maxUnlockStage = save.GetCurrentStage();
            DeviceConsole.Log("-SH-:LogoSceneManager::UnlockStage Old max unlock stage : " + maxUnlockStage);
            // Stages are posted only for players still in the first area whose server progress is
            // behind the saved stage. Otherwise the callback runs directly.
            if (shStatus.MaxArea <= 1 && shStatus.MaxStage < maxUnlockStage)  // 現在進行のエリアが1エリア目だったら
            {
                StartCoroutine(SendStageInfo(shStatus.MaxStage + 1, maxUnlockStage, callback));
            }
            else // ステージ5以上 or 移行したステージが現在プレイ中のエリアよりも小さい
            {
                Indicator.Stop();
                if (callback != null) callback();
            }
        }

        /// <summary>
        /// Shows an information popup. When it closes, the same old-save check used in Boot chooses
        /// between the takeover popup and the stored callback.
        /// </summary>
        private void OpenInfoPopup()
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("popup_info_title");
            popup.Body = Localization.Get("popup_info_body");
            popup.SpacingY = 14;  // Bodyとボタンの間隔(14px)
            popup.OnCloseFinish = delegate ()
            {
                DataManager dataManager = UserDataUtil.GetDataManager();
                if (dataManager.IsExistOldSaveFile())
                {
                    PlayerPrefsManager.SetAllFinishTutorial(true);  // チュートリアル終了設定
                    PlayerPrefsManager.SetPushHelpFlg(true);        // FREE,WALLのヘルプ既読設定
                    
                    OpenTakeoverGameDataPopup();
                }
                else
                {
                    if (callback != null) callback();
                }
            };
        }

        /// <summary>
        /// 前バージョンのセーブデータの引き継ぎを促すポップアップ
        /// </summary>
        private void OpenTakeoverGameDataPopup()
        {
            SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
            popup.Title = Localization.Get("popup_hand_over_game_data_title");
            popup.Body = Localization.Get("popup_hand_over_game_data_body");
            popup.SpacingY = 20;  // Bodyとボタンの間隔(20px)
            // The left button accepts the takeover. The data manager migrates the old data and
            // reports the max stage and crystals gained. A nonzero crystal count is shown in a
            // popup before the callback; zero goes straight to the callback.
            popup.OnLeftButtonCloseFinish = delegate ()
            {
                DataManager dataManager = UserDataUtil.GetDataManager();
                dataManager.ExistingMigrationData(delegate (int maxStage, int getCrystalCnt)
                {
                    if (getCrystalCnt != 0)
                    {
                        OpenGetCrystalPopup(maxStage, getCrystalCnt);
                    }
                    else
                    {
                        if (callback != null) callback();
                    }
                });

            };
            // The other close path opens a confirmation rather than dropping the takeover at once.
            popup.OnCloseFinish = delegate ()
            {
                OpenConfirmTakeoverGameDataPopup();
            };
        }

        /// <summary>
        /// 前バージョンのステージ数に応じたクリスタルを取得するポップアップ
        /// </summary>
        private void OpenGetCrystalPopup(int stage, int getCrystalCnt)
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("popup_get_crystal_title");
            // The localized body is a format string that takes the stage number and the crystal
            // count, in that order.
            popup.Body = string.Format(Localization.Get("popup_get_crystal_body"), stage, getCrystalCnt);

            popup.OnCloseFinish = delegate ()
            {
                if (callback != null) callback();
            };
        }

        /// <summary>
        /// ゲームデータ引き継ぎのキャンセルを再確認するポップアップ
        /// </summary>
        private void OpenConfirmTakeoverGameDataPopup()
        {
            SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
            popup.Title = Localization.Get("popup_confirm_hand_over_game_data_title");
            popup.Body = Localization.Get("popup_confirm_hand_over_game_data_body");
            popup.SpacingY = 20;  // Bodyとボタンの間隔(20px)
            // Confirming the cancellation deletes the continue file and then sends the crystal
            // grant. Backing out reopens the takeover popup, so the two popups can alternate until
            // the player decides.
            popup.OnLeftButtonCloseFinish = delegate ()
            {
                DataManager dataManager = UserDataUtil.GetDataManager();
                dataManager.DeleteContinueFile();  // 破棄

                SendAddCrystal();
            };
            popup.OnCloseFinish = delegate ()
            {
                OpenTakeoverGameDataPopup();  // 前画面に戻り確認させる
            };
        }

        /// <summary>
        /// 復元完了を知らせるポップアップ
        /// </summary>
        private void OpenFinishStageRestorePopup(Action callback)
        {
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("popup_info_title");
            popup.Body = Localization.Get("popup_finish_stage_restore_body");
            popup.SpacingY = 16;  // Bodyとボタンの間隔(16px)
            popup.OnCloseFinish = delegate ()
            {
                if (callback != null) callback();
            };
        }

        /// <summary>
        /// Updates free crystals on the server and stores the returned status. On timeout, the
        /// popup's retry resends the whole request.
        /// </summary>
        private void SendAddCrystal()
        {
            Indicator.Show();
            Indicator.SetCallback(delegate ()
            {
                Indicator.OpenTimeOutPopup(true, delegate ()
                {   // リトライ
                    SendAddCrystal();
                });
            });
            ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "crystal_free", status.CrystalCnt + 5 },
            };
            if (CommonManager.GetInstance().type == ConnectionType.FirstBoot_SendAddCrystal)
            {
                CommunicationUtil.isDebug = true;
            }
            CommunicationUtil.MainStatus(delegate (MFRequestData result)
            {
                try
                {
                    MainStatus mainStatus = new MainStatus(result);
                    status.SetMainStatus(mainStatus);
                    // The stored Boot callback runs only when the response parses; on error, the
                    // popup's action quits the application.
                    if (callback != null) callback();
                }
                catch (ArgumentException exception)
                {
                    PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                    DeviceConsole.Log("-SH-:Exception " + exception);
                }
                catch (Exception exception)
                {
                    PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                    DeviceConsole.Log("-SH-:Exception " + exception);
                }
                Indicator.Stop();
            }, CommunicationUtil.CreateParam(param), true);
        }

        /// <summary>
        /// On timeout, the retry resends the request with the same callback.
        /// </summary>
        private void SendStageRestore(Action callback)
        {
            Indicator.Show();
            Indicator.SetCallback(delegate ()
            {
                Indicator.OpenTimeOutPopup(true, delegate ()
                {   // リトライ
                    SendStageRestore(callback);
                });
            });
            Dictionary<string, object> param = new Dictionary<string, object>
                {
                    { "stageno", UserDataUtil.GetPurchaseStageCount() }
                };
            if (CommonManager.GetInstance().type == ConnectionType.FirstBoot_SendStageRestore)
            {
                CommunicationUtil.isDebug = true;
            }
            CommunicationUtil.StageRestore(delegate (MFRequestData result)
            {
                try
                {
                    StageRestore stageRestore = new StageRestore(result);
                    // 購入したステージ数から計算したマックスクリスタル数をプリファレンスにキャッシュ(タイトルダイアログで使用)
                    // この処理は、over max crystal/over max power 問題バージョンにアップデートしていたユーザーが初回起動で入ってくるので
                    // 多少サーバに負荷がかかられるが根本の対応としてはよいと判断したため。
                    int maxCrystal = 0;
                    if (stageRestore.StageNo > 0)
                    {
                        // For example, StageNo 2 gives 20 * 2 + 5 = 45. With no purchase, the
                        // cached value stays 0.
                        maxCrystal = 20 * stageRestore.StageNo + 5;
                    }
                    PlayerPrefsManager.SetPurchaseStage(maxCrystal);

                    // ステージが解放されていたらここで解放ステージ数分解放する
                    UnlockStage(stageRestore, callback);  // Indicator.Stop()有り
                }
                catch (ArgumentException exception)
                {
                    PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                    DeviceConsole.Log("-SH-:Exception " + exception);
                    Indicator.Stop();
                }
                catch (Exception exception)
                {
                    PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                    DeviceConsole.Log("-SH-:Exception " + exception);
                }
                // Indicator.Stop runs here after both the success path and the error paths.
                Indicator.Stop();
            }, "set", CommunicationUtil.CreateParam(param));
        }

        /// <summary>
        /// ステージ情報をサーバに送信する
        /// </summary>
        /// <param name="start">解放するステージの範囲(自エリアのカレントステージから)</param>
        /// <param name="end">解放するステージの範囲(保存データのカレントステージ)</param>
        private IEnumerator SendStageInfo(int start, int end, Action callback)
        {
            // The indicator is shown once for all stage requests and stopped once after the loop.
            Indicator.Show();
            SaveDataVer1 saveData = new SaveDataVer1();
            DataManager dataMng = UserDataUtil.GetDataManager();
            int addExp = 0;
            int addCrystalPiece = 0;
            // Loads the first-area stage list from local data. It supplies the per-stage data for
            // the experience and rank calculations below.
            string areaKey = dataMng.GetZodiacStageDataKey(false, false, SELECTED_AREA.MOUSE);
            List<StageDataColumn> stageDatas = null;  // 自作した1及び2エリア
            if (dataMng.StageDatas.ContainsKey(areaKey))
            {
                stageDatas = dataMng.StageDatas[areaKey].StageList;
            }
            // Stages are posted one at a time; each iteration waits for its response before
            // sending the next.
            for (int stage = start; stage <= end; ++stage)
            {
                // A timeout restarts the coroutine from the current stage. The restarted run
                // begins its experience and crystal piece totals at zero.
                Indicator.SetCallback(delegate ()
                {
                    Indicator.OpenTimeOutPopup(true, delegate ()
                    {   // リトライ
                        StartCoroutine(SendStageInfo(stage, end, callback));
                    });
                });
                Indicator.ResetTimeOut();
                // The old save data is indexed from zero, so stage N reads entry N - 1.
                int score = saveData.StageDatas[stage - 1].score;
                // A saved score of zero or less is sent as 1.
                if (score <= 0 ) score = 1;

                bool isFinish = false;
                Dictionary<string, object> param = new Dictionary<string, object>
                {
                    { "area", 1 },
                    { "stage", stage },
                    { "score", score },
                    { "freeplay", 0 }
                };
                if (CommonManager.GetInstance().type == ConnectionType.FirstBoot_SendStageInfo)
                {
                    CommunicationUtil.isDebug = true;
                }
                CommunicationUtil.StageInfo(delegate (MFRequestData result)
                    {
                        try
                        {
                            StageInfo stageInfo = new StageInfo(result);
                            // 経験値取得
                            // プレイヤー回数分計算して取得。
                            StageDataColumn stageData = stageDatas[stage - 1];
                            // Experience and crystal pieces add up over every posted stage. The
                            // pieces are those for going from no rank to the rank computed from
                            // the old save.
                            addExp += UserDataUtil.CalcExp(saveData.StageDatas[stage - 1], stageData);
                            int rank = UserDataUtil.CalcStageClearRank(saveData.StageDatas[stage - 1], stageData);
                            // ステージランクで設定されているクリスタルピース数を取得
                            addCrystalPiece += UserDataUtil.CalcGetCrystalPiece(STAGE_RANK.NON, (STAGE_RANK)rank);
                            isFinish = true;
                        }
                        catch (ArgumentException exception)
                        {
                            PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                            DeviceConsole.Log("-SH-:Exception " + exception);
                            Indicator.Stop();
                        }
                        catch (Exception exception)
                        {
                            PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                            DeviceConsole.Log("-SH-:Exception " + exception);
                        }
                    }, "set", CommunicationUtil.CreateParam(param), true);

                // Polls once per frame. After an error isFinish stays false, so the coroutine
                // waits while the error popup's action quits.
                while (!isFinish)
                {
                    yield return new WaitForSeconds(0);
                }
            }

            Indicator.Stop();

            // Posting up to stage 105 marks the area as cleared.
            if (end == 105)
            {
                PlayerPrefsManager.SetClearedArea(true);
            }

            // キャラクター経験値加算
            SendMainStatus(addCrystalPiece, addExp, callback);
        }

        /// <summary>
        /// Free振り分け
        ///  - クリスタルピース獲得
        /// </summary>
        private void SendMainStatus(int addCrystalPiece, int addExp, Action callback)
        {
            // Sends new absolute totals: current level points plus addExp, and current crystal
            // pieces plus addCrystalPiece. It then stores the returned status and shows the
            // completion popup, whose close runs the callback.
            Indicator.Show();
            ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
            DeviceConsole.Log("-SH-:ShopPopup.SendAddCrystal Add experience : " + addExp);
            DeviceConsole.Log("-SH-:ShopPopup.SendAddCrystal Get crystal piece : " + addCrystalPiece);
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "ex_point", status.LevelPoint + addExp },
                { "piece_crystal", status.CrystalPieceCnt + addCrystalPiece },
            };
            if (CommonManager.GetInstance().type == ConnectionType.FirstBoot_SendMainStatus)
            {
                CommunicationUtil.isDebug = true;
            }
            CommunicationUtil.MainStatus(delegate (MFRequestData result)
            {
                try
                {
                    MainStatus mainStatus = new MainStatus(result);
                    status.SetMainStatus(mainStatus);

                    OpenFinishStageRestorePopup(callback);
                }
                catch (ArgumentException exception)
                {
                    PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                    DeviceConsole.Log("-SH-:Exception " + exception);
                }
                catch (Exception exception)
                {
                    PopupUtil.CommunicationError(result, false, delegate () { Application.Quit(); }, Localization.Get("popup_communication_error_body"));
                    DeviceConsole.Log("-SH-:Exception " + exception);
                }
                Indicator.Stop();
            }, CommunicationUtil.CreateParam(param), true);
        }
    }
}
