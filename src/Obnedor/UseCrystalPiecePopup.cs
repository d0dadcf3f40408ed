/*
 * Popup asking the player to spend crystal pieces on a hint, undo or retry in the Shanghai scene.
 * Start wires the window events. Touches are unblocked once the popup opens. Confirming re-checks
 * the balance and then calls the scene method for the current ButtonType. Closing shows the
 * deadlock popup if the board is stuck. Setting ButtonType computes the piece cost and rebuilds
 * the text, so callers set it right after creating the popup, and a shortage opens a separate
 * popup that can lead back to a fresh copy of this one.
 */
using UnityEngine;
using System;

namespace Obnedor
{
public class UseCrystalPiecePopup : SimpleTwoButtonPopup
{
    [SerializeField] private CrystalPieceView crystalPieceView;
    [SerializeField] private UIToggle checkBoxToggle;
    
    private ShanghaiSceneManager shanghaiScene;
    private MainGameMenu.ButtonType buttonType;
    private int needCrystalPieceCount;

    private bool isPushButton;

    protected override void Start()
    {
        base.Start();
        shanghaiScene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
        OnOpenFinish += () => {
            shanghaiScene.EnableTouchBlocker(false);
        };
        // Assigned, not added, so it replaces any earlier handler; the balance is checked at
        // confirmation, not when the popup opens.
        OnLeftButtonCloseFinish = () => {
            // クリスタルピースが足りないなら、クリスタル使用時のポップアップ
            if(CanPayment() == false)
            {
                OpenShortageCrystalPiecePopup();
                return;
            }
            
            // ゲーム再開
            switch (ButtonType)
            {
                case MainGameMenu.ButtonType.Hint:
                    shanghaiScene.UseCrystalPieceHint();
                    break;
                case MainGameMenu.ButtonType.Undo:
                    shanghaiScene.UseCrystalPieceUndo();
                    break;
                case MainGameMenu.ButtonType.Retry:
                    shanghaiScene.UseCrystalPieceRetry();
                    break;
                default:
                    break;
            }
        };
        OnCloseFinish = () => {
            if (shanghaiScene.IsDeadlocked)
            {
                PopupUtil.CreatePopup<NormalDeadlockPopup>();
            }
        };
    }
    
    // ボタンタイプを設定
    public MainGameMenu.ButtonType ButtonType
    {
        get { return buttonType; }
        set
        {
            buttonType = value;
            // Every assignment recomputes the cost and refreshes the text and the balance shown.
            needCrystalPieceCount = MainGameMenu.GetNeedCrystalPieceCount(value);
            UpdateView();
        }
    }
    
    // アドモブビデオボタンを押したとき
    public Action OnAdVideoClick
    {
        get;
        set;
    }
    
    // 表示更新
    private void UpdateView()
    {
        PopupUtil.CallOnLocalize(gameObject);
        UpdateBodyText();
        UpdateCrystalPieceView();
    }
    
    // 内容文字列の更新
    private void UpdateBodyText()
    {
        // Example: cost 30 with the Hint type fills the template with 30 and, in brackets, the
        // localized text under the key Hint.
        string body = String.Format(Localization.Get("popup_use_crystal_piece_body0"), needCrystalPieceCount, "【" + Localization.Get(ButtonType.ToString()) + "】");

        // リトライを使う場合はボタンが使用できなくなる旨を追記する
        if(ButtonType == MainGameMenu.ButtonType.Retry)
        {
            body = body + "\n" + Localization.Get("popup_retry_body_use_crystal_piece");
        }
        
        Body = body;
    }
    
    // クリスタルピースTextの更新
    private void UpdateCrystalPieceView()
    {
        ShanghaiStatus shStatus = UserDataUtil.GetShanghaiStatus();
        crystalPieceView.CrystalPieceCount = shStatus.CrystalPieceCnt;
    }
    
    // OKが押された時の処理.
    public override void OnClickLeftButton()
    {
        if(isPushButton)
        {
            return;
        }
        isPushButton = true;
        base.OnClickLeftButton();
    }
    
    public override void OnClose()
    {
        // Closing normally clears the stored disable flag that the checkbox sets.
        PlayerPrefsManager.SetDisableUseCrystalPiecePopupFlg(false);
        base.OnClose();
    }
    
    private void OnClickUnlockButton()
    {
        // Replaces the deadlock check with the unlimited-item popup, and calls base.OnClose so the
        // disable flag is left as it is.
        OnCloseFinish = () => {
            PopupUtil.CreatePopup<UnlimitedItemPopup>();
        };
        
        base.OnClose();
    }
    
    // シャンハイクリスタルピースが足りているか
    private bool CanPayment()
    {
        ShanghaiStatus shStatus = UserDataUtil.GetShanghaiStatus();
        int needCrystalPiece = MainGameMenu.GetNeedCrystalPieceCount(ButtonType);
        
        return shStatus.CrystalPieceCnt >= needCrystalPiece;
    }
    
    // クリスタルピースが足りないときのポップアップ
    private void OpenShortageCrystalPiecePopup()
    {
        ShortageCrystalPiecePopup popup = PopupUtil.CreatePopup<ShortageCrystalPiecePopup>();
        
        // Leads back to a new copy of this popup with the same button type.
        popup.OnNextPopupCloseFinish = () => {
            OpenUseCrystalPiecePopup();
        };
        
        if (shanghaiScene.IsDeadlocked)
        {
            // A deadlocked board shows its popup; otherwise the disable flag is cleared.
            popup.OnCloseFinish = () => {
                PopupUtil.CreatePopup<NormalDeadlockPopup>();
            };
        }
        else
        {
            popup.OnCloseFinish = () => {
                PlayerPrefsManager.SetDisableUseCrystalPiecePopupFlg(false);
            };
        }
    }

    private void OpenUseCrystalPiecePopup()
    {
        UseCrystalPiecePopup popup = PopupUtil.CreatePopup<UseCrystalPiecePopup>();
        popup.ButtonType = ButtonType;
    }

    public void OnChangeCheckBox()
    {
        // Stores the checkbox state as the disable flag; OnClose and the shortage path reset it to
        // false.
        PlayerPrefsManager.SetDisableUseCrystalPiecePopupFlg(checkBoxToggle.value);
    }
}
}
