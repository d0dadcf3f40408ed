using UnityEngine;

namespace Obnedor
{
/// <summary>
/// コイン動画広告回復ポップアップ(ストーリーステージ)
/// </summary>
public class AdVideoRetryPopup : AdVideoRecoverStaminaPopup
{
}
}
