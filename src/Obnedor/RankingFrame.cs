/*
 * Fills one ranking row from a rank number and player data, including the level view and best
 * round, tints the top rows' frames, and connects the row to the enclosing UIScrollView so it can
 * be dragged.
 */
using UnityEngine;


namespace Obnedor {
	public class RankingFrame : MonoBehaviour {
		private const int TOP_RANK = 3;
		[SerializeField] private UILabel
			numberLabel,
			nameLabel,
			scoreLabel;

		[SerializeField] private LevelView levelView;
		[SerializeField] private UILabel roundLabel;
		
		[SerializeField] private UISprite[] frames;

		private int number;

		public void UpdateView(int number, EventRanking.RankingData rankingData) {
			this.number = number;
			numberLabel.text = number.ToString ();
			nameLabel.text = rankingData.nickName;
			scoreLabel.text = rankingData.bestScore.ToString ();

			levelView.LevelPoint = rankingData.exPoint;

			int bestRound = rankingData.bestRound;
			// A best round of zero or less is shown as "-" instead of a number.
			if (bestRound > 0) {
				roundLabel.text = bestRound.ToString ();
			} else {
				roundLabel.text = "-";
			}

			SetFrameColor ();
			SetScrollView ();
		}

		private void SetFrameColor () {
			// Only rows numbered 3 or lower are set to white; other rows keep the colour already
			// on their frame sprites.
			if (number <= TOP_RANK) {
				foreach (UISprite frame in frames) {
					frame.color = new Color (1f, 1f, 1f);
				}
			}
		}

		private void SetScrollView () {
			UIDragScrollView scrollView = GetComponent<UIDragScrollView> ();
			UIScrollView parentScrollView = NGUITools.FindInParents<UIScrollView> (gameObject);
			scrollView.scrollView = parentScrollView;
		}
	}
}
