/*
 * Lets the player ask the server for a hand-over code, or type a code and go on to a confirmation
 * popup. The request path shows a busy indicator and parses the reply into a HandoverCode. It
 * stores that code in player prefs and, once this window has closed, changes to the Title scene.
 * Timeouts and exceptions offer a retry that re-runs the whole request.
 */
using Renvotor;
using UnityEngine;

namespace Obnedor
{
    [RequireComponent(typeof(UIWindow))]
    public class HandOverPopup : SimpleTwoButtonPopup
    {
        [SerializeField]
        UIInput handOverCodeInput;

        void OnClickStartHandOverButton()
        {
            if (!DebugTool.IS_COMMUNICATION)
            {
                return;
            }

            SendHandoverCode();
        }

        void SendHandoverCode()
        {
            Indicator.Show();
            // The timeout popup's retry calls this method again, which shows the indicator again
            // and re-sends the request.
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () =>
                {
                    this.SendHandoverCode();
                });
            });
                
            // CommunicationUtil.isDebug is set only when the configured debug connection type
            // names this request.
            if(CommonManager.GetInstance().type == DebugTool.ConnectionType.HandOverPopup_SendHandoverCode)
            {
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.HandoverCode((result) =>
            {
                try
                {
                    HandoverCode handoverCode = new HandoverCode(result);

                    PlayerPrefsManager.SetExecuteHandoverCode(handoverCode.Code);

                    // This is assigned before OnClose so the scene change runs after the close has
                    // finished, not while the window is still open.
                    OnCloseFinish = () =>
                    {
                        ShanghaiTools.FindObject<SceneBase>().SceneChange("Title", true);
                    };
                    OnClose();
                }
                catch (System.ArgumentException e)
                {
                    // Both catch blocks do the same thing: they show an error built from the
                    // reply, offer a retry, and log the exception.
                    PopupUtil.CommunicationError(result, true, () =>
                    {
                        this.SendHandoverCode();
                    });

                    DeviceConsole.Log("-SH-:Exception " + e);
                }
                catch (System.Exception e)
                {
                    PopupUtil.CommunicationError(result, true, () =>
                    {
                        this.SendHandoverCode();
                    });

                    DeviceConsole.Log("-SH-:Exception " + e);
                }
                Indicator.Stop();
            });
        }

        void OpenConfirmHandOverPopup()
        {
            ConfirmHandOverPopup popup = PopupUtil.CreatePopup<ConfirmHandOverPopup>(true, true);
            popup.HandOverCode = handOverCodeInput.value;
        }

        void OnClickRegistHandOverButton()
        {
            OnCloseFinish = () =>
            {
                OpenConfirmHandOverPopup();
            };
            OnClose();
        }

        void OnClickHelpButton()
        {
            CommonManager commonManager = CommonManager.GetInstance();
            // Help opens directly when communication is off or an inquiry code is already cached;
            // otherwise the server is asked for an inquiry code and no page is opened here.
            if (!DebugTool.IS_COMMUNICATION ||
                !string.IsNullOrEmpty(commonManager.UserInquiryCode))
            {
                OpenWebPage.Help(commonManager.UserInquiryCode);
            }
            else
            {
                CommunicationUtil.SendUserInquirycode();
            }
        }
    }
}
