/*
 * Selection popup for the infinity mode of the blackhole event. It shows the map at the continued
 * round, the best score, best round, ranking and event period. The game starts only after a status
 * "set" request succeeds. Init stores the event data, fills the view and shows a loading indicator
 * until the map view reports it has loaded. The start, help and ranking buttons share isPushStart,
 * so only one of these actions runs at a time; the help and ranking paths clear it when their
 * popup closes, and the start path clears it only if the request fails.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Obnedor
{
/// <summary>
/// ブラックホール無限の選択ポップアップ
/// </summary>
public class BlackholeInfinitySelectPopup : StageSelectPopup
{
    [SerializeField]
    private JapanMapView japanMapView;

    [SerializeField]
    private UILabel bestRoundLabel;
    [SerializeField]
    private UILabel currentRankingLabel;
    [SerializeField]
    private UILabel periodLabel;

    private Event2Data eventData;

    private Event2StatusDataInfinity _eventStatus;
    /// <summary>
    /// Fetched from the data manager on first use and cached. While the fetch returns null, it is
    /// repeated on each access.
    /// </summary>
    private Event2StatusDataInfinity eventStatus {
        get {
            if (_eventStatus == null) {
                _eventStatus = dataManager.EventStatus.GetStatusInfinity();
            }
            return _eventStatus;
        }
    }

    /// <summary>
    /// Only the setter is overridden: assigning a column stores it in data.
    /// </summary>
    public override StageDataColumn StageDataColumn {
        set  {
            data = value;
        }
    }

    public void Init(SceneBase sceneManager, Event2Data eventData) {
        this.eventData = eventData;

        UpdateView();

        ShowNowLoading(true, true);

        StartCoroutine(CheckLoading());
    }

    private IEnumerator CheckLoading() {

        // Waits at least one frame, then polls once per frame until the map view reports that
        // loading has finished.
        yield return null;

        while(!japanMapView.isLoadFinish) {
            yield return null;
        }

        HideNowloading();
        DeleteNowLoading();
    }

    protected override void UpdateView() {

        // Wraps the stored round into 1 to 51: 1 gives 1, 51 gives 51, 52 gives 1 and 102 gives
        // 51. A stored 0 gives 0, because C# % keeps the sign of a negative operand.
        japanMapView.Round = (PlayerPrefsManager.GetContinueEventRound() - 1) % 51 + 1;

        UpdateTitle();
        UpdateScore();
        UpdateShowArrow();
        UpdatePeriod();

    }
    protected override void UpdateTitle() {
        base.UpdateTitle();

        Title = Localization.Get("blackhole");
    }
    protected override void UpdateScore() {
        base.UpdateScore();

        // If the status is unavailable, the remaining labels keep their previous text.
        if (eventStatus == null) {
            Debug.LogWarning("Get Event2Status Failed.");
            return;
        }

        bestScoreLabel.text = eventStatus.daily_score.ToString();

        int bestRound = eventStatus.best_round;
        // A best round of 0 or less shows "-".
        bestRoundLabel.text = (bestRound > 0) ? bestRound.ToString() : "-";

        int rank = dataManager.EventRanking.GetInfinityRank(dataManager.ShStatus.MemberId, null);
        string txtRank = string.Format(Localization.Get("ranking_1"), rank.ToString());
        // A rank of 0 or below shows the out-of-range text instead of a place.
        if (rank <= 0) {
            txtRank = Localization.Get("out_range");
        }
        currentRankingLabel.text = txtRank;
    }

    private void UpdatePeriod()
    {
        // Substring(0, 10) keeps the first 10 characters of each time string and throws if a
        // string is shorter.
        periodLabel.text = string.Format("{0}\n{1} - {2}",
                                         Localization.Get("event_period"),
                                         eventData.start_time.Substring(0, 10),
                                         eventData.end_time.Substring(0, 10));
    }


#region button

    public void OnGameStart() {
        if(isPushStart) return;
        isPushStart = true;

        // The next scene is chosen here, but the switch happens only in the request's success
        // callback.
        nextScene = "Unlimited_Shanghai";

        // API 通信
        SendEventStatus();
    }

    /// <summary>
    /// NextSceneParamにパラメータを設定する
    /// </summary>
    private void SetSceneParameter() {
        // Runs only after the status request succeeds, so a failed request leaves these scene
        // parameters untouched.
        commonManager.bhManager.BlackHole = 2;

        commonManager.AddNextSceneParam(NextSceneParamKey.EventData, eventData);
        commonManager.AddNextSceneParam(NextSceneParamKey.EventStatus, eventStatus);
    }

    /// <summary>
    /// 注意アイコン タップ
    /// </summary>
    private void OnClickHelpButton()
    {
        // Shares the start lock, so help cannot open while a start or ranking action is pending.
        if (isPushStart) return;

        isPushStart = true;

        BlackholeInfinityHelpPopup popup = PopupUtil.CreatePopup<BlackholeInfinityHelpPopup>(true, true);
        popup.OnCloseFinish = () => {
            isPushStart = false;
            Fade(0, 1, 0.2f, 0f);
        };
        // The select popup fades out while help is open and fades back in when help closes.
        Fade(1, 0, 0.2f, 0f);
    }

    /// <summary>
    /// ランキングボタン タップ
    /// </summary>
    private void OnClickRankingButton()
    {
        if (isPushStart) return;

        isPushStart = true;

        RankingV2Popup popup = PopupUtil.CreatePopup<RankingV2Popup>(true, true);
        popup.Init(eventData.id, "infinity");
        popup.OnCloseFinish = () => {
            isPushStart = false;
        };
    }

    /// <summary>
    /// プレイ可能かチェック
    /// </summary>
    private void SendEventStatus() {

        // Sends the event id and type with is_playing set to 1.
        Dictionary<string, object> paramDict = new Dictionary<string, object>() {
            { "id", eventData.id },
            { "type", eventData.type },
            { "is_playing", 1 }
        };

        dataManager.SendEvent2Status (
            "set",
            CommunicationUtil.CreateParam(paramDict),
            () => {
                // success
                SetSceneParameter();
                GoToShanghaiScene();
            },
            (MFResponseCode code) => {
                // error
                isPushStart = false;
                // On failure the lock is released so the player can try again, and the response
                // code is shown in a simple popup.
                SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);
                popup.Title = Localization.Get("popup_get_product_error_title");
                popup.Body = Localization.Get("error_code") + " : " + code.code;
            },
            true
        );
    }
#endregion

}
}
