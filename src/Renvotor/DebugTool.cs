/*
 * Provides debug-only server calls and canned test data. AddCrystal, AddCrystalPiece and
 * SendMainStatus post a changed main-status value and copy the server's reply into the local
 * ShanghaiStatus. SendStageClear posts a stage through the debug API, and the Create methods build
 * dummy present and shop data. AddCrystal, AddCrystalPiece and SendStageClear show the indicator
 * before sending and stop it inside the response callback, so it stays up until the reply arrives.
 * CommunicationError overwrites a request's error type, response code and data, and the public
 * static flags are switches that any code can read or set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Obnedor;
using Obnedor.UniLib;

namespace Renvotor
{
  public sealed class DebugTool
  {
    /// <summary>
    /// Members follow a Caller_Request naming. Non comes first, so it is the enum's default value.
    /// </summary>
    public enum ConnectionType
    {
      Non,
      DataManager_SendStageInfo,
      DataManager_SendMainStatus,
      AreaIconControl_SendGetStageInfo,
      FillHardStage_SendCheckStageInfo,
      FillNormalStage_SendCheckStageInfo,
      FillStageBase_ResetTimeOut,
      FirstBoot_SendAddCrystal,
      FirstBoot_SendStageRestore,
      FirstBoot_SendStageInfo,
      FirstBoot_SendMainStatus,
      LogoSceneManager_SendMainStatus,
      LogoSceneManager_SendGetStageInfo,
      LogoSceneManager_SendMainNews,
      ShanghaiSceneManager_SendCrystalPiecePayment,
      StageSelectVer2SceneManager_SendMainStatus,
      StageSelectVer2SceneManager_SendEventList,
      StageSelectVer2SceneManager_SendEventStatus,
      TitleSceneManager_SendMainStatus,
      
      LoginBonusManager_SendMainLoginBonus,
      BlackholeSelectPopup_SendEventStatus,
      ConfirmHandOverPopup_SendHandoverRegist,
      ConfirmHandOverPopup_SendStageInfo,
      ConfirmRestartBlackholePopup_SendGetEventStatus,
      ConfirmRestartBlackholePopup_SendSetEventStatus,
      ConfirmRestartGamePopup_SendStageInfo,
      FinishSendScorePopup_SendEventStatus,
      FinishSendScorePopup_SendMainStatus,
      GameOverPopup_SendMainStatus,
      GameOverPopup_SendEventStatus,
      GameOverPopup_SendRankinglist,
      HandOverPopup_SendHandoverCode,
      HandOveringPopup_SendMainStatus,
      InviteFriendInputPopup_SendMainInvite,
      MainStageClearPopup_SendStageInfo,
      MainStageClearPopup_SendMainStatus,
      NormalDeadlockPopup_SendHeartPayment,
      NormalStageSelectPopup_SendStageInfo,
      NormalStageSelectPopup_SendMainStatus,
      PresentListPopup_SendPresentList,
      PresentListPopup_SendPresentAllReceive,
      PresentListPopup_SendPresentSinglereceive,
      RankingPopup_SendRankinglist,
      RecoverStaminaPopup_SendMainStatus,
      RetryPopup_SendHeartPayment,
      RetryPopup_SendCrystalPayment,
      ShopPopup_SendMainStatus,
      ShortTimePopup_SendEventStatus,
      ShortTimePopup_SendMainStatus,
      ShortageCrystalPiecePopup_SendExchangeCrystalPiece,
      TradeCrystalPiecePopup_SendMainStatus,
      TradeCrystalPopup_SendMainStatus,
      UnlimitedItemPopup_SendUnlimitedPayment,
      BlackholeView_SendRankinglist,
      BlackholeView_SendGetEventStatus,
      BlackholeView_SendSetEventStatus,
      ShopFrame_SendTapjoyStatus,
      CommunicationUtil_SendUserInquirycode,
      CommunicationUtil_CallGetMainStatus,
      ResourceManager_SendResourceList,
    }
    
    public static bool IS_COMMUNICATION = true;
    
    /// <summary>
    /// Sends the new total, not a delta: with CrystalCnt 5 and count 3, the request carries
    /// crystal_free 8.
    /// </summary>
    public static void AddCrystal(int count, Action callback = null)
    {
      Indicator.Show();
      
      Dictionary<string, object> param = new Dictionary<string, object>();
      ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
      param.Add("crystal_free", shanghaiStatus.CrystalCnt + count);

      CommunicationUtil.MainStatus((result) => 
      {
        try
        {
          MainStatus mainStatus = new MainStatus(result);
          shanghaiStatus.SetMainStatus(mainStatus);
        }
        catch (ArgumentException)
        {
          // If MainStatus rejects the reply with ArgumentException, the error popup opens. Its
          // retry calls AddCrystal again without the callback and recomputes the total from the
          // status at that moment.
          PopupUtil.CommunicationError(result, true, () => AddCrystal(count, null));
        }
        
        // The indicator stops and the callback runs after both success and failure.
        Indicator.Stop();
        if (callback != null)
          callback();
        
      }, CommunicationUtil.CreateParam(param), true);
    }
    
    public static void AddCrystalPiece(int count)
    {
      Indicator.Show();
      
      Dictionary<string, object> param = new Dictionary<string, object>();
      ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
      // Same flow as AddCrystal: posts piece_crystal as the current piece count plus count, with
      // no callback.
      param.Add("piece_crystal", shanghaiStatus.CrystalPieceCnt + count);

      CommunicationUtil.MainStatus((result) => 
      {
        try
        {
          MainStatus mainStatus = new MainStatus(result);
          shanghaiStatus.SetMainStatus(mainStatus);
        }
        catch (ArgumentException)
        {
          PopupUtil.CommunicationError(result, true, () => AddCrystalPiece(count));
        }
        
        Indicator.Stop();
      }, CommunicationUtil.CreateParam(param), true);
    }
    
    /// <summary>
    /// Posts the current LevelPoint as ex_point and refreshes the status from the reply. It stops
    /// the indicator but does not show it.
    /// </summary>
    static void SendMainStatus()
    {
      ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
      CommunicationUtil.MainStatus((result) => 
      {
        try
        {
          MainStatus mainStatus = new MainStatus(result);
          status.SetMainStatus(mainStatus);
        }
        catch (ArgumentException)
        {
          PopupUtil.CommunicationError(result, true, () => SendMainStatus());
        }
        
        Indicator.Stop();
      }, 
        CommunicationUtil.CreateParam(new Dictionary<string, object>()
                 {
                    {"ex_point", status.LevelPoint}
        }),
        true
      );
    }
    
    public static Dictionary<string, object> CreateDummyPresentHistory()
    {
      Dictionary<string, object> presentListDic = new Dictionary<string, object>();
      // The int overload of Range excludes its upper bound, so it builds 1 to 9 presents.
      int presentCnt = UnityEngine.Random.Range(1, 10);
      for (int i = 0; i < presentCnt; i++)
      {
        Dictionary<string, object> presentData = new Dictionary<string, object>();
        presentData["id"]   = i;
        presentData["date"]      = "20140707103020";
        presentData["message"]   = "テスト用メッセージ " + i;
        presentData["item_type"]   = "item type";
        presentData["item_id"] = i.ToString();
        // quantity is boxed as a long, while id stays an int.
        presentData["quantity"]   = (long)UnityEngine.Random.Range(1, 10);

        // Keys are the item_id strings "0" upward, so no two entries collide.
        presentListDic.Add(presentData["item_id"] as string, presentData);
      }
      
      return presentListDic;
    }
    
    public static ShopList CreateDummShopDataList()
    {
      ShopList shopData = new ShopList();
      Dictionary<string, object> data = new Dictionary<string, object>();

      // Five entries keyed "0" to "4", with every field a string, are passed through
      // ShopList.SetData.
      data.Add("0", new Dictionary<string, object>(){{"item_id", "1"} , {"item_type", "100"}, {"product_id", "0"}, {"display", "1"}, {"link_item_id", "100"}, {"crystalnum", "1"}});
      data.Add("1", new Dictionary<string, object>(){{"item_id", "2"} , {"item_type", "100"}, {"product_id", "0"}, {"display", "1"}, {"link_item_id", "100"}, {"crystalnum", "8"}});
      data.Add("2", new Dictionary<string, object>(){{"item_id", "3"} , {"item_type", "100"}, {"product_id", "0"}, {"display", "1"}, {"link_item_id", "100"}, {"crystalnum", "8"}});
      data.Add("3", new Dictionary<string, object>(){{"item_id", "4"} , {"item_type", "100"}, {"product_id", "0"}, {"display", "1"}, {"link_item_id", "100"}, {"crystalnum", "20"}});
      data.Add("4", new Dictionary<string, object>(){{"item_id", "5"} , {"item_type", "100"}, {"product_id", "0"}, {"display", "1"}, {"link_item_id", "100"}, {"crystalnum", "20"}});
      
      shopData.SetData(data);
      return shopData;
    }

    public static void SendStageClear(bool isHard, int area, int stage, Action callback = null)
    {
      // Out-of-range input returns silently, without showing the indicator or calling the
      // callback. area must be 0 to 12, stage at least 0, and stage at most 105 in area 1 or 100
      // elsewhere, so area 2 stage 101 is dropped.
      if (area < 0 || area > 12) return;
      if (stage < 0) return;
      if (area == 1 && stage > 105) return;
      if (area != 1 && stage > 100) return;

      Indicator.Show();
      
      Dictionary<string, object> param = new Dictionary<string, object>() {
        {"id", 0},    
        {"area", area},    
        {"stage", stage}    
      };
      if (isHard) param.Add("is_hard", 1);
      CommunicationUtil.DebugApi((result) =>
      {
        ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
        // Whatever the result, the callback sets the hard or normal current area to
        // SELECTED_AREA.MOUSE before stopping the indicator.
        if (isHard)
          status.CurrentAreaHard = SELECTED_AREA.MOUSE;
        else
          status.CurrentArea = SELECTED_AREA.MOUSE;
        
        Indicator.Stop();
        if (callback != null)
          callback();
      }, "set", CommunicationUtil.CreateParam(param));
    }
    
    /// <summary>
    /// requestData is passed by ref, so the caller's variable receives the new error type, response
    /// code and null data.
    /// </summary>
    public static void CommunicationError(ref MFRequestData requestData)
    {
      MFRequestErrorType[] errors = new MFRequestErrorType[]{
        MFRequestErrorType.Non,
        MFRequestErrorType.Http,
        MFRequestErrorType.SunServer,
        MFRequestErrorType.AppVersion,
        MFRequestErrorType.ResourceVersion,
        MFRequestErrorType.InvalidJSON,
        MFRequestErrorType.Abort,
        MFRequestErrorType.Maintenance,
        MFRequestErrorType.NotConnect
      };
      // Index 0 picks Non; using another index selects a different entry from the list above.
      requestData.errorType = errors[0];
      
      requestData.responseCode = new MFResponseCode("2001");
      requestData.data = null;
    }
    
    public static bool REVERSE_USE_PIECE = false;
    
    
    public static bool ON_HINT = false;
  }
}
