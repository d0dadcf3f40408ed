/*
 * Plays the time-attack clear presentation while sending the result to the server in the
 * background, then opens the reward popup when the player taps. The presentation shakes the scene
 * object and shows the rank, plus a new-record mark when it applies. Init adds the earned crystal
 * pieces to the local status, keeping the previous count, and starts the chain at once: event
 * status, then ranking, then main status. Taps on the display are ignored until the animation has
 * called OnAnimationFinished and the main status send has succeeded. Failed steps retry
 * themselves. The event status step moves on to ranking instead when the server returns either of
 * two codes.
 */
using static Renvotor.DebugTool;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
  public class TimeAttackStageClearResultPopup : SimplePopup
  {
    [SerializeField]
    private BoxCollider displayCollider;

    [SerializeField]
    private UILabel currentTimeLabel;

    [SerializeField]
    private UILabel bestTimeLabel;

    [SerializeField]
    private UILabel currentScoreLabel;

    [SerializeField]
    private UILabel totalScoreLabel;

    [SerializeField]
    private TweenAlpha[] tailParts;

    [SerializeField]
    private ParticleSystem[] fallParticles;

    [SerializeField]
    private GameObject labelsParent;

    [SerializeField]
    private GameObject rank;
    
    [SerializeField]
    private GameObject newRecord;

    private Speed_ShanghaiSceneManager sceneManager;
      
    private Event2Data eventData;
    private int tilesNum;
    private int time;
    private int bestTime;
    private int score;
    private int totalScore;
    private string playDate;
    
    /// <summary>
    /// Piece count before this run's reward. It is passed to the reward popup together with the
    /// updated count.
    /// </summary>
    private int beforeCrystal;
    
    /// <summary>
    /// Set by the ranking send; it stays 0 until then.
    /// </summary>
    private int ranking;
    private bool isNewRecord;

    /// <summary>
    /// Both this and isFinishedSendMessage must be true before a tap opens the reward popup. This
    /// one comes from the animation; the other comes from the final send.
    /// </summary>
    private bool allowShowSendDialog = false;
    private bool isFinishedSendMessage = false;

    /// <summary>
    /// Multiplier for every shake offset; set in Init.
    /// </summary>
    private float shakePower;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(
      Speed_ShanghaiSceneManager sceneManager, 
      Event2Data eventData, 
      int tilesNum, 
      int time, 
      int bestTime,
      int score, 
      int totalScore,
      string playDate,
      STAGE_RANK rank,
      bool isNewRecord,
      int crystal
      )
    {
      this.sceneManager = sceneManager;
      this.eventData = eventData;
      this.tilesNum = tilesNum;
      this.time = time;
      this.bestTime = bestTime;
      this.score = score;
      this.totalScore = totalScore;
      this.playDate = playDate;
      ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
      // 加算前のかけらの所持数を保持
      beforeCrystal = ss.CrystalPieceCnt;
      ss.CrystalPieceCnt += crystal;
      this.isNewRecord = isNewRecord;

        
      currentTimeLabel.text = BlackholeUtil.FormatTimeAttackTime(BlackholeUtil.ConvertTimeAttackPlayTimeFromServer(time));
      bestTimeLabel.text = BlackholeUtil.FormatTimeAttackTime(BlackholeUtil.ConvertTimeAttackPlayTimeFromServer(bestTime));
      currentScoreLabel.text = score.ToString();
      totalScoreLabel.text = totalScore.ToString();

      // 1 in 3D view and 50 otherwise, so in 2D the small shake's (0.1, 0.5, 0) becomes (5, 25,
      // 0).
      shakePower = OptionManager.Instance.Is3dView ? 1 : 50;

      // The labels stay hidden until OnFireBallMoved shows them.
      labelsParent.SetActive(false);
      allowShowSendDialog = false;
      SetRank(rank);
      StartCoroutine(Shake());
      commonManager.popupRoot.isVeilActive = false;
      // The send chain starts right away and runs alongside the shake coroutine and the animation.
      SendEventStatus();
    }
    
    /// <summary>
    /// The three shakes fire at 1.2 s, 1.4 s and 1.7 s after Init.
    /// </summary>
    private IEnumerator Shake()
    {
      yield return new WaitForSeconds(1.2f);
      SmallShake();
      yield return new WaitForSeconds(0.2f);
      BigShake();
      yield return new WaitForSeconds(0.3f);
      AfterShake();
    }

    public void OnFireBallMoved()
    {
      for (int i = 0; i < tailParts.Length; i++)
      {
        tailParts[i].style = UITweener.Style.Once;
        // A per-iteration copy of i is captured so each callback destroys its own tail part.
        int index = i;// C#的匿名函式取i有問題
        tailParts[i].AddOnFinished(new EventDelegate.Callback(() =>
        {
          Destroy(tailParts[index].gameObject);
        }));
      }
      labelsParent.SetActive(true);
    }

    public void OnAnimationFinished()
    {
      allowShowSendDialog = true;
    }

    public void SmallShake()
    {
      Debug.Log("small");
      GameObject shakedObject = sceneManager.GetShakedObject();
      // Each shake creates a new ObjectShake on the scene's shake target. The three shakes differ
      // in duration, count, offset, direction and decrement multiplier.
      ObjectShake objectShake = ObjectShake.CreateObjectShake(shakedObject);
      objectShake.Shake(0.35f, 1, new Vector3(0.1f, 0.5f, 0) * shakePower, true, Wiggler.Dir.Foward);
    }

    public void BigShake()
    {
      GameObject shakedObject = sceneManager.GetShakedObject();
      ObjectShake objectShake = ObjectShake.CreateObjectShake(shakedObject);
      objectShake.Shake(0.35f, 2, new Vector3(0.1f, 1.2f, 0) * shakePower, true, Wiggler.Dir.Back);
      objectShake.SetDecrementMultiplier(0.5f);
    }

    public void AfterShake()
    {
      GameObject shakedObject = sceneManager.GetShakedObject();
      ObjectShake objectShake = ObjectShake.CreateObjectShake(shakedObject);
      objectShake.Shake(0.2f, 2, new Vector3(0.03f, 0.3f, 0) * shakePower, true, Wiggler.Dir.Foward);
      objectShake.SetDecrementMultiplier(0.3f);
    }

    public void OnClickDisplay()
    {
      if (!allowShowSendDialog || !isFinishedSendMessage)
      {
        return;
      }

      // Cleared so that repeated taps open only one reward popup.
      allowShowSendDialog = false;
      
      var status = UserDataUtil.GetShanghaiStatus();
      
      TimeAttackRewardPopup popup = PopupUtil.CreatePopup<TimeAttackRewardPopup>(true, true);
      // OnClose is handed over so the reward popup can close this one; the count passed is the
      // total after the reward was added.
      popup.Init(sceneManager, eventData, tilesNum, ranking, bestTime, totalScore, beforeCrystal, status.CrystalPieceCnt, OnClose);
    }

    private void SetRank(STAGE_RANK _rank)
    {
      // Expects a child named "RankView" carrying a UILabel.
      UILabel rankLabel = rank.transform.FindChild("RankView").GetComponent<UILabel>();
      rankLabel.text = StageDataUtil.GetRankString(_rank);
    }

    /// <summary>
    /// アニメーション後にランクを表示する
    /// </summary>
    public void ShowRank()
    {
      rank.SetActive(true);
    }

    public void ShowNewRecord()
    {
      if (isNewRecord)
      {
        newRecord.SetActive(true);
      }
    }
    
    #region 通信処理
    /// <summary>
    /// Event2 Statusを送信
    /// </summary>
    private void SendEventStatus()
    {
      Indicator.SetCallback(() =>
      {
        Indicator.OpenTimeOutPopup(true, () =>
        {
          SendEventStatus();
        });
      });
      
      Dictionary<string, object> postBody = new Dictionary<string, object>()
      {
        {"id",            eventData.id},
        {"type",          eventData.type},
        {"tiles_num",          tilesNum},
        {"score",         score},
        {"time",          time},
        {"date",          playDate},
      };
      
      dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(postBody), 
        ()=>{

          Event2StatusDataTimeAttack statusData = dataManager.EventStatus.GetStatusTimeAttack(tilesNum);
          Speed_ShanghaiSceneManager tempManager = sceneManager as Speed_ShanghaiSceneManager;

          // シーンのステータスデータを更新
          if(tempManager != null)
          {
            tempManager.StatusData = statusData;
          }

          // スコアアタックとタイムアタックのランキングデータをキャッシュから削除（あとでリクエストが飛ぶように）
          dataManager.EventRanking.DeleteRankingDataTimeAttack(tilesNum, Consts.EVENT_KIND[0], Consts.EVENT_TENSE[0]);
          dataManager.EventRanking.DeleteRankingDataTimeAttack(tilesNum, Consts.EVENT_KIND[1], Consts.EVENT_TENSE[0]);
          SendRankinglist();
          
          
        }, 
        (code)=>{
          // For these two codes the event list is set to update now and the chain still moves on
          // to ranking. Any other failure code re-sends the status at once, without a popup.
          if (code == "4184" || code == "4604")
          {
            dataManager.EventList.SetNextUpdateDate(commonManager.watch.Now);
            SendRankinglist();
          }
          else
          {
            SendEventStatus();
          }
        }, 
        false
      );
    }
    
    /// <summary>
    /// ランキングリストを送信
    /// </summary>
    private void SendRankinglist()
    {
      Indicator.SetCallback(() =>
      {
        Indicator.OpenTimeOutPopup(true, () =>
        {
          SendRankinglist();
        });
      });
      
      Event2RankingSendParam param = new Event2RankingSendParam();
      param.id            = eventData.id;
      param.type          = eventData.type;
      param.tiles_num          = tilesNum;
      param.kind          = Consts.EVENT_KIND[0];
      param.tense         = Consts.EVENT_TENSE[0];

      dataManager.SendEvent2Ranking(param, 
        ()=>{
          var status = UserDataUtil.GetShanghaiStatus();
          // Stored for the reward popup, then the last step of the chain starts.
          ranking = dataManager.EventRanking.GetTimeAttackRank(status.MemberId, tilesNum, Consts.EVENT_KIND[0], null);
          SendMainStatus();
        }, 
        ()=>{
          // A failed ranking send retries itself directly.
          SendRankinglist();
        },
        true
      );
    }
    
    /// <summary>
    /// かけらの所持数を送信
    /// </summary>
    private void SendMainStatus()
    {
      ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
      Dictionary<string, object> postBody = new Dictionary<string, object>();
      // Posts the local count that Init already raised, so the server receives the total after the
      // reward.
      postBody.Add("piece_crystal", status.CrystalPieceCnt);

      if (CommonManager.GetInstance().type == ConnectionType.MainStageClearPopup_SendMainStatus)
      {
        CommunicationUtil.isDebug = true;
      }

      CommunicationUtil.MainStatus(
        delegate (MFRequestData result)
        {
            try
            {
                MainStatus mainStatus = new MainStatus(result);
                status.SetMainStatus(mainStatus);
                // Continue data is cleared only after the server result has been applied; then the
                // tap gate opens.
                DeleteContinueJson();
                isFinishedSendMessage = true;
            }
            catch (ArgumentException e)
            {
              PopupUtil.CommunicationError(result, true, () =>
                {
                  SendMainStatus();
                });
              DeviceConsole.Log("-SH-:Exception " + e);
            }
            catch (Exception e)
            {
              PopupUtil.CommunicationError(result, true, () =>
              {
                SendMainStatus();
              });
              DeviceConsole.Log("-SH-:Exception " + e);
            }
        },
        CommunicationUtil.CreateParam(postBody),
        true);
    }

    private void DeleteContinueJson()
    {
      // つづきのタイアタ用スコアと時間を削除
      dataManager.ContinueSpeedJson = null;
      dataManager.DeleteContinueSpeedFile();
    }
    
    #endregion
  }
}
