/*
 * Shows the result popup after a play: the current daily rank, a wait time that is read again
 * every frame, and the crystal count. The left button spends one crystal to cut the wait, or opens
 * the shop when the player has no crystals. Spending chains two requests in order: an event status
 * request with short_time, then a main status request with crystal_decrease. Only after both
 * succeed does the popup close, reset the game scene and open the prefecture popup. isPushButton
 * blocks further input until a child popup closes or the popup itself closes. Closing normally
 * leads to the StageSelectVer2 scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Obnedor {
  public class FinishSendScorePopup : SimpleTwoButtonPopup {

    [SerializeField]
    private UILabel rankingLabel;
    [SerializeField]
    private UILabel timeLabelJp;
    [SerializeField]
    private UILabel timeLabelUs;
    [SerializeField]
    private CrystalView crystalView;

    /// <summary>
    /// Input gate shared by the left button, OnClose and the child popups' close callbacks. It is
    /// set on the first press and cleared only when a child popup finishes closing, so after
    /// OnClose it stays set.
    /// </summary>
    private bool isPushButton = false;

    #region property
    public EventList.EventData EventData { get; set; }

    public int PlayWaitTime { get; set; }

    public int RankingNumber { get; set; }
    #endregion

    protected override void Start() {
      base.Start();
      UpdateView();
    }

    /// <summary>
    /// Runs every frame because the wait time string in CommonManager keeps changing.
    /// </summary>
    void Update() {
      SetTime();
    }
    
    void UpdateView() {
      SetBody();
      SetTime();
      var ss = UserDataUtil.GetShanghaiStatus();
      this.crystalView.CrystalCount = ss.CrystalCnt;
    }
    
    void SetBody() {
      // Example: RankingNumber 12 is formatted into ranking_1 as "12". Zero or a negative rank
      // replaces that text with out_range.
      var rankingText = string.Format(Localization.Get("ranking_1"), RankingNumber.ToString());
      if (RankingNumber <= 0) {
        rankingText = Localization.Get("out_range");
      }
      rankingLabel.text = string.Format("{0} : {1}", Localization.Get("daily_current"), rankingText);
    }
    
    void SetTime() {
      var commonManager = CommonManager.GetInstance();
      timeLabelJp.gameObject.SetActive(true);
      // The string is shown as CommonManager supplies it, with no formatting here.
      timeLabelJp.text = commonManager.BlackholePlayWaitTime;
    }

    /// <summary>
    /// 左ボタンを押したときの処理.
    /// </summary>
    public override void OnClickLeftButton() {
      // Ignores repeat taps while a confirmation or shop popup is open.
      if (isPushButton) { return; }
      isPushButton = true;

      // 所持しているクリスタルが1つ以上なら、確認ポップアップを表示.
      if (CanShortTime()) {

        OpenConfirmShortTimePopup();

      } else {
        
        // ショップポップアップを開く.
        OpenShopPopup();

      }

    }

     void OnClickRankingButton() {
       OpenRankingPopup();
    }

    /// <summary>
    /// 待ち時間の短縮ができるかチェックする.
    /// </summary>
    bool CanShortTime() {
      var ss = UserDataUtil.GetShanghaiStatus();
      // Any positive count is enough, because each shortening spends exactly one crystal
      // (crystal_decrease 1 in SendMainStatus).
      return ss.CrystalCnt > 0;
    }

    #region override
    public override void OnClose() {
      if (isPushButton) { return; }
      isPushButton = true;
      
      // Assigned before base.OnClose so that the scene change runs only once the close has
      // finished.
      this.OnCloseFinish = delegate {
        var sceneBase = ShanghaiTools.FindObject<SceneBase>();
        sceneBase.SceneChange("StageSelectVer2", true);
      };
      base.OnClose();
    }
    #endregion // override
    
    /// <summary>
    /// 挑戦確認ポップアップを開く.
    /// </summary>
    void OpenConfirmShortTimePopup() {
      var popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
      popup.Title = Localization.Get("popup_confirm_short_time_title");
      popup.Body = Localization.Get("popup_confirm_short_time_body");
      // Only the confirm (left) button starts the requests. The gate is reset whenever the
      // confirmation finishes closing, whichever button was used.
      popup.OnLeftButtonCloseFinish = delegate {
        SendEventStatus();
      };
      popup.OnCloseFinish = delegate {
        isPushButton = false;
      };
    }

    /// <summary>
    /// 県選択ポップアップを開く。
    /// </summary>
    void OpenPrefecturePopup() {
      var gameSceneManager = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();
      var popup = PopupUtil.CreatePopup<PrefecturePopup>();
      // The prefecture popup gets the scene manager together with its current Round.
      popup.Init(gameSceneManager, gameSceneManager.Round);
    }

    /// <summary>
    /// ランキングポップアップを開く。
    /// </summary>
    void OpenRankingPopup() {
      var popup = PopupUtil.CreatePopup<RankingPopup>();
      popup.EventData = this.EventData;
      popup.OnCloseFinish = () => {
        isPushButton = false;
      };
    }

    /// <summary>
    /// ショップポップアップを開く.
    /// </summary>
    void OpenShopPopup() {
      var popup = PopupUtil.CreatePopup<ShopPopup>();
      popup.IsSameClose = true;
      // Refreshes the crystal count on return, so crystals bought in the shop show here and the
      // left button can use them on the next tap.
      popup.OnCloseFinish = delegate {
        isPushButton = false;
        
        // 表示を更新する.
        UpdateView();
        popup.UpdateStageSelectStatusView();
      };
    }
    
    private void StopEventWaitTime() {
      var commonManager = CommonManager.GetInstance();
      commonManager.StopBlackholePlayWaitTimer();
    }
    
    /// <summary>
    /// イベントのステータスを送信.
    /// </summary>
    private void SendEventStatus() {
      Indicator.Show();
      // On timeout the indicator opens a timeout popup whose retry starts this whole request
      // again.
      Indicator.SetCallback(() => {
        // タイムアウトポップアップを開く.
        Indicator.OpenTimeOutPopup(true, () => {
          SendEventStatus();
        });
      });

      var param = new Dictionary<string, object> {
        { "id", EventData.id },
        { "short_time", 1 },
      };

      // When the debug tool's connection type names this call, CommunicationUtil.isDebug is set
      // before the request is sent.
      if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.FinishSendScorePopup_SendEventStatus) {
        CommunicationUtil.isDebug = true;
      }
      CommunicationUtil.EventStatus((result) => {
        try {
          // The EventStatus constructor is how the response is validated. An ArgumentException
          // from it is handled as a server error below.
          var es = new EventStatus(result);

          StopEventWaitTime();
          // The crystal is deducted only after the event accepts the shortening and the wait timer
          // is stopped.
          SendMainStatus();
        } catch (ArgumentException e) {
          
          DeviceConsole.Log("-SH-:Exception " + e.ToString());
          try {
            // イベント期間外ならタイトルへ戻る
            if (result.responseCode == "4184") {
              OnCloseFinish = delegate {
                PopupUtil.CommunicationError(result, false, delegate {
                  var sceneBase = ShanghaiTools.FindObject<SceneBase>();
                  sceneBase.SceneChange("Title", true);
                  }, Localization.Get("error_event_period"));
              };
              base.OnClose();
            } else {
              // Any other error code offers a retry of this event status request.
              PopupUtil.CommunicationError(result, true, delegate {
                SendEventStatus();
              });
            }
          } catch(Exception ee){
            PopupUtil.CommunicationError(result, true, delegate {
              SendEventStatus();
            });
            DeviceConsole.Log("-SH-:Exception " + ee.ToString());
          }
        } catch (Exception e) {
          PopupUtil.CommunicationError(result, true, delegate {
            SendEventStatus();
          });
          DeviceConsole.Log("-SH-:Exception " + e.ToString());
          }

        // Reached after every outcome, because each exception is caught above.
        Indicator.Stop();
      }, "set", CommunicationUtil.CreateParam(param));
    }
    
    /// <summary>
    /// The second step of shortening: it reports the spent crystal and stores the returned main
    /// status locally.
    /// </summary>
    private void SendMainStatus() {
      Indicator.Show();
      var param = new Dictionary<string, object> {
        { "crystal_decrease", 1 },
      };

      if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.FinishSendScorePopup_SendMainStatus) {
        CommunicationUtil.isDebug = true;
      }
      CommunicationUtil.MainStatus((result) => {
        try {
          var ms = new MainStatus(result);
          var ss = UserDataUtil.GetShanghaiStatus();
          ss.SetMainStatus(ms);

          // Closing through base.OnClose skips the StageSelectVer2 scene change. Instead the game
          // scene parameters are reset and the prefecture popup opens after the close finishes.
          OnCloseFinish = delegate {
            var gameScene = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();
            gameScene.ResetParam();
            OpenPrefecturePopup();
          };
          base.OnClose();

        } catch (ArgumentException e) {
          // Failures here retry only this main status request. The event status request has
          // already succeeded and is not sent again.
          PopupUtil.CommunicationError(result, true, delegate {
            SendMainStatus();
          });
          DeviceConsole.Log("-SH-:Exception " + e.ToString());
        } catch (Exception e) {
          PopupUtil.CommunicationError(result, true, delegate {
            SendMainStatus();
          });
          DeviceConsole.Log("-SH-:Exception " + e.ToString());
          }

        Indicator.Stop();
      }, CommunicationUtil.CreateParam(param), true);
    }
  }
}
