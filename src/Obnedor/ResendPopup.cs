using UnityEngine;

namespace Obnedor
{
    /// <summary>
    /// 再送確認ポップアップ
    /// </summary>
    public class ResendPopup : SimpleTwoButtonPopup
    {
    }
}
