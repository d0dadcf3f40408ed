/*
 * Adds a story button to the main stage clear board; it is shown after the base count-up finish
 * handling has run.
 */
using UnityEngine;

namespace Obnedor
{
    public class BossStageClearScoreBoard : MainStageClearScoreBoard
    {
        // 物語ボタン
        [SerializeField]
        private GameObject storyButton;

        protected override void FinishCountUpAnimation()
        {
            base.FinishCountUpAnimation();

            // 物語ボタン表示
            storyButton.SetActive(true);
        }
    }
}
