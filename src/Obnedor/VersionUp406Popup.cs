/*
 * Two-button popup whose right button hides the contents, restores touch effects, closes the
 * window and then calls OnRightButtonCloseFinish if set.
 */
using System;

namespace Obnedor
{

public class VersionUp406Popup : SimpleTwoButtonPopup
{
    // 右側のボタン処理終了時ハンドラ
    public Action OnRightButtonCloseFinish
    {
        get;
        set;
    }
    
    // 右側のボタンのコールバック(デフォルト)
    private void OnClickRightButton()
    {
        if(contents != null)
        {
            contents.SetActive(false);
        }
        // マニュアルのタッチ効果を元に戻す
        RestoreManualTouchEffect();
        // 閉じる
        window.onCloseFinish += (obj) => {
            if(OnRightButtonCloseFinish != null)
            {
                OnRightButtonCloseFinish();
            }
        };
        window.Close();
    }
}
}
