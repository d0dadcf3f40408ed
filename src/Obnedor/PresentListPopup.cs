/*
 * Shows the player's presents as a grid of frames and handles receiving and deleting them. When
 * the popup finishes opening, the list comes either from the server (when the local status has
 * NewList set) or from locally saved data. UpdateView then rebuilds the frames, then the two tool
 * buttons. Receiving one or all presents goes through a server request, and its reply updates the
 * local status before the frames are flagged and the data is rewritten. The isPushButton flag
 * blocks any second action until the follow-up popup closes, and isFinishCommunication keeps the
 * popup from closing before the list is loaded.
 */
namespace Obnedor
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// プレゼント一覧ポップアップ.
    /// </summary>
    public class PresentListPopup : SimplePopup
    {
        // プレゼントフレームプレハブパス
        private const string FRAME_PREFAB_PATH = "Prefabs/UI/ViewParts/PresentListFrame";

        /// <summary>
        /// Parent of the present frames; it is laid out again whenever frames are added or removed.
        /// </summary>
        [SerializeField]
        private UIGrid grid;

        [SerializeField]
        private SimpleButton allReceiveButton;

        [SerializeField]
        private SimpleButton alreadyReceiveDeleteButton;

        private PresentList presentList;

        /// <summary>
        /// One frame per shown present, in the order of presentList.PresentDatas; button state and
        /// removals are computed from this list, not from presentList.
        /// </summary>
        private List<PresentListFrame> lists = new List<PresentListFrame>();

        /// <summary>
        /// Totals captured by OnAllReceivePresent and handed to the all-receive summary popup.
        /// </summary>
        private int getCrystalCount;
        private int getCrystalPieceCount;

        /// <summary>
        /// Stays false until the list has been loaded; OnClose ignores close requests while it is
        /// false.
        /// </summary>
        private bool isFinishCommunication = false;

        /// <summary>
        /// Set when a present, tool or close action starts and cleared by the popup callbacks that
        /// end it, so a second tap cannot start an overlapping request or popup.
        /// </summary>
        private bool isPushButton = false;

        /// <summary>
        /// 開始初期化.
        /// </summary>
        protected override void Start()
        {
            base.Start(); // この行を削除しないでください。
            PopupUtil.CallOnLocalize(gameObject);
            // Both tool buttons start disabled and are enabled only by UpdateToolButton once
            // frames exist.
            allReceiveButton.ChangeEnable(false, false);
            alreadyReceiveDeleteButton.ChangeEnable(false, false);

            // Runs after the opening animation, so loading starts only when the popup is fully
            // shown.
            OnOpenFinish = () =>
            {
                if (Renvotor.DebugTool.IS_COMMUNICATION)
                {
                    ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
                    // With NewList set, SendPresentList fetches the list and clears the flag;
                    // isFinishCommunication is then set when CreateListFrames ends.
                    if (status.NewList)
                    {
                        // プレゼントリスト取得
                        SendPresentList();
                        return;
                    }

                    // Local data needs no request, so closing is allowed right away, before the
                    // frames finish building.
                    isFinishCommunication = true;

                    presentList = new PresentList();
                    presentList.ReadData();

                    StartCoroutine(UpdateView());
                }
                else
                {
                    // Without communication the list is a fresh PresentList with no saved data
                    // read.
                    presentList = new PresentList();
                    StartCoroutine(UpdateView());
                }
            };
        }

        private IEnumerator UpdateView()
        {
            // Existing frames are destroyed first so a rebuild after all-receive does not
            // duplicate entries.
            ClearList();
            yield return StartCoroutine(CreateListFrames());
            // Runs only after every frame exists, since both button checks scan the frame list.
            UpdateToolButton();
        }

        private IEnumerator CreateListFrames()
        {
            foreach (PresentList.PresentData present in presentList.PresentDatas)
            {
                // Frames appear one at a time, 0.1 seconds apart; 5 presents take about half a
                // second.
                yield return new WaitForSeconds(0.1f);

                lists.Add(CreateListFrame(present));
                grid.Reposition();
            }

            // Also the point where the server path first allows closing.
            isFinishCommunication = true;

            yield return null;
        }

        private void UpdateToolButton()
        {
            // Enabled while any frame is still unreceived; with no frames IsAllReceived returns
            // true, so the button is disabled. The delete button is enabled while any frame is
            // already received.
            allReceiveButton.ChangeEnable(!this.IsAllReceived());
            alreadyReceiveDeleteButton.ChangeEnable(this.IsExistsAlreadyReceivePresent());
        }

        /// <summary>
        /// Called after a successful single-receive reply: flags the present, switches its frame to
        /// the received look and saves the list before refreshing the buttons.
        /// </summary>
        private void ReceivePresent(PresentListFrame frame)
        {
            frame.Present.isReceived = 1;
            frame.OnReceiveDisplay();

            presentList.WriteData();

            UpdateToolButton();
        }

        /// <summary>
        /// Returns true for an empty frame list.
        /// </summary>
        private bool IsAllReceived()
        {
            foreach (PresentListFrame list in lists)
            {
                if (list.Present.isReceived == 0)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsExistsAlreadyReceivePresent()
        {
            if (lists == null || lists.Count == 0)
            {
                return false;
            }

            foreach (PresentListFrame list in lists)
            {
                if (list.Present.isReceived == 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes only the first frame whose presentId matches; the stored data is removed by the
        /// caller.
        /// </summary>
        private void RemovePresent(PresentList.PresentData present)
        {
            for (int i = 0; i < lists.Count; i++)
            {
                PresentListFrame list = lists[i];
                if (list.Present.presentId == present.presentId)
                {
                    // The object is destroyed before RemoveAt so the index still points at the
                    // matching frame.
                    Destroy(lists[i].gameObject);
                    lists.RemoveAt(i);
                    break;
                }
            }

            // repositionNow lets the grid lay itself out again on its next update rather than
            // immediately.
            grid.repositionNow = true;

            UpdateToolButton();
        }

        /// <summary>
        /// The totals are read from presentList before any present is flagged; then every frame is
        /// marked received and the list is saved once.
        /// </summary>
        private void OnAllReceivePresent()
        {
            getCrystalCount = presentList.GetTotalCrystalCount();
            getCrystalPieceCount = presentList.GetTotalCrystalPieceCount();

            foreach (PresentListFrame l in lists)
            {
                l.Present.isReceived = 1;
                l.OnReceiveDisplay();
            }

            presentList.WriteData();
        }

        private PresentListFrame CreateListFrame(PresentList.PresentData present)
        {
            // Each frame's button handler is bound to this popup, so taps come back through the
            // isPushButton guard.
            PresentListFrame frame = ShanghaiTools.CreateFromResourcePrefabInParent<PresentListFrame>(FRAME_PREFAB_PATH, grid.gameObject);
            frame.Present = present;
            frame.ButtonEvent = (target) =>
            {
                //２重押し防止
                if (isPushButton)
                {
                    return;
                }
                isPushButton = true;
                // An already received present opens the confirm popup in received mode instead of
                // sending a request.
                if (target.Present.isReceived == 1)
                {
                    this.OpenConfirmPresentPopup(target, true);
                    return;
                }

                SendPresentSinglereceive(target);
            };

            return frame;
        }

        /// <summary>
        /// Unity's Destroy only queues removal, so clearing lists here keeps old frames out of the
        /// button checks straight away.
        /// </summary>
        private void ClearList()
        {
            foreach (PresentListFrame l in lists)
            {
                Destroy(l.gameObject);
            }

            lists.Clear();
        }

        /// <summary>
        /// 閉じる処理.
        /// </summary>
        public override void OnClose()
        {
            //２重押し防止
            if (isPushButton)
            {
                return;
            }
            //誤操作対策
            if (!isFinishCommunication)
            {
                return;
            }
            //２重押し防止
            isPushButton = true;


            // Reached only when no action is running and the list is loaded; the flag set just
            // above keeps frame and tool buttons inert during the close.
            base.OnClose();
        }

        private void OnClickAllReceiveButton()
        {
            //２重押し防止
            if (isPushButton)
            {
                return;
            }
            isPushButton = true;
            // The flag stays set until the summary popup, opened after a successful reply, closes.
            this.SendPresentAllReceive();
        }

        private void OnClickAlreadyReceiveDeleteButton()
        {
            //２重押し防止
            if (isPushButton)
            {
                return;
            }
            isPushButton = true;
            // Cleared by the delete popup's callbacks, whichever way it closes.
            this.OpenAlreadyReceivePresentDeletePopup();
        }

        private void OpenPresentAllReceivePopup()
        {
            ConfirmAllReceivePresentPopup popup = PopupUtil.CreatePopup<ConfirmAllReceivePresentPopup>(true, true);
            popup.GetCrystalCount = getCrystalCount;
            popup.GetCrystalPieceCount = getCrystalPieceCount;
            // Rebuilding on close shows the received state written by OnAllReceivePresent.
            popup.OnCloseFinish = () =>
            {
                StartCoroutine(this.UpdateView());
                isPushButton = false;
            };
        }

        private void OpenAlreadyReceivePresentDeletePopup()
        {
            SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
            popup.Title = Localization.Get("popup_present_already_recieve_delete_title");
            popup.Body = Localization.Get("popup_present_already_recieve_delete_body");
            // Left button confirms deletion.
            popup.OnLeftButtonCloseFinish = () =>
            {
                List<PresentList.PresentData> removeDatas = new List<PresentList.PresentData>();
                // Iterates a snapshot because frames are removed from lists inside the loop.
                PresentListFrame[] copy = lists.ToArray();
                for (int i = 0; i < copy.Length; i++)
                {
                    PresentListFrame list = copy[i];
                    if (list.Present.isReceived == 1)
                    {
                        Destroy(list.gameObject);
                        lists.Remove(list);
                        removeDatas.Add(list.Present);
                        grid.repositionNow = true;
                    }
                }

                // All received entries are removed from the stored data in one call after their
                // frames are gone.
                presentList.Remove(removeDatas);

                isPushButton = false;
                this.UpdateToolButton();
            };

            // Also clears the flag when the popup is dismissed without confirming.
            popup.OnCloseFinish = () => {
                isPushButton = false;
            };
        }

        private void OpenConfirmPresentPopup(PresentListFrame frame, bool isReceived)
        {
            ConfirmPresentPopup popup = PopupUtil.CreatePopup<ConfirmPresentPopup>(true, true);
            popup.IsReceived = isReceived;
            popup.Present = frame.Present;
            // Confirming removes both the frame and the stored entry for this present.
            popup.OnLeftButtonCloseFinish = () =>
            {
                RemovePresent(popup.Present);

                presentList.Remove(popup.Present);

                isPushButton = false;
            };

            popup.OnCloseFinish = () =>
            {
                isPushButton = false;
            };
        }

        /// <summary>
        /// 1.プレゼントリスト要求
        /// </summary>
        private void SendPresentList()
        {
            // On timeout the indicator offers a retry popup that calls this method again from the
            // start.
            Indicator.Show();
            Indicator.SetCallback(() => {
                Indicator.OpenTimeOutPopup(true, () => {
                    this.SendPresentList();
                });
            });

            //開発時のみ使用
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.PresentListPopup_SendPresentList)
            {
                // Switches on debug communication only when the manager's connection type names
                // this call.
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.PresentList(result =>
            {
                try
                {
                    // The reply replaces any list read earlier.
                    presentList = new PresentList(result);

                    // ローカルデータから新規凸通知を削除
                    ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
                    // Cleared so later openings read the locally saved list instead of requesting
                    // it again.
                    status.NewList = false;

                    // 報酬のマージ
                    presentList.Marge();

                    // Saved after the merge, so later local reads get the merged list.
                    presentList.WriteData();

                    StartCoroutine(this.UpdateView());
                }
                catch (System.ArgumentException e)
                {
                    // Any failure while parsing or storing the reply shows a communication error
                    // whose retry resends the request.
                    DeviceConsole.Log("-SH-:Exception " + e);
                    PopupUtil.CommunicationError(result, true, () => this.SendPresentList());
                }
                catch (System.Exception e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);
                    PopupUtil.CommunicationError(result, true, () => this.SendPresentList());
                }

                // Reached after success and after a caught failure, so the indicator is stopped
                // either way.
                Indicator.Stop();
            });
        }

        /// <summary>
        /// 2.プレゼント一括受取り要求
        /// </summary>
        private void SendPresentAllReceive()
        {
            Indicator.Show();
            Indicator.SetCallback(() => {
                Indicator.OpenTimeOutPopup(true, () => {
                    this.SendPresentAllReceive();
                });
            });

            //開発時のみ使用
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.PresentListPopup_SendPresentAllReceive)
            {
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.PresentAllreceive(result =>
            {
                try
                {
                    // The reply is parsed into the player's status and applied locally before the
                    // presents are flagged received.
                    MainStatus status = new MainStatus(result);

                    ShanghaiStatus localStatus = UserDataUtil.GetShanghaiStatus();
                    localStatus.SetMainStatus(status);

                    this.OnAllReceivePresent();
                    // Opened after OnAllReceivePresent because it reads the totals that method
                    // stores.
                    this.OpenPresentAllReceivePopup();
                }
                catch (System.ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);
                    PopupUtil.CommunicationError(result, true, () => this.SendPresentAllReceive());
                }
                catch (System.Exception e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);
                    PopupUtil.CommunicationError(result, true, () => this.SendPresentAllReceive());
                }

                Indicator.Stop();
            });
        }

        /// <summary>
        /// 3.プレゼント個別受取り要求
        /// </summary>
        /// <param name="frame">Present frame.</param>
        private void SendPresentSinglereceive(PresentListFrame frame)
        {
            Indicator.Show();
            Indicator.SetCallback(() => {
                Indicator.OpenTimeOutPopup(true, () => {
                    this.SendPresentSinglereceive(frame);
                });
            });
            // プレゼントID
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "present_id", frame.Present.presentId }
            };

            //開発時のみ使用
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.PresentListPopup_SendPresentSinglereceive)
            {
                CommunicationUtil.isDebug = true;
            }

            CommunicationUtil.PresentSinglereceive(result =>
            {
                try
                {
                    MainStatus status = new MainStatus(result);
                    if (status == null)
                    {
                        PopupUtil.CommunicationError(result, true, () => this.SendPresentSinglereceive(frame));
                        return;
                    }

                    ShanghaiStatus localStatus = UserDataUtil.GetShanghaiStatus();
                    localStatus.SetMainStatus(status);

                    // Local flagging and saving happen only after the reply's status is applied;
                    // the confirm popup then opens in not-received mode.
                    this.ReceivePresent(frame);
                    this.OpenConfirmPresentPopup(frame, false);
                }
                catch (System.ArgumentException e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);
                    PopupUtil.CommunicationError(result, true, () => this.SendPresentSinglereceive(frame));
                }
                catch (System.Exception e)
                {
                    DeviceConsole.Log("-SH-:Exception " + e);
                    PopupUtil.CommunicationError(result, true, () => this.SendPresentSinglereceive(frame));
                }

                Indicator.Stop();

            }, param);
        }
    }
}
