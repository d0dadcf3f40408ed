using UnityEngine;

namespace Obnedor
{
/// <summary>
/// リトライ使用済み説明ポップアップから動画広告ポップアップを出す場合に使用
/// </summary>
public class AdVideoRetryUseFlgPopup : AdVideoRecoverStaminaPopup
{
}
}
