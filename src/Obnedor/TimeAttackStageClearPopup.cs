/*
 * Shows the result of a cleared time-attack stage, with this run's time, the best time, this score
 * and the total score, and lets the player edit a nickname before submitting. A left-button press
 * first clears the saved continue data. It then either goes straight to the event status send,
 * saves the changed nickname through the main status call first, or shows an error popup when
 * UserDataUtil.InvalidateNickname rejects it. The sends run as a chain: main status (only when the
 * nickname changed), then event status, then ranking, each started from the previous one's success
 * callback. Each step re-runs itself from the indicator's timeout popup. On ranking success a rank
 * popup opens; when it closes, the separate result popup is closed and the scene changes to
 * BlackholeSelect, the same ending OnClose sets up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
  /// <summary>
  /// ステージクリア時に表示するポップアップ
  /// </summary>
  public class TimeAttackStageClearPopup : SimpleTwoButtonPopup
  {
    [SerializeField]
    private UILabel tilesNumLabel;
    [SerializeField]
    private UILabel currentTimeLabel;
    [SerializeField]
    private UILabel bestTimeLabel;
    [SerializeField]
    private UILabel currentScoreLabel;
    [SerializeField]
    private UILabel totalScoreLabel;
    [SerializeField]
    private UIInput nameInput;
    
    /// <summary>
    /// Event identity; its id and type are posted with both the status send and the ranking send.
    /// </summary>
    private Event2Data eventData;
    private int tilesNum;
    /// <summary>
    /// Play time in the server's form. It is posted as-is and only converted for display in Init.
    /// </summary>
    private int time;
    private int score;
    private string playDate;
    
    /// <summary>
    /// Checked at the top of OnClickLeftButton; the invalid-nickname popup and the NG-word error
    /// popup set it back to false when they close.
    /// </summary>
    private bool isPushButton = false;
    private SceneBase sceneManager;
    /// <summary>
    /// The result popup beneath this one, closed together with it just before the scene change.
    /// </summary>
    private SimplePopup resultPopup;
    
    private ShanghaiStatus _shanghaiStatus;
    /// <summary>
    /// Fetched lazily on first use and then reused, so Init, the nickname compare and the rank
    /// lookup all read the same status object.
    /// </summary>
    private ShanghaiStatus ss
    {
      get
      {
        if (_shanghaiStatus == null)
        {
          _shanghaiStatus = UserDataUtil.GetShanghaiStatus();
        }
        return _shanghaiStatus;
      }
    }
    
    /// <summary>
    /// サーバにのせるニックネーム
    /// </summary>
    private string newNickname
    {
      // Read live from the input on each access, so it holds whatever the player typed, not the
      // value set in Init.
      get { return nameInput.value; }
    }
    
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(
      SceneBase sceneManager, 
      Event2Data eventData, 
      int tilesNum, 
      int time, 
      int bestTime,
      int score, 
      int totalScore,
      string playDate,
      SimplePopup resultPopup)
    {
      // Only the values the later sends need are stored; bestTime and totalScore are displayed but
      // not kept.
      this.sceneManager = sceneManager;
      this.eventData = eventData;
      this.tilesNum = tilesNum;
      this.time = time;
      this.score = score;
      this.playDate = playDate;
      this.resultPopup = resultPopup;

      // Times arrive in the server's form and are converted before formatting; bestTime goes
      // through the same two steps.
      currentTimeLabel.text = BlackholeUtil.FormatTimeAttackTime(BlackholeUtil.ConvertTimeAttackPlayTimeFromServer(time));
      bestTimeLabel.text = BlackholeUtil.FormatTimeAttackTime(BlackholeUtil.ConvertTimeAttackPlayTimeFromServer(bestTime));
      currentScoreLabel.text = score.ToString();
      totalScoreLabel.text = totalScore.ToString();
      
      // Prefilled with the saved nickname, so an untouched field compares equal in
      // OnClickLeftButton and the nickname save is skipped.
      nameInput.value = ss.Nickname;
      
      // ローカライズテキスト適用
      PopupUtil.CallOnLocalize(this.gameObject);
      UIWidget_DepthController.SetRootDepth(this.gameObject, 0);
    }
    
    /// <summary>
    /// つづきのタイム＆スコアアタック用jsonを削除
    /// </summary>
    private void DeleteContinueJson()
    {
      // つづきのタイアタ用スコアと時間を削除
      dataManager.ContinueSpeedJson = null;
      // Both the in-memory copy and the stored file are cleared, so neither one still holds the
      // continue data.
      dataManager.DeleteContinueSpeedFile();
    }
    
    public override void OnClose()
    {
      // Closing without submitting also discards the continue data. The scene change is deferred
      // to OnCloseFinish so it runs after the close completes.
      DeleteContinueJson();
      // 閉じた後の処理
      OnCloseFinish = () =>
      {
        resultPopup.OnClose();
        GoToScene();
      };

      base.OnClose();
    }
    
    public override void OnClickLeftButton()
    {
      if (isPushButton)
      {
        return;
      }
      // The continue data is deleted before any send, so it is gone even if a later send fails.
      DeleteContinueJson();
      // Example: saved "abc" and field "abc" sends only the event status; a changed value that
      // InvalidateNickname accepts saves the nickname first; a rejected value opens the error
      // popup.
      if (ss.Nickname.Equals(newNickname))
      {
        // 変更してなければそのまま次へ
        SendEventStatus();
      }
      else if (UserDataUtil.InvalidateNickname(newNickname))
      {
        // ニックネームが有効ならば保存処理へ
        SendMainStatus();
      }
      else
      {
        // 無効なニックネームならポップアップ表示
        OpenNonInputPopup();
      }
    }
    
    /// <summary>
    /// 順位を表示するスコア送信完了ポップアップを表示
    /// </summary>
    private void OpenFinishSendScorePopup(int rankingNumber)
    {
      FinishSendScoreTimeAttackPopup popup = PopupUtil.CreatePopup<FinishSendScoreTimeAttackPopup>(true, true);
      // The direct cast requires sceneManager to be a Speed_ShanghaiSceneManager.
      popup.Init((Speed_ShanghaiSceneManager)sceneManager, eventData, tilesNum, rankingNumber);
      // Leaving the scene waits until the rank popup has closed.
      popup.OnCloseFinish = () =>
      {
        resultPopup.OnClose();
        GoToScene();
      };
    }
    
    /// <summary>
    /// ニックネームが無効な時にポップアップを表示
    /// </summary>
    private void OpenNonInputPopup()
    {
      SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
      popup.Title = Localization.Get("error");
      popup.Body = Localization.Get("popup_non_input_body");
      popup.OnCloseFinish = () =>
      {
        // Re-enables the left button so the player can correct the nickname and press again.
        isPushButton = false;
      };
    }
    
    private void GoToScene()
    {
      // 表には戻らず、ステージセレクトに行く
      commonManager.AddNextSceneParam(NextSceneParamKey.BlackholeSelectShowPopup ,"time_attack", true);
      sceneManager.SceneChange("BlackholeSelect", true, null);
    }
    
    /// <summary>
    /// Main Statusを送信
    /// </summary>
    private void SendMainStatus()
    {
      Indicator.Show();
      // The timeout popup's retry re-runs the whole send from the start, rebuilding the request
      // body.
      Indicator.SetCallback(() =>
      {
        Indicator.OpenTimeOutPopup(true, () =>
        {
          SendMainStatus();
        });
      });
      
      Dictionary<string, object> postBody = new Dictionary<string, object>()
      {
        {"nickname",nameInput.value}
      };
      
      // DEBUG
      if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.GameOverPopup_SendMainStatus)
        CommunicationUtil.isDebug = true;
      
      // An ArgumentException from building or applying the result is handled by response code; any
      // other exception gets an error popup that retries this send.
      CommunicationUtil.MainStatus(delegate(MFRequestData result)
      {
        try
        {
          // パラメータの取得
          MainStatus mainStatus = new MainStatus(result);
          
          // パラメタの代入
          ss.SetMainStatus(mainStatus);
          
          // レスポンスコードが問題なければ次処理へ
          SendEventStatus();
        }
        catch (ArgumentException e)
        {
          DeviceConsole.Log("-SH-:Exception " + e);
          // Reading the response code is wrapped too, so a failure here still ends in a retrying
          // error popup.
          try
          {
            // Code 4180 is not retried: its popup returns to the form and re-enables the button.
            // Every other code retries the nickname send.
            if (result.responseCode == "4180")
            {
              // ニックネームに入力禁止ワードが含まれている
              PopupUtil.CommunicationError(result, false, () =>
              {
                isPushButton = false;
              }, Localization.Get("error_ng_word"));
            }
            else
            {
              // その他のエラー
              PopupUtil.CommunicationError(result, true, () =>
              {
                SendMainStatus();
              });
            }
          }
          catch (Exception e2)
          {
            PopupUtil.CommunicationError(result, true, () =>
            {
              SendMainStatus();
            });
            DeviceConsole.Log("-SH-:Exception " + e2);
          }
        }
        catch (Exception e)
        {
          PopupUtil.CommunicationError(result, true, () =>
          {
            SendMainStatus();
          });
          DeviceConsole.Log("-SH-:Exception " + e);
        }
        // The indicator is stopped after every branch, including those that opened an error popup.
        Indicator.Stop();
      }, 
        CommunicationUtil.CreateParam(postBody),
        true
      );
    }
    
    /// <summary>
    /// Event2 Statusを送信
    /// </summary>
    private void SendEventStatus()
    {
      Indicator.Show();
      Indicator.SetCallback(() =>
      {
        Indicator.OpenTimeOutPopup(true, () =>
        {
          SendEventStatus();
        });
      });
      
      Dictionary<string, object> postBody = new Dictionary<string, object>()
      {
        {"id",eventData.id},
        {"type",eventData.type},
        {"tiles_num", tilesNum},
        {"score",score},
        {"time",time},
        {"date",playDate},
      };
      
      dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(postBody), 
        ()=>{
          // The status for this tile count is read back from the data manager's cache once the
          // send has completed.
          Event2StatusDataTimeAttack statusData = dataManager.EventStatus.GetStatusTimeAttack(tilesNum);
          
          // Uses an as-cast, so a scene of another type just skips the status update.
          Speed_ShanghaiSceneManager tempManager = sceneManager as Speed_ShanghaiSceneManager;

          // シーンのステータスデータを更新
          if(tempManager != null)
          {
            tempManager.StatusData = statusData;
          }

          // スコアアタックとタイムアタックのランキングデータをキャッシュから削除（あとでリクエストが飛ぶように）
          dataManager.EventRanking.DeleteRankingDataTimeAttack(tilesNum, Consts.EVENT_KIND[0], Consts.EVENT_TENSE[0]);
          dataManager.EventRanking.DeleteRankingDataTimeAttack(tilesNum, Consts.EVENT_KIND[1], Consts.EVENT_TENSE[0]);

          SendRankinglist(statusData);
        }, 
        (code)=>{
          // 結果状況的に送信が破棄された場合は次に進める
          if (code == "4184" || code == "4604")
          {
            // For these two codes the submission is treated as finished and the popup closes,
            // which leads through OnClose to the scene change.
            OnClose();
          }
        }, 
        true
      );
    }
    
    /// <summary>
    /// ランキングリストを送信
    /// </summary>
    private void SendRankinglist(Event2StatusDataTimeAttack status)
    {
      Indicator.Show();
      Indicator.SetCallback(() =>
      {
        Indicator.OpenTimeOutPopup(true, () =>
        {
          SendRankinglist(status);
        });
      });
      
      Event2RankingSendParam param = new Event2RankingSendParam();
      param.id            = eventData.id;
      param.type          = eventData.type;
      param.tiles_num     = tilesNum;
      // Asks for EVENT_KIND[0], the same kind whose rank is read on success.
      param.kind          = Consts.EVENT_KIND[0];
      param.tense         = Consts.EVENT_TENSE[0];

      dataManager.SendEvent2Ranking(param, 
        ()=>{
          // Holds the player's rank for this tile count, looked up by member id in the refreshed
          // ranking cache.
          int score = dataManager.EventRanking.GetTimeAttackRank(ss.MemberId, tilesNum, Consts.EVENT_KIND[0], null);
          OpenFinishSendScorePopup(score);
          // base.OnClose skips this class's override, so the continue data is not deleted again
          // and OnCloseFinish is not replaced; the scene change instead waits on the rank popup.
          base.OnClose();
        }, 
        ()=>{
          // On ranking failure this popup closes without opening the rank popup.
          base.OnClose();
        },
        true
      );
    }
  }
}
