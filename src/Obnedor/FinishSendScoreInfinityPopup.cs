/*
 * Shows the popup the unlimited scene uses after a clear, with the player's ranking, a wait time
 * and the crystal count, and lets the player spend a crystal to shorten the wait or go to the shop
 * instead. With crystals, a confirm popup leads to SendEventStatus, which on success stops the
 * wait timer and calls SendMainStatus to take one crystal; this popup then closes and the
 * prefecture selection opens. Each button sets isPushButton and the sub-popups' close callbacks
 * clear it, and a normal close changes the scene to BlackholeSelect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace Obnedor {
/// <summary>
/// 回廊クリア時ポップアップ
/// </summary>
public class FinishSendScoreInfinityPopup : SimpleTwoButtonPopup
{
    [SerializeField]
    private UILabel rankingLabel;
    [SerializeField]
    private UILabel timeLabelJp;
    [SerializeField]
    private UILabel timeLabelUs;
    [SerializeField]
    private CrystalView crystalView;

    private bool isPushButton = false;
    private SceneBase sceneManager;

    public Event2Data EventData { get; set; }
    public int PlayWaitTime { get; set; }
    public int RankingNumber { get; set; }

    /// <summary>
    /// The scene is looked up once and cached; the cast yields null when the scene is not an
    /// Unlimited_ShanghaiSceneManager.
    /// </summary>
    private Unlimited_ShanghaiSceneManager bhSceneManager
    {
        get
        {
            if (this.sceneManager == null)
            {
                this.sceneManager = ShanghaiTools.FindObject<SceneBase>();
            }
            return this.sceneManager as Unlimited_ShanghaiSceneManager;
        }
    }

    protected override void Start()
    {
        base.Start();
        UpdateView();
    }

    private void Update()
    {
        // The wait time label is rewritten every frame from CommonManager, so it tracks any change
        // to BlackholePlayWaitTime.
        SetTime();
    }

    private void UpdateView()
    {
        SetBody();
        SetTime();
        var ss = UserDataUtil.GetShanghaiStatus();
        crystalView.CrystalCount = ss.CrystalCnt;
    }

    private void SetBody()
    {

        var rankingNumberStr = string.Format(Localization.Get("ranking_1"), RankingNumber.ToString());
        // A ranking of zero or below shows the out_range text instead; for example, 3 is formatted
        // into ranking_1 and placed after the daily_current label.
        if (RankingNumber <= 0)
        {
            rankingNumberStr = "";
            rankingNumberStr += Localization.Get("out_range");
        }
        rankingLabel.text = String.Format("{0} : {1}", Localization.Get("daily_current"), rankingNumberStr);
    }

	private void SetTime()
	{
		var common = CommonManager.GetInstance();

		timeLabelJp.gameObject.SetActive(true);
		timeLabelJp.text = common.BlackholePlayWaitTime;
	}

    public override void OnClickLeftButton()
    {
        if (isPushButton)
            return;
        isPushButton = true;
        // CanShortTime needs at least one crystal; with none the shop opens instead.
        if (CanShortTime())
        {
            OpenConfirmShortTimePopup();
        }
        else
        {
            OpenShopPopup();
        }
    }

    private void OnClickRankingButton()
    {
        var popup = PopupUtil.CreatePopup<RankingV2Popup>();
        popup.Init(EventData.id, EventData.type);
        popup.OnCloseFinish = () =>
        {
            isPushButton = false;
        };
    }

    private bool CanShortTime()
    {
        var ss = UserDataUtil.GetShanghaiStatus();
        return ss.CrystalCnt > 0;
    }

    public override void OnClose()
    {
        // Repeated close requests are dropped by the flag; after the popup closes, the scene
        // changes to BlackholeSelect.
        if (isPushButton)
            return;
        isPushButton = true;
        OnCloseFinish = () => {
            bhSceneManager.SceneChange("BlackholeSelect");
        };

        base.OnClose();
    }

    /// <summary>
    /// クリスタルはなくなるがゲーム開始時間が短縮される警告ポップアップを開く
    /// </summary>
    private void OpenConfirmShortTimePopup()
    {
        var popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
        popup.Title = Localization.Get("popup_confirm_short_time_title");
        popup.Body = Localization.Get("popup_confirm_short_time_body");
        // Only the confirm button sends the event status; any close of the confirm popup clears
        // isPushButton.
        popup.OnLeftButtonCloseFinish = () => {
            SendEventStatus();
        };
        popup.OnCloseFinish = () => {
            isPushButton = false;
        };
    }

    /// <summary>
    /// 選択画面を開く
    /// </summary>
    private void OpenPrefecturePopup()
    {
        var popup = PopupUtil.CreatePopup<PrefecturePopup>();
        popup.Init(bhSceneManager, bhSceneManager.Round);
    }

    /// <summary>
    /// ショップを開く
    /// </summary>
    private void OpenShopPopup()
    {
        var popup = PopupUtil.CreatePopup<ShopPopup>();
        popup.IsSameClose = true;
        popup.OnCloseFinish = () =>
        {
            isPushButton = false;
            // After the shop closes, the crystal count label is redrawn and the shop refreshes its
            // stage select status view.
            UpdateView();
            popup.UpdateStageSelectStatusView();
        };
    }

    private void StopEventWaitTime()
    {
        commonManager.StopBlackholePlayWaitTimer();
    }

    private void SendEventStatus()
    {
        Indicator.SetCallback(() => {
            // On a timeout the popup offers a retry that resends the whole event status request.
            Indicator.OpenTimeOutPopup(true,()=>{
                SendEventStatus();
            });
        });

        var param = new Dictionary<string, object>
        {
            { "id"          , EventData.id },
            { "type"        , EventData.type },
            {"short_time"   , 1},
            {"is_playing"   , 1}
        };

        dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(param), () =>
        {
            StopEventWaitTime();
            SendMainStatus();
        }, code => {
            // Only this error code is handled: the popup closes through base.OnClose, which
            // bypasses this class's override, and other codes get no handling here.
            if (code == "4184")
            {
                //ブラックホールを終了して、タイトルに戻す
                OnCloseFinish = () =>
                {
                    this.bhSceneManager.SceneChange("Title");
                };

                base.OnClose();
            }
        }, true);
    }

    private void SendMainStatus()
    {
        var param = new Dictionary<string, object>
        {
            {"crystal_decrease", 1}
        };

        // CommunicationUtil.isDebug is turned on only when the debug connection type names this
        // call.
        if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.FinishSendScorePopup_SendMainStatus)
            CommunicationUtil.isDebug = true;

        CommunicationUtil.MainStatus((result) =>
        {
            try
            {
                var mainStatus = new MainStatus(result);
                var ss = UserDataUtil.GetShanghaiStatus();
                ss.SetMainStatus(mainStatus);
                //ブラックホールを終了して、選択画面に戻す
                OnCloseFinish = () =>
                {
                    bhSceneManager.ResetParam();
                    this.OpenPrefecturePopup();
                };

                // base.OnClose is called directly, so the override's flag check and its
                // BlackholeSelect change are skipped in favour of the handler set just above.
                base.OnClose();
            }
            catch (ArgumentException e)
            {
                // On failure the error popup's retry shows the indicator again and resends the
                // crystal decrease.
                PopupUtil.CommunicationError(result, true, () =>
                {
                    Indicator.Show();
                    SendMainStatus();
                }, string.Empty);
                DeviceConsole.Log(string.Format("-SH-:Exception {0}", e));
            }
            catch (Exception e)
            {
                PopupUtil.CommunicationError(result, true, () =>
                {
                    Indicator.Show();
                    SendMainStatus();
                }, string.Empty);
                DeviceConsole.Log(string.Format("-SH-:Exception {0}", e));
            }
            Indicator.Stop();
        }, CommunicationUtil.CreateParam(param), true);
    }
}
}
