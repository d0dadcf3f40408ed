/*
 * Shows a crystal trade result with crystal and crystal piece counts before and after the trade.
 * The four static counts must be assigned before Start, which draws them once through UpdateView.
 * SetCloseFunction picks a follow-up popup for the close. This happens only in the Shanghai scene
 * and only when the player preference check returns true. The choice depends on the menu button
 * the player selected.
 */
using UnityEngine;

namespace Obnedor {
public class FinishTradeCrystalPopup : SimpleTwoButtonPopup {

  [SerializeField]
   protected CrystalView beforeCrystalView;
  [SerializeField]
  protected CrystalView afterCrystalView;
  [SerializeField]
  protected CrystalPieceView beforeCrystalPieceView;
  [SerializeField]
  protected CrystalPieceView afterCrystalPieceView;

  /// <summary>
  /// Static, so the values are set before the popup exists and are shared by every instance.
  /// </summary>
  public static int beforeCrystalCnt;
  public static int beforeCrystalPieceCnt;
  public static int afterCrystalCnt;
  public static int afterCrystalPieceCnt;
  protected bool isPushButton = false;

	protected override void Start() {
    base.Start();
    UpdateView();
	}
		
	private void SetCloseFunction() {
    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Shanghai") {
      var shanghaiScene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
      
      bool isDisableCrystalTradePopup = PlayerPrefsManager.IsDisableUseCrystalPiecePopup();

      if (isDisableCrystalTradePopup) {
        // Retry always queues RetryPopup. Undo queues NormalDeadlockPopup only when the board is
        // deadlocked. Any other selection leaves OnCloseFinish as it was.
        switch (shanghaiScene.SelectMenu) {

        // リトライ
        case MainGameMenu.ButtonType.Retry:
          OnCloseFinish = delegate {
            PopupUtil.CreatePopup<RetryPopup>();
          };
          break;

        // やり直し
        case MainGameMenu.ButtonType.Undo:
          if (shanghaiScene.IsDeadlocked) {
            OnCloseFinish = delegate {
              PopupUtil.CreatePopup<NormalDeadlockPopup>();
            };
          }
          break;
        }
      }
    }
	}

  /// <summary>
  /// ビューの更新処理.
  /// </summary>
  public virtual void UpdateView() {
    // Virtual, so subclasses can replace what is drawn. Here it copies the static counts straight
    // into the views.
    beforeCrystalView.CrystalCount = beforeCrystalCnt;
    beforeCrystalPieceView.CrystalPieceCount = beforeCrystalPieceCnt;
    afterCrystalView.CrystalCount = afterCrystalCnt;
    afterCrystalPieceView.CrystalPieceCount = afterCrystalPieceCnt;
  }
}
}
