/*
 * Shows the deadlock popup, which offers undo, stage review or give-up, reads the undo allowance
 * from the current scene, and redraws the undo button on start and whenever the app resumes. The
 * resume refresh and the undo click share the isPushButton flag, so a click is ignored while a
 * status fetch is pending. Once undo starts, the popup closes and the undo is sent to the scene by
 * message name.
 */
using UnityEngine;
namespace Obnedor {
/// <summary>
/// 詰まってるときのポップアップ
/// </summary>
public class DeadlockPopup : SimpleTwoButtonPopup
{
    [SerializeField]
    protected MainGameOperationButton undoButton;

    protected bool isPushButton = false;

    protected override void Start()
    {
        base.Start();
        UpdateView();
    }

	protected void OnApplicationPause(bool pause) {
		if (!pause) {
			if (isPushButton)
				return;

			isPushButton = true;

			// The view is redrawn only after the status fetch returns, and the flag stops repeated
			// resumes from stacking requests.
			CommunicationUtil.CallGetMainStatus(()=>{
				isPushButton = false;
				UpdateView();
			});
		}
	}


    protected virtual void UpdateView()
    {
        var scene = ShanghaiTools.FindObject<ShanghaiSceneBase>();
        undoButton.SetData(scene.Counter.Undo);
        if (!CanUndo())
        {
            undoButton.DisableButton();
        }

        scene.UpdateButtonLabel();
    }

    protected bool CanUndo()
    {
        var ss = UserDataUtil.GetShanghaiStatus();
        var scene = ShanghaiTools.FindObject<ShanghaiSceneBase>();
        // Undo is limited by the free count only when pieces are not used or the scene is the
        // unlimited one; for example, with RemainingFree 0 in that case undo is refused, and in
        // every other case it is allowed.
        if (!ss.UsePiece || scene is Unlimited_ShanghaiSceneManager)
        { // 無限回廊は牌最大個数足りなくなったら使用時に牌を追加しに行く不具合を消すために一時的に無い前提で処理を行う
            if (scene.Counter.Undo.RemainingFree <= 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// やり直しボタンを押したとき
    /// </summary>
    protected virtual void OnClickUndoButton()
    {
        if (isPushButton)
            return;
        if (!CanUndo())
            return;

        // The flag is not cleared again here, so later clicks are ignored while the popup closes.
        isPushButton = true;
        OnCloseFinish = () =>
        {
            OnUndo();
        };

        base.OnClose();
    }

    protected void OnClickConfirmStageButton()
    {
        var scene = ShanghaiTools.FindObject<ShanghaiSceneBase>();
        OnCloseFinish = () =>
        {
            scene.ReView();
        };
        OnClose();
    }

    protected virtual void OnClickGiveUpButton()
    {
    }

    /// <summary>
    /// やり直し
    /// </summary>
    protected void OnUndo()
    {
        var scene = ShanghaiTools.FindObject<ShanghaiSceneBase>();
        scene.SendMessage("UndoLastMinuteGetSeltaroBGM");
    }

    public virtual void PlayInfiniteOperationsAnimation()
    {
        this.undoButton.PlayAnimation();
    }
}
}
