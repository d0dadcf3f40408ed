/*
 * Runs the login bonus flow on the stage select screen. Show checks the shared status; if the
 * bonus flag is already set or communication is off it goes straight to Finish, otherwise it
 * requests the bonus from the server behind the shared Indicator. A successful response opens the
 * bonus popup, then optionally the continuous-login popup, then refreshes the main status and
 * calls Finish, which tells the scene the bonus step is done. Failed requests show an error popup
 * whose retry reruns the request. The static helpers map the item type strings "heart",
 * "crystalfree" and "piececrystal" to sprite names, display names and owned counts.
 */
using System;

using UnityEngine;

namespace Obnedor
{
    /// <summary>
    /// ログインボーナスマネージャー
    /// </summary>
    public class LoginBonusManager
    {
        /// <summary>
        /// Uses the same skip test as Show, but instead of requesting the bonus it resets three
        /// stored preference flags, two to false and one to true.
        /// </summary>
        public void Check()
        {
            ShanghaiStatus si = UserDataUtil.GetShanghaiStatus();

            // 回数オーバー or ローカルだったら
            if (si.LoginBonus == true || Renvotor.DebugTool.IS_COMMUNICATION == false)
            {
                Finish();
            }
            else
            {
                Debug.Log("<color=red>LoginBonus</color>");
                PlayerPrefsManager.SetDisableUseCrystalPiecePopupFlg(false);
                PlayerPrefsManager.SetDisableCrystalConfirmFromHint(false);
                PlayerPrefsManager.SetPlayedBlackholeAnimation(true);
            }
        }

        public void Show()
        {
            // ステータス取得
            ShanghaiStatus si = UserDataUtil.GetShanghaiStatus();

            // 回数オーバー or ローカルだったら
            if (si.LoginBonus || Renvotor.DebugTool.IS_COMMUNICATION == false)
            {
                Finish();
            }
            else
            {
                SendMainLoginBonus();
            }
        }

        /// <summary>
        /// Every call adds one Indicator count, and the response callback removes it again with
        /// Indicator.Stop.
        /// </summary>
        private void SendMainLoginBonus()
        {
            Indicator.Show();
            // On timeout the indicator opens a resend popup whose close calls this method again,
            // giving a retry loop until a response arrives.
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () =>
                {
                    SendMainLoginBonus();
                });
            });
            // Sets the timeout back to the 90-second default right after Show.
            Indicator.ResetTimeOut();
            // デバッグ モード時プログレスBarは常時表示
            if( CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.LoginBonusManager_SendMainLoginBonus ){
                // The debug flag is only switched on, and only when the selected debug connection
                // type is this request.
                CommunicationUtil.isDebug = true;
            }
            CommunicationUtil.MainLoginbonus((result) =>
            {
                // Building MainLoginBonus from the result is what decides success; any exception
                // it throws is routed to one of the error branches below.
                try
                {
                    // 通信処理
                    MainLoginBonus mainLoginBonus = new MainLoginBonus(result);
                    OpenLoginBonusPopup(mainLoginBonus);
                }
                // 通信エラー
                catch (ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);

                    // Reading the response code sits in its own try, so a failure there still ends
                    // in the error popup with retry.
                    try
                    {
                        // Response code "2000" gets neither a popup nor a retry; only the log
                        // entry and Indicator.Stop follow, so Finish is not reached.
                        if (result.responseCode == "2000")
                        {
                            // 正規な方法で起動されていないとき。
                            // response_code2000(IBIS解析不可)はここにくるはず
                        }
                        else
                        {
                            // 通信エラー
                            PopupUtil.CommunicationError(result, true, () =>
                            {
                                SendMainLoginBonus();
                            }, string.Empty);
                        }
                    }
                    catch (Exception e2)
                    {
                        // 通信エラー
                        PopupUtil.CommunicationError(result, true, () =>
                        {
                            SendMainLoginBonus();
                        }, string.Empty);
                        DeviceConsole.Log("-SH-:Exception " + e2);
                    }
                }
                // 通信エラー ※"throw new ArgumentException(…)" 以外のエラー
                catch (Exception e)
                {
                    // 通信エラー
                    PopupUtil.CommunicationError(result, true, () =>
                    {
                        SendMainLoginBonus();
                    }, string.Empty);
                    DeviceConsole.Log("-SH-:Exception " + e);
                }

                // Runs after every branch, including the "2000" case, balancing the Show at the
                // top of this method.
                Indicator.Stop();
            });
        }

        private void OpenLoginBonusPopup(MainLoginBonus mainLoginBonus)
        {
            Debug.Log("PopupOpen");
            LoginBonusPopup popup = PopupUtil.CreatePopup<LoginBonusPopup>(true, true);
            popup.MainLoginBonus = mainLoginBonus;
            popup.OnCloseFinish = () =>
            {
                // Any value other than the string "none" counts as a continuous-login reward and
                // adds a second popup before the status refresh.
                if (mainLoginBonus.ContinueItem != "none")
                {
                    OpenContinueLoginBonusPopup(mainLoginBonus);
                }
                else
                {
                    // The status is fetched again before Finish, after the bonus popups have
                    // closed.
                    CommunicationUtil.CallGetMainStatus(() =>
                    {
                        Finish();
                    });
                }
            };
        }

        private void OpenContinueLoginBonusPopup(MainLoginBonus mainLoginBonus)
        {
            ContinueLoginBonusPopup popup = PopupUtil.CreatePopup<ContinueLoginBonusPopup>(true, true);
            popup.MainLoginBonus = mainLoginBonus;
            popup.OnCloseFinish = () =>
            {
                // ステータス取得
                CommunicationUtil.CallGetMainStatus(() =>
                {
                    Finish();
                });
            };
        }

        /// <summary>
        /// Does nothing if no StageSelectVer2SceneManager is found.
        /// </summary>
        private void Finish()
        {
            StageSelectVer2SceneManager scene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
            if (scene != null)
            {
                scene.FinishLoginBonus();
            }
        }

        #region StaticMethod

        /// <summary>
        /// Unknown item types return an empty string.
        /// </summary>
        public static string GetItemSpriteName(string itemType)
        {
            string spriteName = string.Empty;
            switch (itemType)
            {
                case "heart":
                    spriteName = "stage_select_heart";
                    break;
                case "crystalfree":
                    spriteName = "stage_select_crystal_1";
                    break;
                case "piececrystal":
                    spriteName = "stage_select_crystal_2";
                    break;
                default:
                    break;
            }
            return spriteName;
        }

        /// <summary>
        /// Localized name for a known item type; any other type gives an empty string.
        /// </summary>
        public static string GetItemName(string itemType)
        {
            string itemName = string.Empty;
            switch (itemType)
            {
                case "heart":
                    itemName = Localization.Get("stamina");
                    break;
                case "crystalfree":
                    itemName = Localization.Get("crystal");
                    break;
                case "piececrystal":
                    itemName = Localization.Get("crystal_piece");
                    break;
                default:
                    break;
            }
            return itemName;
        }

        /// <summary>
        /// Reads the counts held in the current status; an unknown type gives 0.
        /// </summary>
        public static int GetBeforePossessionCount(string continueItem)
        {
            int possessionCount = 0;
            ShanghaiStatus si = UserDataUtil.GetShanghaiStatus();
            switch (continueItem)
            {
                case "heart":
                    possessionCount = si.StaminaCnt;
                    break;
                case "crystalfree":
                    possessionCount = si.CrystalCnt;
                    break;
                case "piececrystal":
                    possessionCount = si.CrystalPieceCnt;
                    break;
            }
            return possessionCount;
        }

        #endregion
    }
}
