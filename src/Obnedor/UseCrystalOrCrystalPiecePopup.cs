/*
 * Two-button popup that charges either crystals or crystal pieces, chosen in Init by whether any
 * crystals are required. The left button routes through UseCrystal or UseCrystalPiece. With enough
 * balance it posts the decrease in SendMainStatus; with enough of the other currency it opens an
 * exchange popup that calls back into the same check; otherwise it opens the shop. One
 * isPushButton flag blocks repeated presses across these paths and is released only when a nested
 * popup closes. After HideMain has hidden the main panel, the popup ends by destroying itself
 * instead of through the base left-button handling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Obnedor
{
public class UseCrystalOrCrystalPiecePopup : SimpleTwoButtonPopup
{
    // 使用クリスタル/使用クリスタルのチェックボックスをONにしたとき
    public delegate void OnChangeFlag(bool flag);

    [SerializeField] protected GameObject main;
    [SerializeField] protected CrystalView crystalView;
    [SerializeField] protected CrystalPieceView crystalPieceView;
    [SerializeField] protected UIToggle checkBox;
    [SerializeField] protected UILabel checkBoxLabel;
    [SerializeField] protected Transform checkBoxTransform;
    [SerializeField] protected LayoutChanger layoutChanger;
    
    /// <summary>
    /// True whenever Init received a crystal need of 1 or more; the piece path is used otherwise.
    /// </summary>
    protected bool useCrystal;
    protected int needCrystal;
    protected int needCrystalPiece;
    protected bool isPushButton;
    protected ShanghaiSceneManager shanghaiScene;
    
    public OnChangeFlag onChangeFlag;

    /// <summary>
    /// Counts shop visits made while the main panel is hidden.
    /// </summary>
    protected int showShopPopupCount;
    
    // クリスタルピースを使うか
    protected bool useCrystalPiece
    {
        get { return !useCrystal; }
    }
    public virtual bool IsMainDisable
    {
        get
        {
            if(main != null)
            {
                return !main.activeSelf;
            }
            return false;
        }
    }
    
    
    // 初期化
    public void Init(int needCrystal, int needCrystalPiece)
    {
        this.needCrystal = needCrystal;
        this.needCrystalPiece = needCrystalPiece;

        if (needCrystal >= 1)
        {
            useCrystal = true;
        }
        else
        {
            useCrystal = false;
        }
        
        // On the first Init shanghaiScene is still unset here, so only this popup's counters are
        // refreshed.
        UpdateView();
        Title = GetTitle();
        Body = GetBody();
        
        shanghaiScene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
    }
    
    // タイトル文字列を取得
    protected virtual string GetTitle()
    {
        return string.Empty;
    }
    
    // 内容文字列を取得
    protected virtual string GetBody()
    {
        return string.Empty;
    }
    
    // 使用クリスタル/使用クリスタルのチェックボックス
    public void SetUseCheckbox(bool use)
    {
        if(layoutChanger != null)
        {
            layoutChanger.ChangeSendId(use ? 1 : 0);
        }
        // The label key is the same for both states; only the layout id differs, 1 for use and 0
        // otherwise.
        SetCheckboxLabel(Localization.Get("popup_use_crystal_piece_body1"));
    }
    
    // チェックラベル設定
    public void SetCheckboxLabel(string label)
    {
        checkBoxLabel.text = label;
        Vector3 pos = checkBoxTransform.localPosition;
        // Moves the checkbox left of the origin by half the label width plus 4: a 200-wide label
        // puts it at x = -104.
        pos.x = (checkBoxLabel.width * -0.5f) - 4;
        checkBoxTransform.localPosition = pos;
    }

    // 親を非表示に
    public void HideMain()
    {
        // Marks the window not to open, hides the panel and presses the left button at once, so
        // the payment runs with IsMainDisable true and ends through SendMainStatusFinish or
        // TryOnCloseMainDisable.
        window = GetComponent<UIWindow>();
        window.IsStopOpen = true;
        main.SetActive(false);
        OnClickLeftButton();
    }
    
    // 表示更新
    protected void UpdateView()
    {
        crystalView.CrystalCount = ShStatus.CrystalCnt;
        crystalPieceView.CrystalPieceCount = ShStatus.CrystalPieceCnt;
        
        crystalView.gameObject.SetActive(useCrystal);
        crystalPieceView.gameObject.SetActive(useCrystalPiece);
        if (shanghaiScene != null)
        {
            shanghaiScene.UpdateCrystalPieceView();
        }
    }
    
    // 使用決定ボタン
    public override void OnClickLeftButton()
    {
        if(isPushButton)
        {
            return;
        }
        isPushButton = true;

        if (useCrystal)
        {
            UseCrystal();
        }
        else
        {
            UseCrystalPiece();
        }
    }
    
    // 閉じるボタン
    public override void OnClose()
    {
        if(isPushButton)
        {
            return;
        }
        isPushButton = true;

        // 閉じたときのフラグを送る
        if(onChangeFlag != null)
        {
            onChangeFlag(false);
        }
        base.OnClose();
    }
    
    // クリスタルが足りないときの購入ボタン
    private void OnClickBuyButton()
    {
        if (isPushButton)
        {
            return;
        }
        isPushButton = true;

        OpenShopPopup();
    }
    
    // ショップポップアップを開く
    private void OpenShopPopup()
    {
        if (showShopPopupCount > 0)
        {
            TryOnCloseMainDisable();
            return;
        }

        ShopPopup popup = PopupUtil.CreatePopup<ShopPopup>();
        popup.IsSameClose = true;
        popup.OnCloseFinish = () =>
        {
            UpdateView();
            isPushButton = false;

            // In hidden-panel mode the left button is pressed again with the refreshed balance; if
            // still short, OpenShopPopup sees the count and destroys the popup instead of
            // reopening the shop.
            if (IsMainDisable)
            {
                showShopPopupCount++;
                OnClickLeftButton();
            }
        };
    }

    protected virtual void SendMainStatusFinish()
    {
        // With the panel hidden, the left-button handler is called directly and the object
        // destroyed; otherwise the base left-button handling takes over.
        if (IsMainDisable)
        {
            if(OnLeftButtonCloseFinish != null)
            {
                OnLeftButtonCloseFinish();
            }
            TryOnCloseMainDisable();
        }
        else
        {
            base.OnClickLeftButton();
        }
    }
    
    protected virtual void TryOnCloseMainDisable()
    {
        if (IsMainDisable)
        {
            RestoreManualTouchEffect();
            Destroy(gameObject);
        }
    }
    
    // クリスタルを使う
    private void UseCrystal()
    {
        if (ShStatus.CrystalCnt >= needCrystal)
        {
            SendMainStatus(() => SendMainStatusFinish());
        }
        else if (ShStatus.CrystalPieceCnt >= needCrystal * 100)  // クリスタル100個 = クリスタルピース10000個
        {
            // Example: needing 2 crystals with 1 owned but 250 pieces offers 100 pieces for 1
            // crystal, after which UseCrystal checks again.
            OpenTradeCrystalPiecePopup();
        }
        else
        {
            OpenShopPopup();
        }
    }
    
    // クリスタルピースを使う
    private void UseCrystalPiece()
    {
        if (ShStatus.CrystalPieceCnt >= needCrystalPiece)
        {
            SendMainStatus(() => SendMainStatusFinish());
        }
        else
        {
            // クリスタル　1個 = クリスタルピース　100個
            float needCrystal = needCrystalPiece / 100f;
            if (ShStatus.CrystalCnt >= needCrystal)
            {
                OpenTradeCrystalPopup();
            }
            else
            {
                OpenShopPopup();
            }
        }
    }
    
    private void OpenTradeCrystalPopup()
    {
        ExchangeCrystalPopup popup = PopupUtil.CreatePopup<ExchangeCrystalPopup>();
        // The preview values show one crystal turned into 100 pieces.
        popup.InitExchangeCrystalToCrystalPiece(
            ShStatus.CrystalCnt,
            ShStatus.CrystalCnt - 1,
            ShStatus.CrystalPieceCnt,
            ShStatus.CrystalPieceCnt + 100);
        
        popup.OnCloseFinish = () => {
            // Closing the exchange popup frees the buttons and, in hidden-panel mode, destroys
            // this popup.
            isPushButton = false;
            TryOnCloseMainDisable();
        };
        
        popup.OnLeftButtonCloseFinish = () => {
            // Re-runs the piece check with the new balance, which can offer another trade if it is
            // still short.
            UseCrystalPiece();
        };
    }
    
    private void OpenTradeCrystalPiecePopup()
    {
        ExchangeCrystalPopup popup = PopupUtil.CreatePopup<ExchangeCrystalPopup>();
        popup.InitExchangeCrystalPieceToCrystal(
            ShStatus.CrystalCnt,
            ShStatus.CrystalCnt + 1,
            ShStatus.CrystalPieceCnt,
            ShStatus.CrystalPieceCnt - 100);

        popup.OnCloseFinish = () => {
            isPushButton = false;
            TryOnCloseMainDisable();
        };
        
        popup.OnLeftButtonCloseFinish = () => {
            UseCrystal();
        };
    }
    
    private void SendMainStatus(Action callback)
    {
        Indicator.Show();
        // シャンハイ以外の場合リトライ機能なし
        if(SceneManager.GetActiveScene().name == "Shanghai")
        {
            Indicator.SetCallback(() => {
                Indicator.OpenTimeOutPopup(true, () => {
                    SendMainStatus(callback);
                });
            });
        }
        else
        {
            Indicator.SetCallback(() => {
                Indicator.OpenTimeOutPopup(false);
            });
        }

        Dictionary<string, object> param = new Dictionary<string, object>();
        // Sends only the currency in use, with the full amount stored by Init.
        if (useCrystal)
        {
            param.Add("crystal_decrease", needCrystal);
        }
        else
        {
            param.Add("piece_crystal_decrease", needCrystalPiece);
        }

        CommunicationUtil.MainStatus((result) => {
            try
            {
                MainStatus mainStatus = new MainStatus(result);
                // The server's response replaces the local status before the view and the callback
                // read it.
                ShStatus.SetMainStatus(mainStatus);
                
                UpdateView();

                if (callback != null)
                {
                    callback();
                }
            }
            catch (ArgumentException e)
            {
                // A failure while applying the response shows an error popup whose retry resends
                // the same request.
                PopupUtil.CommunicationError(result, true, () => {
                    SendMainStatus(callback);
                });
                DeviceConsole.Log("-SH-:Exception " + e);
            }
            catch (Exception e)
            {
                PopupUtil.CommunicationError(result, true, () => {
                    SendMainStatus(callback);
                });
                DeviceConsole.Log("-SH-:Exception " + e);
            }
            // Runs after both success and failure, so the indicator stops either way.
            Indicator.Stop();
        }, CommunicationUtil.CreateParam(param), true);
    }

    // 使用クリスタル/使用クリスタルのチェックボックスをONにしたとき
    public virtual void OnChangeCheckBox()
    {
        if (onChangeFlag != null)
        {
            // Forwards the checkbox state; OnClose sends false through the same delegate.
            onChangeFlag(checkBox.value);
        }
    }
}
}
