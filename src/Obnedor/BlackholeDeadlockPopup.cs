/*
 * Deadlock popup variant for the unlimited scene that adds a shuffle button fed by the scene
 * manager's shuffle counter, plus pause and give-up flows. Each button either closes this popup
 * and then calls into the scene manager from OnCloseFinish, or opens a confirmation popup.
 * isPushButton blocks further pause and give-up taps until that confirmation has closed.
 */
using UnityEngine;

namespace Obnedor
{
public class BlackholeDeadlockPopup : DeadlockPopup
{
    [SerializeField]
    MainGameOperationButton shuffleButton;

    protected override void UpdateView()
    {
        base.UpdateView();

        Unlimited_ShanghaiSceneManager sceneManager = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();

        // The button shows the remaining shuffle count. CanShuffle reads the count back from the
        // button, so this must run before any shuffle tap.
        shuffleButton.SetData(sceneManager.Counter.Shuffle);

        // With no shuffles left the button is disabled, and OnClickShuffleButton checks the count
        // again.
        if(!CanShuffle())
        {
            shuffleButton.DisableButton();
        }
    }

    private void OnClickShuffleButton()
    {
        if (!CanShuffle()) return;

        // The shuffle runs from OnCloseFinish, after this popup has finished closing.
        OnCloseFinish = () =>
        {
            OnShuffle();
        };
        OnClose();
    }

    /// <summary>
    /// ポーズボタンをタップ
    /// </summary>
    private void OnClickPauseButton()
    {
        // The flag is cleared only by the confirmation popup's OnCloseFinish, so taps stay blocked
        // while that popup is open.
        if (isPushButton) return;
        isPushButton = true;

        OpenStopGameMainPopup();
    }

    /// <summary>
    /// シャッフル
    /// </summary>
    private void OnShuffle()
    {
        Unlimited_ShanghaiSceneManager sceneManager = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();
        sceneManager.OnShuffle();
    }

    private bool CanShuffle()
    {
        return (shuffleButton.Count > 0);
    }

    /// <summary>
    /// ギブアップボタンをタップ
    /// </summary>
    protected override void OnClickGiveUpButton()
    {
        if (isPushButton) return;
        isPushButton = true;

        OpenGiveUpPopup();
    }

    /// <summary>
    /// 「ブラックホールから出られなくなるじゃないか！」ポップアップを開く
    /// </summary>
    private void OpenGiveUpPopup()
    {
        GiveUpPopup popup = PopupUtil.CreatePopup<GiveUpPopup>(true, true);
        popup.Title = Localization.Get("popup_give_up_title_0");
        popup.CurrentBossStageCount = 1;
        popup.Body = Localization.Get("popup_give_up_body_bh"); // 出られなくなる
        // Confirming the give-up closes this popup first. Then, in this order, the scene ends the
        // game and opens the game-over popup.
        popup.OnLeftButtonCloseFinish = () => {
            Unlimited_ShanghaiSceneManager sceneManager = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();

            OnCloseFinish = () =>
            {
                sceneManager.GameOver();
                sceneManager.OpenGameOverPopup();
            };
            OnClose();
        };
        // Re-enables taps on this popup once the confirmation has closed.
        popup.OnCloseFinish = () =>
        {
            isPushButton = false;
        };
    }

    /// <summary>
    /// 「プレイ中のステージです。中断しますか？」ポップアップを開く
    /// </summary>
    private void OpenStopGameMainPopup() {

        SimpleTwoButtonPopup popup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>(true, true);
        popup.Title = Localization.Get("popup_give_up_title_1");
        popup.Body = Localization.Get("popup_side_story_giveup_body");
        // Confirming leaves the stage through ExitOnTheWay after this popup closes.
        popup.OnLeftButtonCloseFinish = () => {
            Unlimited_ShanghaiSceneManager sceneManager = ShanghaiTools.FindObject<Unlimited_ShanghaiSceneManager>();

            OnCloseFinish = () =>
            {
                sceneManager.ExitOnTheWay();
            };
            OnClose();
        };
        popup.OnCloseFinish = () =>
        {
            isPushButton = false;
        };
    }
}
}
