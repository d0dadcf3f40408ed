/*
 * Shows crystal piece counts before and after a trade, and can reload the player's status from the
 * server, refresh the stage-select status view and close.
 */
using static Renvotor.DebugTool;
using System;
using UnityEngine;

namespace Obnedor
{
  public class TradeCrystalPiecePopup : SimplePopup
  {
    [SerializeField]
    private CrystalPieceView beforeView;

    [SerializeField]
    private CrystalPieceView afterView;

    /// <summary>
    /// クリスタル表示を現在の所持数で更新
    /// </summary>
    public void UpdateView(int beforeCnt, int afterCnt)
    {
      // Both counts come from the caller; the status is not read here.
      beforeView.CrystalPieceCount = beforeCnt;
      afterView.CrystalPieceCount = afterCnt;
    }

    /// <summary>
    /// ステータスをサーバーから取得して反映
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
      if (CommonManager.GetInstance().type == ConnectionType.TradeCrystalPiecePopup_SendMainStatus)
      {
        CommunicationUtil.isDebug = true;
      }

      // Sends no body and applies the returned status. Success refreshes the
      // StageSelectVer2SceneManager view and closes; any exception opens an error popup that
      // retries.
      CommunicationUtil.MainStatus(
        delegate (MFRequestData result)
        {
          try
          {
            ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
            MainStatus mainStatus = new MainStatus(result);
            status.SetMainStatus(mainStatus);

            StageSelectVer2SceneManager scene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
            scene.UpdateStatusView();
            OnClose();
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
          // Stopped after every branch.
          Indicator.Stop();
        },
        null,
        true
      );
    }
  }
}
