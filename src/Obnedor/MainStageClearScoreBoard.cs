/*
 * Adds a rank display to the score board: the rank text is filled in when clear data is assigned,
 * and the rank object is shown only after the score count-up ends.
 */
using UnityEngine;

namespace Obnedor {

	public class MainStageClearScoreBoard : ScoreBoard {

		[SerializeField] protected GameObject rank;

		protected override void UpdateView () {
			base.UpdateView ();

			SetRank ();
		}

		protected override void FinishCountUpAnimation () {
			base.FinishCountUpAnimation ();

			rank.SetActive (true);
		}


		private void SetRank() {
			// Requires a child named "RankView" under rank that carries a UILabel.
			UILabel label = rank.transform.FindChild ("RankView").GetComponent<UILabel> ();
			label.text = StageDataUtil.GetRankString (ClearResultData.AfterRank);
		}
	}
}
