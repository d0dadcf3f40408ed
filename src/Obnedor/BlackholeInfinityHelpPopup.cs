using UnityEngine;

namespace Obnedor
{
/// <summary>
/// ブラックホール無限の注意ポップアップ
/// </summary>
public class BlackholeInfinityHelpPopup : SimplePopup
{
}
}
