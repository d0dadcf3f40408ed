/*
 * Shows crystal and crystal piece totals before and after receiving all presents. Each setter
 * recomputes its pair from the current user status: the current total is the after value, and the
 * received amount is subtracted from it for the before value.
 */
using UnityEngine;

namespace Obnedor
{
    public class ConfirmAllReceivePresentPopup : SimplePopup
    {
        [SerializeField]
        CrystalView beforeCrystalView;
        [SerializeField]
        CrystalView afterCrystalView;
        [SerializeField]
        CrystalPieceView beforeCrystalPieceView;
        [SerializeField]
        CrystalPieceView afterCrystalPieceView;

        int getCrystalCount;
        public int GetCrystalCount
        {
            get
            {
                return getCrystalCount;
            }
            set
            {
                getCrystalCount = value;
                UpdateCrystalView();
            }
        }

        int getCrystalPieceCount;
        public int GetCrystalPieceCount
        {
            get
            {
                return getCrystalPieceCount;
            }
            set
            {
                getCrystalPieceCount = value;
                UpdateCrystalPieceView();
            }
        }

        void UpdateCrystalView()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            // The stored count is taken to already include the received crystals: with 120 held
            // and 20 received, before shows 100 and after shows 120.
            beforeCrystalView.CrystalCount = shanghaiStatus.CrystalCnt - GetCrystalCount;
            afterCrystalView.CrystalCount = shanghaiStatus.CrystalCnt;
        }

        void UpdateCrystalPieceView()
        {
            ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            // Same derivation as the crystal pair, using the piece count.
            beforeCrystalPieceView.CrystalPieceCount = shanghaiStatus.CrystalPieceCnt - GetCrystalPieceCount;
            afterCrystalPieceView.CrystalPieceCount = shanghaiStatus.CrystalPieceCnt;
        }
    }
}
