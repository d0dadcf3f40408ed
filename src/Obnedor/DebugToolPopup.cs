/*
 * Runs a debug popup whose buttons edit local and server player data: adding crystals and pieces,
 * unlocking stages up to an entered area and stage, switching debug flags, clearing PlayerPrefs
 * and the asset bundle cache, writing a random test save, and calling the ad manager's debug
 * hooks. Unlocking sends a stage clear to the server, and then a coroutine refreshes stage info
 * and main status in sequence while the indicator is shown. On close, the preload toggle is
 * compared with the value read at Start, and a change leads to a popup that quits the app.
 */
using UnityEngine;
using System.Collections;
namespace Obnedor
{
/// <summary>
/// デバッグ用ポップアップ
/// </summary>
public class DebugToolPopup : SimplePopup
{
    [SerializeField]
    private UIInput addCrystalInput;
    [SerializeField]
    private UIInput addCrystalPieceInput;
    [SerializeField]
    private UIInput areaInput;
    [SerializeField]
    private UIInput stageInput;
    [SerializeField]
    private UIInput hardAreaInput;
    [SerializeField]
    private UIInput hardStageInput;
    [SerializeField]
    private UIToggle changeFlgToggle;
    [SerializeField]
    private UIToggle changeHintToggle;
    [SerializeField]
    private UIToggle changeAssetBundlePreLoad;
    [SerializeField]
    private UIScrollBar scrollBar;

    /// <summary>
    /// Preload setting read at Start; it stays false when no TitleSceneManager is found, so on
    /// close a toggle that is on counts as a change.
    /// </summary>
    private bool preloadFlg;

    protected override void Start()
    {
        base.Start();
        changeFlgToggle.value = Renvotor.DebugTool.REVERSE_USE_PIECE;
        changeHintToggle.value = Renvotor.DebugTool.ON_HINT;

        var sc = ShanghaiTools.FindObject<TitleSceneManager>();
        if (sc)
        {
            preloadFlg = sc.GetAssetBundlePreLoadFlg();
            changeAssetBundlePreLoad.value = preloadFlg;
        }
        //デフォルト位置
        scrollBar.value = 0.0f;
    }

    private void OnClickAddCrystalButton()
    {
        // int.Parse throws on an empty or non-numeric field, so the input must hold a plain
        // integer.
        var num = int.Parse(this.addCrystalInput.value);
        Renvotor.DebugTool.AddCrystal(num, null);
    }

    private void OnClickAddCrystalPieceButton()
    {
        var num = int.Parse(this.addCrystalPieceInput.value);
        Renvotor.DebugTool.AddCrystalPiece(num);
    }

    private void OnClickUnlockNormalStageButton()
    {
        var area = int.Parse(areaInput.value);
        var stage = int.Parse(stageInput.value);
        UnlockStageInfo(false, area, stage);
        // The current stage and the later areas are set right away, without waiting for the server
        // clear that UnlockStageInfo has started.
        this.dataManager.ShStatus.SetCurrentStage(false, StageDataUtil.GetSelectedAreaByIndex(area), stage);
        ResetCurrentStage(false, area);
    }

    private void OnClickUnlockHardStageButton()
    {
        var area = int.Parse(hardAreaInput.value);
        var stage = int.Parse(hardStageInput.value);
        UnlockStageInfo(true, area, stage);
        this.dataManager.ShStatus.SetCurrentStage(true, StageDataUtil.GetSelectedAreaByIndex(area), stage);
        ResetCurrentStage(true, area);
    }

    private void ResetCurrentStage(bool isHard, int area)
    {
        // Every area after the given one, up to 14, gets current stage 0; for example, area 12
        // resets areas 13 and 14, and area 14 or above resets none.
        if (area < 14)
        { //最終エリア以外
            for (var i = area + 1; i <= 14; i++)
            {
                this.dataManager.ShStatus.SetCurrentStage(isHard, StageDataUtil.GetSelectedAreaByIndex(i), 0);
            }
        }
    }

    private void UnlockStageInfo(bool isHard, int area, int stage)
    {
        Indicator.Show();
        // The indicator shown here stays up until UpdateStageInfo finishes its last request.
        Renvotor.DebugTool.SendStageClear(isHard, area, stage, () =>
        {
            StartCoroutine(UpdateStageInfo(isHard, area, stage));
        });
    }

    private IEnumerator UpdateStageInfo(bool isHard, int area, int stage)
    {
        //カレントデータ更新
        var ss = this.dataManager.ShStatus;
        // Only the max fields of the chosen difficulty are overwritten before the server refresh.
        if (isHard)
        {
            ss.MaxAreaHard = area;
            ss.MaxStageHard = stage;
        }
        else
        {
            ss.MaxArea = area;
            ss.MaxStage = stage;
        }

        var finish = false;
        // Both the success and the failure callback set finish, so the coroutine moves on either
        // way; until then it polls once per frame.
        dataManager.stageDataManager.SendGetStageInfo(ss.CurrentArea, () =>
        {
            finish = true;
        }, () =>
        {
            finish = true;
        });

        while (!finish)
        {
            yield return null;
        }

        if (ss.CurrentArea != ss.CurrentAreaHard)
        { //表裏同じエリアではない場合表エリアでのプレイが未設定
            finish = false;

            dataManager.stageDataManager.SendGetStageInfo(ss.CurrentAreaHard, () =>
            {
                finish = true;
            }, () =>
            {
                finish = true;
            });

            while (!finish)
            {
                yield return null;
            }
        }

        finish = false;

        dataManager.UpdateMainStatus(() =>
        {
            finish = true;
        });

        while (!finish)
        {
            yield return null;
        }

        // Max stage is recomputed only after the main status update has completed.
        dataManager.stageDataManager.UpdateMaxStage();
        Indicator.Stop();
    }

	/// <summary>
	/// デバッグツールポップアップの回廊ヒントON,OFF切り替えボタンが押された
	/// </summary>
	public void OnClickShowFreeSeltaroButton()
    {
        Renvotor.DebugTool.ON_HINT = changeHintToggle.value;
	}

	/// <summary>
	/// デバッグツールポップアップのクリスタルの欠片使用金額反映OFF,ON切り替えボタンが押された
	/// </summary>
	public void OnClickChangeUseCrystalPieceButton()
	{
		Renvotor.DebugTool.REVERSE_USE_PIECE = changeFlgToggle.value;
	}

	public void OnClickShowPlayerPrefsButton() {
		DeviceConsole.Log (PlayerPrefsManager.ShowData ());
	}

	/// <summary>
	/// デバッグツールポップアップのPlayerPrefs情報削除ボタンが押された
	/// </summary>
	public void OnClickDeletePlayerPrefsButton(){
		PlayerPrefs.DeleteAll ();
		// Save writes the cleared state to disk at once instead of waiting for the app to quit.
		PlayerPrefs.Save ();
	}

    public void OnClickAssetBundlePreLoadChangeButton()
    {
    }
	
    /// <summary>
    /// AssetBundleのキャッシュ削除
    /// </summary>
    private void OnClickCleanCacheButton() {
		Shanghai.ResourceManager.DeleteAllFile ();
	}
    public void OnClickResetCurrentAreaButton()
    {
        var data = UserDataUtil.GetShanghaiStatus();
        // Both the normal and the hard current area are set to MOUSE on the status object.
        data.CurrentArea = data.CurrentAreaHard = SELECTED_AREA.MOUSE;
    }

    /// <summary>
    /// テストセーブデータを作成する
    /// </summary>
    private void OnClickInitRestoreButton()
    {
        // The purchase stage is reset to -1 before a new SaveDataVer1 is built and written.
        PlayerPrefsManager.SetPurchaseStage(-1);
        var saveData = new SaveDataVer1();

        // Random.Range with ints excludes the maximum, so paymentCount is 1 to 4 and stageCount is
        // paymentCount times 20 plus 1 to 4; for example, 3 payments give 61 to 64 cleared stages.
        var paymentCount = UnityEngine.Random.Range(1, 5);
        var stageCount = paymentCount * 20 + UnityEngine.Random.Range(1, 5);

        for (var i = 1; i <= 5; i++)
        {
            // Five payment flags are written, and the first paymentCount of them are true.
            saveData.Payments.Add(i <= paymentCount);
        }

        for (var stageNo = 1; stageNo <= 105; stageNo++)
        {
            var stage = new SaveDataVer1.StageData();
            stage.score = -1;
            // All 105 stages are written; cleared ones get a score from 100 to 9999 and clear set,
            // and the rest keep score -1 with clear left unset.
            if (stageNo <= stageCount)
            {
                stage.score = UnityEngine.Random.Range(100, 10000);
                stage.clear = true;
            }

            saveData.StageDatas.Add(stage);
        }

        saveData.WriteData();

        // The info popup opens only after this popup finishes closing, and closing that info popup
        // quits the application.
        OnCloseFinish = () =>
        {
            var popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = "情報";
            popup.Body = string.Format("テストセーブデータを\n作成しました。\n\nステージ：【{0}】までクリア\n購入：【{1}】\n\nアプリを再起動してください", stageCount, paymentCount);
            popup.OnCloseFinish = () =>
            {
                Application.Quit();
            };
        };

        OnClose();
    }
    
    private void OnClickResetShowReviewButton()
    {
        PlayerPrefsManager.SetShowReview(true);
    }

    /// <summary>
    /// クリスタルポップアップを再表示させるためのデバッグ用
    /// </summary>
    private void OnClickResetDisableUseCrystalPieceButton()
    {
        PlayerPrefsManager.SetDisableUseCrystalPiecePopupFlg(false);
        PlayerPrefsManager.SetDisableCrystalConfirmFromHint(false);
    }

    private void OnClickResetTutorialButton()
    {
        PlayerPrefsManager.SetAllFinishTutorial(false);
    }

    private void OnClickFinishTutorialButton()
    {
        PlayerPrefsManager.SetAllFinishTutorial(true);
    }

    private void OnAdVideoSetFinishMainTimer()
    {
        var adManager = commonManager.GetOptionManager<AdManager>();
        // Each ad debug hook runs only when the ad option manager exists.
        if (adManager)
        {
            adManager.Debug_SetFinishMainTimer();
        }

    }

    private void OnAdVideoResetWatchCount()
    {
        var adManager = commonManager.GetOptionManager<AdManager>();
        if (adManager)
        {
            adManager.Debug_SetWatchCountZero();
        }
    }

    private void OnSetStaminaEmpty()
    {
        var adManager = commonManager.GetOptionManager<AdManager>();
        if(adManager)
        {
            adManager.Debug_SetStaminaEmpty();
        }
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public override void OnClose()
    {
        // A changed preload toggle replaces OnCloseFinish with a restart notice that quits on
        // close; otherwise any OnCloseFinish already set is left as it is.
        if (preloadFlg != changeAssetBundlePreLoad.value)
        {
            OnCloseFinish = () =>
            {
                var popup = PopupUtil.CreatePopup<SimplePopup>();
                popup.Title = "デバッグ情報";
                popup.Body = "再起動が必要です。\n\nアプリを停止します。";
                popup.OnCloseFinish = () =>
                {
                    Application.Quit();
                };
            };
        }

        base.OnClose();
    }
}
}
