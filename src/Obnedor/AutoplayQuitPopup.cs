/*
 * Two-button popup whose Init shows one of two buttons and a matching pair of localized body
 * texts, depending on whether play is being quit. OnQuit closes the window and, if
 * OnQuitButtonFinish is set, runs it once the close has finished.
 */
using System;
using UnityEngine;

namespace Obnedor
{
/// <summary>
/// オートプレイ終了ポップアップ
/// </summary>
public class AutoplayQuitPopup : SimpleTwoButtonPopup
{

    [SerializeField]
    private GameObject button1;
    [SerializeField]
    private GameObject button2;

    [SerializeField]
    private UILabel quitLabel;
    [SerializeField]
    private UILabel bodyLabel2;

    public Action OnQuitButtonFinish {get; set;}

    public void Init(bool quit) {
        if (quit) {
            // ゲームを終了する
            button1.SetActive(false);
            button2.SetActive(true);
            bodyLabel.text = Localization.Get("autoplay_quit_popup_body1");
            bodyLabel2.text = Localization.Get("autoplay_quit_popup_body2");
        } else {
            // ゲームを続ける
            button1.SetActive(true);
            button2.SetActive(false);
            bodyLabel.text = Localization.Get("autoplay_quit_popup_body3");
            bodyLabel2.text = Localization.Get("autoplay_quit_popup_body4");
        }
    }

    public void OnQuit() {
        if (OnQuitButtonFinish != null) {
            // The callback is attached to the window's close-finish event rather than called now.
            // Because it is added with +=, each OnQuit call adds another handler.
            window.onCloseFinish += (obj) => {
                // ゲームを終了する場合
                OnQuitButtonFinish();
            };
        }
        window.Close();
    }

}
}
