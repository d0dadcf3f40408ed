/*
 * Adds a total score label to the score board for black hole stages. When the result data is
 * BlackholeClearResultData, the view first shows the previous best and total records. After the
 * count-up animation each label is replaced by the new total score only when its record was
 * broken, and then the OK button is shown.
 */
using UnityEngine;

namespace Obnedor
{
    public class BlackholeStageClearScoreBoard : ScoreBoard
    {
        [SerializeField]
        private UICustomFontLabel totalScoreLabel;

        public int TotalScore { get; set; }

        /// <summary>
        /// ビューデータを更新する
        /// </summary>
        protected override void UpdateView()
        {
            base.UpdateView();

            // Other result types keep only what the base view shows, and FinishCountUpAnimation
            // does nothing for them.
            if (ClearResultData is BlackholeClearResultData)
            {
                var data = ClearResultData as BlackholeClearResultData;

                // ベストスコアを表示
                bestScoreLabel.text = data.PrevBestScore.ToString();

                // トータルベストスコアを表示
                totalScoreLabel.text = data.PrevTotalScore.ToString();
            }
        }

        /// <summary>
        /// 数値演出が終了したら新記録を更新する
        /// </summary>
        protected override void FinishCountUpAnimation()
        {
            if (ClearResultData is BlackholeClearResultData)
            {
                var data = ClearResultData as BlackholeClearResultData;

                // 新記録のみ更新
                if (data.IsNewRecord)
                {
                    bestScoreLabel.text = data.TotalScore.ToString();

                    // 新記録表示
                    newRecord.SetActive(true);
                }

                // Both records are compared with the same TotalScore; the total label follows its
                // own flag, even when the best score was not beaten.
                if (data.IsNewTotalRecord)
                {
                    totalScoreLabel.text = data.TotalScore.ToString();
                }

                // OKボタン表示
                okButton.SetActive(true);
            }
        }
    }
}
