/*
 * Runs a base popup for trading crystals against crystal pieces in either direction. Each Init
 * method fills the before and after counts, puts the crystal and piece groups on the source and
 * target anchors to show the trade direction, picks the body text and finds the scene. The left
 * button sends one exchange request. On success the status is stored, the scene's piece view is
 * refreshed, this popup hides and a finish popup opens; when that popup closes, FinishExchange
 * runs the left-button callback and destroys this popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace Obnedor
{
/// <summary>
/// クリスタルと欠片を交換するポップアップのベースクラス
/// </summary>
public class ExchangeCrystalPopup : SimpleTwoButtonPopup
{
    [SerializeField]
    protected CrystalView beforeCrystalView;
    [SerializeField]
    protected CrystalView afterCrystalView;
              
    [SerializeField]
    protected CrystalPieceView beforeCrystalPieceView;
    [SerializeField]
    protected CrystalPieceView afterCrystalPieceView;

    [SerializeField]
    protected Transform crystalRoot;

    [SerializeField]
    protected Transform crystalPieceRoot;

    [SerializeField]
    protected Transform anchorSource;

    [SerializeField]
    protected Transform anchorTarget;

    protected bool isPushButton = false;

    /// <summary>
    /// True for crystal to piece and false for piece to crystal; SendExchange and
    /// OpenFinishTradeCrystalPopup both branch on it.
    /// </summary>
    protected bool exchangeCrystalToCrystalPiece;

    protected ShanghaiSceneManager shanghaiScene;

    protected bool exchangeCrystalPieceToCrystal
    {
        get
        {
            return !exchangeCrystalToCrystalPiece;
        }
    }

    public void InitExchangeCrystalToCrystalPiece(int beforeCrystal, int afterCrystal, int beforeCrystalPiece, int afterCrystalPiece)
    {
        SetView(beforeCrystal, afterCrystal, beforeCrystalPiece, afterCrystalPiece);

        // The crystal group sits on the source anchor and the pieces on the target; the other Init
        // swaps them.
        this.crystalRoot.localPosition = this.anchorSource.localPosition;
        this.crystalPieceRoot.localPosition = this.anchorTarget.localPosition;

        exchangeCrystalToCrystalPiece = true;
        this.Body = Localization.Get("popup_shortage_crystal_piece_body");

        Init();
    }

    public void InitExchangeCrystalPieceToCrystal(int beforeCrystal, int afterCrystal, int beforeCrystalPiece, int afterCrystalPiece)
    {
        SetView(beforeCrystal, afterCrystal, beforeCrystalPiece, afterCrystalPiece);

        this.crystalPieceRoot.localPosition = this.anchorSource.localPosition;
        this.crystalRoot.localPosition = this.anchorTarget.localPosition;
        exchangeCrystalToCrystalPiece = false;
        this.Body = Localization.Get("popup_trade_crystal_body");

        Init();
    }

    protected void SetView(int beforeCrystal, int afterCrystal, int beforeCrystalPiece, int afterCrystalPiece)
    {
        beforeCrystalView.CrystalCount = beforeCrystal;
        afterCrystalView.CrystalCount = afterCrystal;

        beforeCrystalPieceView.CrystalPieceCount = beforeCrystalPiece;
        afterCrystalPieceView.CrystalPieceCount = afterCrystalPiece;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected void Init()
    {
        shanghaiScene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
    }

    protected void UpdateView()
    {
        // shanghaiScene is null until Init runs, or when no ShanghaiSceneManager exists, and then
        // the refresh is skipped.
        if (this.shanghaiScene != null)
        {
            this.shanghaiScene.UpdateCrystalPieceView();
        }
    }

    public override void OnClickLeftButton()
    {
        // isPushButton blocks repeated sends; only a failed exchange clears it again, through the
        // error popup callback.
        if (isPushButton)
            return;
        isPushButton = true;

        SendExchange();
    }

    protected void OpenFinishTradeCrystalPopup()
    {
        this.gameObject.SetActive(false);
        var popup = PopupUtil.CreatePopup<FinishTradeCrystalPopup>();

        // The before counts are rebuilt from the status after the exchange, using a difference of
        // one crystal against 100 pieces; for example, ending with 4 crystals and 150 pieces, a
        // crystal-to-piece trade shows 5 and 50 as the before counts.
        if (exchangeCrystalToCrystalPiece)
        {
            FinishTradeCrystalPopup.beforeCrystalCnt = ShStatus.CrystalCnt + 1;
            FinishTradeCrystalPopup.afterCrystalCnt = ShStatus.CrystalCnt;

            FinishTradeCrystalPopup.beforeCrystalPieceCnt = ShStatus.CrystalPieceCnt - 100;
            FinishTradeCrystalPopup.afterCrystalPieceCnt = ShStatus.CrystalPieceCnt;
        }
        else
        {
            FinishTradeCrystalPopup.beforeCrystalCnt = ShStatus.CrystalCnt - 1;
            FinishTradeCrystalPopup.afterCrystalCnt = ShStatus.CrystalCnt;

            FinishTradeCrystalPopup.beforeCrystalPieceCnt = ShStatus.CrystalPieceCnt + 100;
            FinishTradeCrystalPopup.afterCrystalPieceCnt = ShStatus.CrystalPieceCnt;
        }

        popup.OnCloseFinish = FinishExchange;
    }

    protected virtual void FinishExchange()
    {
        if (OnLeftButtonCloseFinish != null)
        {
            OnLeftButtonCloseFinish();
        }

        // This popup was only hidden when the finish popup opened, so it is destroyed here, after
        // the callback.
        GameObject.Destroy(this.gameObject);
    }

    protected void SendExchange()
    {
        Indicator.Show();
        // If the indicator times out, the timeout popup is opened with no callback.
        Indicator.SetCallback(() =>
        {
            Indicator.OpenTimeOutPopup(false, null);
        });

        var param = new Dictionary<string, object>();

        // One unit is requested, under a key chosen by the trade direction.
        if (exchangeCrystalToCrystalPiece)
        {
            param.Add("exchange_piece_crystal", 1);
        }
        else
        {
            param.Add("exchange_crystal", 1);
        }

        CommunicationUtil.MainStatus((result)=>{
            try
            {
                var mainStatus = new MainStatus(result);
                ShStatus.SetMainStatus(mainStatus);
                UpdateView();
                OpenFinishTradeCrystalPopup();
			}
			catch (ArgumentException e)
			{
				// A failed parse shows the communication error, and isPushButton is cleared when
				// that popup closes so the button works again.
				PopupUtil.CommunicationError(result, false,
					()=>{
						isPushButton = false;
					}, string.Empty);
				DeviceConsole.Log(string.Format("-SH-:Exception {0}", e));
			}
			catch (Exception e)
			{
				PopupUtil.CommunicationError(result, false,
					()=>{
						isPushButton = false;
					}, string.Empty);
				DeviceConsole.Log(string.Format("-SH-:Exception {0}", e));
			}
            // The indicator stops after either the success path or the error path.
            Indicator.Stop();
        }, CommunicationUtil.CreateParam(param), true);

    }
}
}
