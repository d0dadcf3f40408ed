/*
 * Two-button popup that runs localization on start and resets the ad manager's main timer before
 * closing.
 */
using UnityEngine;

namespace Obnedor
{
/// <summary>
/// スタミナ動画広告回復ポップアップ
/// </summary>
public class AdVideoRecoverStaminaPopup : SimpleTwoButtonPopup
{
    protected override void Start() {
        base.Start();

        PopupUtil.CallOnLocalize(gameObject);
    }

    public override void OnClose()
    {
        admanager.ResetMainTimer();
        base.OnClose();
    }
}
}
