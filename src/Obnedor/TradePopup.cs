/*
 * Shows the player's current crystal and crystal piece counts from the saved status when the popup
 * starts.
 */
using static Renvotor.DebugTool;
using UnityEngine;

namespace Obnedor
{
  public class TradePopup : SimplePopup
  {
    [SerializeField]
    private CrystalView crystalView;

    [SerializeField]
    private CrystalPieceView crystalPieceView;

    protected override void Start()
    {
      base.Start();
      // Filled once after base.Start; nothing here refreshes the counts later.
      UpdateView();
    }

    private void UpdateView()
    {
      var status = UserDataUtil.GetShanghaiStatus();

      crystalView.CrystalCount = status.CrystalCnt;
      crystalPieceView.CrystalPieceCount = status.CrystalPieceCnt;
    }
  }
}
