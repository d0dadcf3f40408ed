/*
 * Shows the result popup after a time attack: a ranking line, the current stamina and, below five
 * stamina, the time until the next recovery. Init fills the ranking text and records staminaView's
 * starting position. Update then redraws the stamina views only when the count changes, and
 * refreshes the recovery time every frame. The ranking button opens a RankingV2Popup for this
 * event id and tile count.
 */
using UnityEngine;

namespace Obnedor {
public class FinishSendScoreTimeAttackPopup : SimplePopup {

  [SerializeField]
  private UILabel rankingLabel;
  [SerializeField]
  private UILabel timeLabelJp;
  [SerializeField]
  private UILabel timeLabelUs;
  [SerializeField]
  private CrystalView crystalView;
  [SerializeField]
  private UILabel timeLabel;
  [SerializeField]
  private ConsumeStaminaView staminaView;
  [SerializeField]
  private StaminaCountOverView staminaCountOverView;

  private bool isPushButton = false;
  private Event2Data eventData;
  private int tilesNum;

  /// <summary>
  /// Filled lazily on the first read through ss; every later read returns that same status object.
  /// </summary>
  private ShanghaiStatus _ss;
  private ShanghaiStatus ss {
    get {
      if (_ss == null) {
        _ss = UserDataUtil.GetShanghaiStatus();
      }
      return _ss;
    }
  }
  /// <summary>
  /// Starts at -1, so the first UpdateStaminaView call redraws unless the count is also -1.
  /// </summary>
  private int oldStaminaCount = -1;
  private bool isOverStamina;
  private Vector3 staminaPos = Vector3.zero;

  /// <summary>
  /// ランキングポップアップを初期化する
  /// </summary>
  public void Init(
    Speed_ShanghaiSceneManager scene,
    Event2Data eventData,
    int tilesNum,
    int rankingNumber
  ) {
    this.eventData = eventData;
    this.tilesNum = tilesNum;

    // スタミナコントロール用の情報を記録しておく
    staminaPos = staminaView.lpos;

    // A rank of 1 or more uses info_2, and 0 or below uses info_3. Both are formatted with the
    // number.
    if (rankingNumber >= 1) {
      rankingLabel.text = string.Format(Localization.Get("time_attack_finish_send_score_popup_info_2"), rankingNumber);
    } else {
      rankingLabel.text = string.Format(Localization.Get("time_attack_finish_send_score_popup_info_3"), rankingNumber);
    }

    // スタミナ管理
    UpdateStaminaView();
  }

  void Update() {
    UpdateStaminaView();   // スタミナ管理
    UpdateTime();
  }

  void UpdateStaminaView() {
    if (oldStaminaCount == ss.StaminaCnt) {
      return;
    }
    oldStaminaCount = ss.StaminaCnt;

    // Example: a count of 7 shows the over view with 7. A count of 5 shows staminaView placed at
    // the over view's position. A count of 3 puts staminaView back at staminaPos.
    isOverStamina = ss.StaminaCnt > 5;

    if (isOverStamina) {
      staminaCountOverView.Activate();
      staminaCountOverView.StaminaCount = ss.StaminaCnt;
    } else {
      staminaView.Activate();
      staminaView.StaminaCount = ss.StaminaCnt;
      staminaView.lpos = ss.StaminaCnt == 5 ? staminaCountOverView.lpos : staminaPos;
    }
  }

  /// <summary>
  /// 残り時間の表示を更新する
  /// </summary>
  public void UpdateTime() {

    // 5未満なら残り時間を表示する
    if (ss.StaminaCnt >= 5) {
      // The recovery time is hidden at 5 or more. Below 5 it shows RecoverStaminaTime without its
      // first character (Substring(1)).
      timeLabel.gameObject.SetActive(false);
    } else {
      timeLabel.gameObject.SetActive(true);
      timeLabel.text = string.Format(Localization.Get("time_attack_finish_send_score_popup_info_1"), commonManager.RecoverStaminaTime.Substring(1));
    }
  }

  void OnClickRankingButton() {
    // The gate stays set until the ranking popup finishes closing.
    if (isPushButton) { return; }
    isPushButton = true;
    var popup = PopupUtil.CreatePopup<RankingV2Popup>();
    popup.InitTimeAttack(
      eventData.id,
      tilesNum
    );
    popup.OnCloseFinish = delegate {
      isPushButton = false;
    };
  }
}
}
