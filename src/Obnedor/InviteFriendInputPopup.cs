/*
 * Shows the player's own invite code and invite count, and sends a friend's entered invite code to
 * the server. The reply is parsed into MainStatus and then judged by FinishMainInvite. On success
 * this popup closes and a completion popup appears whose close reopens a fresh input popup; on
 * failure it closes and shows an error that reopens it. Parse failures with certain response codes
 * show an error without a retry callback, while other exceptions and timeouts offer a retry of the
 * send. The same status object is carried into each reopened popup.
 */
using Renvotor;
using UnityEngine;

namespace Obnedor
{
    [RequireComponent(typeof(UIWindow))]
    public class InviteFriendInputPopup : SimpleTwoButtonPopup
    {
        [SerializeField]
        private UIInput inviteCodeInput;
        [SerializeField]
        private UILabel myInviteCodeLabel;
        [SerializeField]
        private UILabel inviteCountLabel;
        [SerializeField]
        private UILabel inviteCodeInputBackLabel;

        private ShanghaiStatus shanghaiStatus;

        public ShanghaiStatus ShanghaiStatus
        {
            get
            {
                return shanghaiStatus;
            }
            set
            {
                // The value is stored and the labels are drawn only once the window finishes
                // opening, so until then the getter returns the old value, which is null for a new
                // popup.
                OnOpenFinish = () =>
                {
                    shanghaiStatus = value;
                    UpdateView();
                };
            }
        }

        void UpdateView()
        {
            // The own-code label keeps its existing text when the status has no invite code.
            if (!string.IsNullOrEmpty(ShanghaiStatus.InviteCode))
            {
                myInviteCodeLabel.text = ShanghaiStatus.InviteCode;
            }
            inviteCountLabel.text = string.Format(Localization.Get("your_invite_count"), ShanghaiStatus.InvitedCount);
        }

        void DisableInviteCodeInput()
        {
            BoxCollider col = inviteCodeInput.GetComponent<BoxCollider>();
            col.enabled = false;
        }

        void FinishMainInvite(MFRequestData requestData)
        {
            // Success needs both an accepted error type (None or ResourceVersion) and response
            // code "2000"; every other combination goes to the failure path.
            if ((requestData.errorType == MFRequestErrorType.None || requestData.errorType == MFRequestErrorType.ResourceVersion))
            {
                if (requestData.responseCode != "2000")
                {
                    FailureCommunication(requestData);
                }
                else
                {
                    SuccessCommunication();
                }

            }
            else
            {
                FailureCommunication(requestData);
            }
        }

        void SuccessCommunication()
        {
            OnCloseFinish = () =>
            {
                OpenFriendInviteCodePopup();
            };

            OnClose();
        }

        void FailureCommunication(MFRequestData requestData)
        {
            // The error is shown only after this window has closed, and its callback reopens a new
            // input popup that carries the same status.
            OnCloseFinish = () =>
            {
                PopupUtil.CommunicationError(requestData, false, () =>
                {
                    OpenInviteFriendInputPopup();
                });
            };

            OnClose();
        }

        void OpenInviteFriendInputPopup()
        {
            InviteFriendInputPopup popup = PopupUtil.CreatePopup<InviteFriendInputPopup>(true, true);
            popup.ShanghaiStatus = ShanghaiStatus;
        }

        void OnClickDecideInviteCodeButton()
        {
            if (!DebugTool.IS_COMMUNICATION)
            {
                return;
            }

            SendMainInvite();
        }

        void SendMainInvite()
        {
            Indicator.Show();
                        
            Indicator.SetCallback(() =>
            {
                Indicator.OpenTimeOutPopup(true, () =>
                {
                    this.SendMainInvite();
                });
            });
            
            if (CommonManager.GetInstance().type == DebugTool.ConnectionType.InviteFriendInputPopup_SendMainInvite)
            {
                CommunicationUtil.isDebug = true;
            }
            
            // The input field is read on each send, so a retry sends whatever text it holds at
            // that moment.
            CommunicationUtil.MainInvite(inviteCodeInput.value, (result) =>
            {
                try
                {
                    MainStatus MainStatus = new MainStatus(result);
                    FinishMainInvite(result);
                }
                catch (System.ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);

                    // If parsing threw, the response code decides what happens. Codes 4121, 4122
                    // and 4124 show an error without the retry callback, and other codes show one
                    // that re-sends. An exception while doing this falls back to the retrying
                    // form.
                    try
                    {
                        if (result.responseCode == "4121" ||
                            result.responseCode == "4122" ||
                            result.responseCode == "4124")
                        {
                            PopupUtil.CommunicationError(result, false);
                        }
                        else
                        {
                            PopupUtil.CommunicationError(result, true, () =>
                            {
                                this.SendMainInvite();
                            });
                        }
                    }
                    catch (System.Exception ex)
                    {
                        PopupUtil.CommunicationError(result, true, () =>
                        {
                            this.SendMainInvite();
                        });
                        DeviceConsole.Log("-SH-:Exception " + ex);
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception other than ArgumentException goes straight to the retrying
                    // error popup.
                    PopupUtil.CommunicationError(result, true, () =>
                    {
                        this.SendMainInvite();
                    });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }
                Indicator.Stop();
            });

        }

        void OnClickLineButton()
        {
            OpenWebPage.Line();
        }

        void OnClickTwitterButton()
        {
            OpenWebPage.Twitter();
        }

        void OnClickHelpButton()
        {
            CommonManager commonManager = CommonManager.GetInstance();
            // Help opens directly when communication is off or an inquiry code is cached;
            // otherwise the inquiry code is requested from the server instead.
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

        void OpenFriendInviteCodePopup()
        {
            // Closing this completion popup reopens the input popup, which gets its fields from
            // the ShanghaiStatus passed along by OpenInviteFriendInputPopup.
            SimplePopup inviteCompPopup = PopupUtil.CreatePopup<SimplePopup>(true, true);
            inviteCompPopup.Title = Localization.Get("popup_invite_comp_title");
            inviteCompPopup.Body = Localization.Get("popup_invite_comp_body");
            inviteCompPopup.OnCloseFinish = () =>
            {
                OpenInviteFriendInputPopup();
            };
        }
    }
}
