/*
 * Offers to spend a crystal on unlimited use for the current stage. When the player lacks a
 * crystal, a shortage view is shown instead. Start captures the ShanghaiSceneManager and wires
 * callbacks for opening, closing through the left button, and a plain close. On confirm, an
 * unlimited_payment request for the current area and stage is posted; success applies the status,
 * marks the stage unlocked and closes through the left-button path. isPushButton blocks repeated
 * sends, closes and shop opens until an error popup or the shop's close clears it.
 */
using static Renvotor.DebugTool;
using Renvotor;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
  /// <summary>
  /// アンリミテッドアイテムを購入するポップアップ表示
  /// </summary>
  public class UnlimitedItemPopup : SimpleTwoButtonPopup
  {
    [SerializeField]
    private GameObject normalStatusView;

    [SerializeField]
    private GameObject shortageCrystalStatusView;

    [SerializeField]
    private CrystalView crystalView;

    private bool isPushButton;

    protected override void Start()
    {
      base.Start();

      // The scene is looked up once and shared by the three callbacks below.
      var scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
      OnOpenFinish = ()=>
      {
        scene.EnableTouchBlocker(false);
      };
      OnLeftButtonCloseFinish = ()=>
      { 
        // After a purchase, a board that is still deadlocked reopens the deadlock popup with the
        // infinite-operations animation; the button label is updated in either case.
        if(scene.IsDeadlocked)
        {
          var popup = PopupUtil.CreatePopup<NormalDeadlockPopup>(true, true);
          popup.PlayInfiniteOperationsAnimation();
        }
        scene.UpdateButtonLabel();
      };
      OnCloseFinish = ()=>{
        // A plain close reopens the deadlock popup without the animation.
        if(scene.IsDeadlocked)
        {
          PopupUtil.CreatePopup<NormalDeadlockPopup>(true, true);
        }
      };
      
      UpdateView();
    }
    
    /// <summary>
    /// 現在のクリスタルの所持数を反映させる
    /// </summary>
    private void UpdateView()
    {
      var ss = UserDataUtil.GetShanghaiStatus();
      ChangeView();
      crystalView.CrystalCount = ss.CrystalCnt;
    }

    /// <summary>
    /// 表示を切り替える
    /// </summary>
    private void ChangeView()
    {
      // True when at least one crystal is held.
      bool isSufficient = UserDataUtil.IsSufficientCrystal(1);
      // 所持数に応じて表示を切り替える
      normalStatusView.SetActive(isSufficient);
      shortageCrystalStatusView.SetActive(!isSufficient);

      // When sufficient, x = -120 places the crystal view beside the normal view; in the shortage
      // view it sits at x = 0. y stays 100.
      crystalView.transform.localPosition = new Vector3(isSufficient?-120:0, 100, 0);
      // Turning the object off and on again re-runs its OnDisable/OnEnable after the move.
      crystalView.gameObject.SetActive(false);
      crystalView.gameObject.SetActive(true);
    }

    public override void OnClickLeftButton()
    {
      if (isPushButton)
      {
        return;
      }
      if (!DebugTool.IS_COMMUNICATION)
      {
        var scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
        // Without communication, the scene is told through SendMessage to grant the retry count
        // locally, instead of making a server payment.
        scene.SendMessage("OnInfiniteStageRetryCount");
        base.OnClickLeftButton();
        return;
      }
      isPushButton = true;
      SendUnlimitedPayment();
    }

    public override void OnClose()
    {
      if (isPushButton)
      {
        return;
      }
      isPushButton = true;
      base.OnClose();
    }

    private void OnClickBuyButton()
    {
      if (isPushButton)
      {
        return;
      }
      // Blocks the other buttons until the shop popup closes and clears the flag.
      isPushButton = true;
      OpenShopPopup();
    }
    
    private void SendUnlimitedPayment()
    { 
      Indicator.Show();
      Indicator.SetCallback(() =>
      {
        Indicator.OpenTimeOutPopup(true, () =>
        {
          SendUnlimitedPayment();
        });
      });

      var status = UserDataUtil.GetShanghaiStatus();
      var commonManager = CommonManager.GetInstance();
      var scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();

      bool isHard = commonManager.IsHard;
      SELECTED_AREA area = isHard ? status.CurrentAreaHard : status.CurrentArea;
      // Example: hard mode in the area at constellation index 2 posts area 3 with type
      // "unlimited_payment_hard".
      int areaNum = StageDataUtil.GetConstellationIndex(area) + 1;

      // The body is a list holding one dictionary and is passed directly, without CreateParam.
      List<Dictionary<string, object>> postBody = new List<Dictionary<string, object>>()
      {
        new Dictionary<string, object>()
        {
          {"type", "unlimited_payment" + (isHard ? "_hard" : string.Empty)},
          {"area", areaNum},
          {"stage", commonManager.SelectStageData.StageNum}
        }
      };

      // DEBUG
      if (CommonManager.GetInstance().type == ConnectionType.UnlimitedItemPopup_SendUnlimitedPayment)
        CommunicationUtil.isDebug = true;

      CommunicationUtil.MainStatus(
        delegate (MFRequestData result)
        {
          try
          {
            // パラメータの取得
            MainStatus mainStatus = new MainStatus(result);

            // パラメタの代入
            status.SetMainStatus(mainStatus);

            // Set before the left-button close, so the unlock is in place when
            // OnLeftButtonCloseFinish runs.
            scene.IsUnlockStage = true;

            // Calls the base handler directly; this class's override would return early because
            // isPushButton is still true.
            base.OnClickLeftButton();
          }
          catch (ArgumentException e)
          {
            DeviceConsole.Log("-SH-:Exception " + e);
            try
            {
              // Code 4119 gets a non-retrying popup that re-enables the button; other codes retry
              // the payment.
              if (result.responseCode == "4119")
              {
                // クリスタルの所持数が足りない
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
                  SendUnlimitedPayment();
                });
              }
            }
            catch (Exception e2)
            {
              PopupUtil.CommunicationError(result, true, () =>
              {
                SendUnlimitedPayment();
              });
              DeviceConsole.Log("-SH-:Exception " + e2);
            }
          }
          catch (Exception e)
          {
            PopupUtil.CommunicationError(result, true, () =>
            {
              SendUnlimitedPayment();
            });
            DeviceConsole.Log("-SH-:Exception " + e);
          }
          Indicator.Stop();
        },
        postBody,
        true
        );
    }

    /// <summary>
    /// ショップ画面を表示
    /// </summary>
    private void OpenShopPopup()
    {
      ShopPopup popup = PopupUtil.CreatePopup<ShopPopup>(true, true);
      popup.IsSameClose = true;
      popup.OnCloseFinish = () =>
      {
        // The crystal count may have changed in the shop, so the views and layout are recomputed
        // and the buttons re-enabled.
        UpdateView();
        isPushButton = false;
      };
    }
  }
}
