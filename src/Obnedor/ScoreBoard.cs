/*
 * Shows the score for a cleared stage. Assigning ClearResultData sets the count-up target and
 * prints the previous best score, and PlayScoreAnimation starts the count-up. When the count-up
 * finishes, a new record updates the best score and shows its marker, and the OK button appears.
 * Subclasses extend UpdateView and FinishCountUpAnimation.
 */
using UnityEngine;

namespace Obnedor {
    public class ScoreBoard : MonoBehaviour {

        [SerializeField] protected CountUpLabel nowScoreCountUpLabel;
        [SerializeField] protected UICustomFontLabel bestScoreLabel;
        [SerializeField] protected GameObject
            newRecord,
            okButton;

        private ClearResultData clearResultData;

        public ClearResultData ClearResultData {
            get {
                return clearResultData;
            }

            set {
                clearResultData = value;
                UpdateView();
            }
        }

        protected virtual void UpdateView() {
            nowScoreCountUpLabel.MaxCount = ClearResultData.CurrentScore;
            // A negative previous best is shown as 0.
            bestScoreLabel.text = Mathf.Max(ClearResultData.PrevBestScore, 0).ToString();
        }

        public void PlayScoreAnimation() {
            nowScoreCountUpLabel.StartCountUp();

            nowScoreCountUpLabel.FinishCountUpEvent = () => {
                FinishCountUpAnimation();
            };
        }

        protected virtual void FinishCountUpAnimation() {
            if (ClearResultData.IsNewRecord) {
                bestScoreLabel.text = ClearResultData.CurrentBestScore.ToString();
                newRecord.SetActive(true);
            }

            // The OK button appears only here, after the count-up, whether or not a new record was
            // set.
            okButton.SetActive(true);
        }

        public virtual void SkipAnimation() {
            nowScoreCountUpLabel.Skip();
        }

    }
}
