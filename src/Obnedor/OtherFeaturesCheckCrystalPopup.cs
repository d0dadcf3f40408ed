/*
 * Shows the piece, free and paid crystal counts right-aligned to the width of the longest count.
 * Each digit missing from a shorter count is made up with two leading spaces.
 */
using UnityEngine;

namespace Obnedor
{
    public class OtherFeaturesCheckCrystalPopup : SimplePopup
    {
        [SerializeField]
        private UILabel pieceFreeLabel;

        [SerializeField]
        private UILabel crystalFreeLabel;

        [SerializeField]
        private UILabel crystalPaidLabel;

        protected override void Start()
        {
            base.Start();
            ShanghaiStatus shStatus = dataManager.ShStatus;
            var maxValue = 0;
            maxValue = Mathf.Max(maxValue, shStatus.CrystalPieceCnt);
            maxValue = Mathf.Max(maxValue, shStatus.CrystalFreeCnt);
            maxValue = Mathf.Max(maxValue, shStatus.CrystalPaidCnt);
            // The digit count of the largest value sets the target width. For counts 1234, 5 and
            // 0, the width is 4.
            var maxValueDigit = maxValue.ToString().Length;
            
            pieceFreeLabel.text = GetPaddingNum(maxValueDigit, shStatus.CrystalPieceCnt);
            crystalFreeLabel.text = GetPaddingNum(maxValueDigit, shStatus.CrystalFreeCnt);
            crystalPaidLabel.text = GetPaddingNum(maxValueDigit, shStatus.CrystalPaidCnt);

			PopupUtil.CallOnLocalize(gameObject);
        }

        private string GetPaddingNum(int digit, int num)
        {
            var numstr = num.ToString();
            var numstrDigit = numstr.Length;
            if (numstrDigit < digit)
            {
                // Each missing digit adds two spaces. In the example, 5 is one digit short of 4 by
                // three, so it gets six spaces.
                for (var i = 0; i < digit - numstrDigit; i++)
                {
                    numstr = "  " + numstr;
                }
            }
            return numstr;
        }
    }
}
