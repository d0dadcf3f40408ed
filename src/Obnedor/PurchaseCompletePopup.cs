/*
 * Shows a crystal count before and after a purchase, set through UpdateView on two crystal views.
 */
namespace Obnedor
{
    public class PurchaseCompletePopup : SimplePopup
    {
        [UnityEngine.SerializeField]
        private CrystalView beforeView;

        [UnityEngine.SerializeField]
        private CrystalView afterView;

        public void UpdateView(int beforeCnt, int afterCnt)
        {
            this.beforeView.CrystalCount = beforeCnt;
            this.afterView.CrystalCount = afterCnt;
        }
    }
}
