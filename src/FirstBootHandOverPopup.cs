/*
 * Keeps a hand-over entry only for players with no stage progress: Start destroys it once MaxArea
 * or MaxStage is nonzero, and the button opens a HandOverPopup.
 */
using UnityEngine;
using Obnedor;

public class FirstBootHandOverPopup : MonoBehaviour
{
    private void Start()
    {
        // ステージ情報初期化済みなら破棄する。
        ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
        if (shanghaiStatus.MaxArea != 0 || shanghaiStatus.MaxStage != 0)
        {
            Destroy(this.gameObject);
        }
    }

    private void OnClickHandOverButton()
    {
        PopupUtil.CreatePopup<HandOverPopup>();
    }
}
