/*
 * Confirms a trade of crystal pieces for one crystal. It previews the counts with a cost of 100
 * pieces and switches to a shortage view below that. On confirm it asks the server to exchange one
 * crystal. The inherited isPushButton flag blocks repeated presses and closes while a send is
 * running. When DebugTool.IS_COMMUNICATION is false, the base button handler runs instead. On
 * success the returned status is applied, stage select is refreshed and a FinishTradeCrystalPopup
 * opens once this one has closed.
 */
using static Renvotor.DebugTool;
using Renvotor;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
  public class TradeCrystalPopup : FinishTradeCrystalPopup
  {
    [SerializeField]
    private GameObject normalView;

    [SerializeField]
    private GameObject shortageView;

    [SerializeField]
    private CrystalPieceView shortageCrystalPieceView;

    public override void UpdateView()
    {
      var status = UserDataUtil.GetShanghaiStatus();
      
      // Example: 3 crystals and 250 pieces preview as 3→4 crystals and 250→150 pieces.
      beforeCrystalCnt = status.CrystalCnt;
      beforeCrystalPieceCnt = status.CrystalPieceCnt;

      afterCrystalCnt = status.CrystalCnt + 1;
      afterCrystalPieceCnt = status.CrystalPieceCnt - 100;

      // The base view shows the before and after fields set just above.
      base.UpdateView();
      
      shortageCrystalPieceView.CrystalPieceCount = status.CrystalPieceCnt;
      
      ChangeView();
    }

    private void ChangeView()
    {
      var status = UserDataUtil.GetShanghaiStatus();
      
      // Exactly 100 pieces is enough; 99 shows the shortage view.
      bool isShortage = status.CrystalPieceCnt < 100;
      normalView.SetActive(!isShortage);
      shortageView.SetActive(isShortage);
    }

    private static Action ban;

    public override void OnClickLeftButton()
    {
      if (isPushButton)
      {
        return;
      }
      if (!DebugTool.IS_COMMUNICATION)
      {
        base.OnClickLeftButton();
        return;
      }
      // Set before sending, so further presses and closes are ignored until an error resets it.
      isPushButton = true;
      SendMainStatus();
    }

    public override void OnClose()
    {
      // A close during a send is ignored. The first close sets the flag so it runs only once.
      if (isPushButton)
      {
        return;
      }
      isPushButton = true;
      base.OnClose();
    }
    
    /// <summary>
    /// クリスタルの交換をサーバーへ送信
    /// </summary>
    private void SendMainStatus()
    {
      Indicator.Show();
      Indicator.SetCallback(() =>
      {
        Indicator.OpenTimeOutPopup(true, () =>
        {
          SendMainStatus();
        });
      });
      
      Dictionary<string, object> postBody = new Dictionary<string, object>();
      // Requests one crystal; the resulting counts come from the returned status, not from the
      // local preview.
      postBody.Add("exchange_crystal", 1);

      // DEBUG
      if (CommonManager.GetInstance().type == ConnectionType.TradeCrystalPopup_SendMainStatus)
        CommunicationUtil.isDebug = true;

      CommunicationUtil.MainStatus(
        delegate (MFRequestData result)
        {
          try
          {
            // ステータスの更新
            var status = UserDataUtil.GetShanghaiStatus();
            // パラメータの取得
            MainStatus mainStatus = new MainStatus(result);
            // パラメタの代入
            status.SetMainStatus(mainStatus);

            StageSelectVer2SceneManager scene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
            scene.UpdateStatusView();

            // Replaced so the finish popup opens after this one has closed. base.OnClose is used
            // because this class's OnClose would return early while isPushButton is true.
            OnCloseFinish = () =>
            {
              PopupUtil.CreatePopup<FinishTradeCrystalPopup>(true, true);
            };
            
            base.OnClose();
          }
          catch (ArgumentException e)
          {
            DeviceConsole.Log("-SH-:Exception " + e);
            try
            {
              // Code 4120 gets a non-retrying popup that re-enables the button; other codes retry
              // the exchange.
              if (result.responseCode == "4120")
              {
                // かけらが足りなかった場合
                PopupUtil.CommunicationError(result, false, () =>
                {
                  isPushButton = false;
                });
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
          Indicator.Stop();
        },
        CommunicationUtil.CreateParam(postBody),
        true
      );
    }
  }
}
