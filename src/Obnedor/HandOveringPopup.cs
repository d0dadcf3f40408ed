/*
 * Shows the hand-over code and, when closed, checks the account's main status with the server
 * before the window really closes. If the member returned by the server differs from the locally
 * stored member id, ResetGameData applies the server status and wipes local progress and continue
 * files. It then shows a completion popup that leads to the Logo scene. If the ids match, the
 * pending hand-over code is cleared and the window simply closes. Timeouts and exceptions offer a
 * retry of the status request.
 */
using UnityEngine;
using Renvotor;

namespace Obnedor
{
    public class HandOveringPopup : SimplePopup
    {
        [SerializeField]
        UILabel handOverCodeLabel;

        public string HandOverCode
        {
            set
            {
                // The label text is applied in OnOpenFinish rather than at once, and setting the
                // property again before then replaces the pending text.
                OnOpenFinish = () =>
                {
                    handOverCodeLabel.text = value;
                };
            }
        }

        /// <summary>
        /// Closing is overridden so that base.OnClose runs only from the status reply handler,
        /// never directly from the close request.
        /// </summary>
        public override void OnClose()
        {
            SendMainStatus();
        }

        void SendMainStatus()
        {
            Indicator.Show();
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () =>
                {
                    this.SendMainStatus();
                });
            });
                
            if(CommonManager.GetInstance().type == DebugTool.ConnectionType.HandOveringPopup_SendMainStatus)
            {
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.MainStatus((result) =>
            {
                try
                {
                    MainStatus MainStatus = new MainStatus(result);

                    if (MainStatus == null)
                    {
                        PopupUtil.CommunicationError(result, true, () =>
                        {
                            this.SendMainStatus();
                        });  
                        return;
                    }

                    ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
                    // A mismatch between the local member id and the server's triggers the full
                    // reset, while a match only clears the stored hand-over code.
                    if (shanghaiStatus.MemberId != MainStatus.Member)
                    {
                        ResetGameData(MainStatus);
                    }
                    else
                    {
                        PlayerPrefsManager.SetExecuteHandoverCode(string.Empty);

                        base.OnClose();
                    }
                }
                catch (System.ArgumentException e)
                {
                    PopupUtil.CommunicationError(result, true, () =>
                    {
                        this.SendMainStatus();
                    });

                    DeviceConsole.Log("-SH-:Exception " + e);
                }
                catch (System.Exception e)
                {
                    PopupUtil.CommunicationError(result, true, () =>
                    {
                        this.SendMainStatus();
                    });

                    DeviceConsole.Log("-SH-:Exception " + e);
                }
                Indicator.Stop();
            }, null, true);
        }

        void ResetGameData(MainStatus mainStatus)
        {
            // All reset work is deferred into OnCloseFinish and runs after the window has closed,
            // which base.OnClose below triggers.
            OnCloseFinish = () =>
            {
                ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
                shanghaiStatus.SetMainStatus(mainStatus);
                // Both area selections go back to MOUSE and the current stage is cleared, so no
                // in-progress stage from the old data remains.
                shanghaiStatus.CurrentArea = shanghaiStatus.CurrentAreaHard = SELECTED_AREA.MOUSE;
                shanghaiStatus.StageDataSync = false;
                shanghaiStatus.ClearCurrentStage();

                PlayerPrefsManager.InitializeForHandOver();
                dataManager.DeleteContinueFile();
                dataManager.DeleteContinueHardFile();
                dataManager.DeleteContinueBHFile();
                dataManager.DeleteContinueSpeedFile();

                dataManager.InitStageDataForHandOver();
                dataManager.InitEventDataForHandOver();
                dataManager.InitFriendInfoForHandOver();

                // Closing this completion popup reinitialises the title menu when one exists and
                // then changes to the Logo scene; each step is skipped if its object is not found.
                SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
                popup.Title = Localization.Get("popup_complete_hand_over_title");
                popup.Body = Localization.Get("popup_complete_hand_over_body3");
                popup.OnCloseFinish = () =>
                {
                    TitleMainMenuManager titleMainMenuManager = ShanghaiTools.FindObject<TitleMainMenuManager>();
                    if (titleMainMenuManager != null)
                    {
                        titleMainMenuManager.InitializeForHandOver();
                    }
                    SceneBase sceneBase = ShanghaiTools.FindObject<SceneBase>();
                    if(sceneBase != null)
                    {
                        sceneBase.SceneChange("Logo", true);
                    }
                };
            };

            base.OnClose();
        }
    }
}
