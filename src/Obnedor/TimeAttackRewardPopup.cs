/*
 * Shows the time attack result and returns to the blackhole select scene on close. Init fills the
 * labels through write-only properties, and shows the past-score note when the stored status for
 * the tile count says so. It also installs the close callback that changes scene. The ranking
 * button opens the ranking popup for this event and tile count, guarded by isPushButton.
 */
using UnityEngine;

namespace Obnedor
{
	public class TimeAttackRewardPopup : SimplePopup
	{
		[SerializeField]
		UILabel rankingLabel;
		[SerializeField]
		UILabel bestTimeLabel;
		[SerializeField]
		UILabel totalScoreLabel;
		[SerializeField]
		CrystalPieceView beforeCrystalView;
		[SerializeField]
		CrystalPieceView afterCrystalView;
		[SerializeField]
		UILabel rewardCrystalPieceLabel;
		[SerializeField]
		GameObject rewardCrystalView;
		[SerializeField]
		UILabel updateYesterdayLabel;

		private Event2Data eventData;
		private int tilesNum;
		private bool isPushButton;

		public string ranking
		{
			set { rankingLabel.text = value; }
		}
		public string bestTime
		{
			set { bestTimeLabel.text = value; }
		}
		public string totalScore
		{
			set { totalScoreLabel.text = value; }
		}
		public int beforeCrystalPiece
		{
			set { beforeCrystalView.CrystalPieceCount = value; }
		}
		public int afterCrystalPiece
		{
			set { afterCrystalView.CrystalPieceCount = value; }
		}
		public string rewardCrystalPiece
		{
			set { rewardCrystalPieceLabel.text = value; }
		}

		public void Init(SceneBase sceneManager, Event2Data eventData, int tilesNum, int rankingNumber, int bestTime, int totalScore, int beforeCrystalPiece, int afterCrystalPiece, System.Action onCloseCallBack)
		{
			this.eventData = eventData;
			this.tilesNum = tilesNum;
			// Ranks of 1 or above use info_2; zero or a negative rank uses info_3, formatted with
			// the same number.
			if ( 1 <= rankingNumber )
			{
				this.ranking = string.Format(Localization.Get("time_attack_finish_send_score_popup_info_2"), rankingNumber);
			}
			else
			{
				this.ranking = string.Format(Localization.Get("time_attack_finish_send_score_popup_info_3"), rankingNumber);
			}

			this.bestTime = BlackholeUtil.FormatTimeAttackTime(BlackholeUtil.ConvertTimeAttackPlayTimeFromServer(bestTime));
			this.totalScore = totalScore.ToString();
			this.beforeCrystalPiece = beforeCrystalPiece;
			this.afterCrystalPiece = afterCrystalPiece;
			// Example: 12 before and 15 after shows "3"; equal counts give 0, which prints as an
			// empty string, and the view is hidden below.
			this.rewardCrystalPiece = (afterCrystalPiece - beforeCrystalPiece).ToString("#;;");

			int local = tilesNum;
			// Counts of 72 or more are used directly; smaller counts index the tiles table, so
			// they must be valid indexes into it.
			if ( local < 72 )
			{
				// フラグを72タイルに合わせるため
				local = Consts.EVENT_TIME_ATTACK_TILES_NUM[local];
			}
			Event2StatusDataTimeAttack status = dataManager.EventStatus.GetStatusTimeAttack(local);
			bool isPastScore = false;
			if ( status != null )
			{
				// A missing status leaves the note hidden; update_yesterday shows the note and
				// sets the next list update time to now.
				isPastScore = status.update_yesterday;
				if ( isPastScore )
				{
					dataManager.EventList.SetNextUpdateDate(commonManager.watch.Now);
				}
			}
			updateYesterdayLabel.gameObject.SetActive(isPastScore);

			if ( afterCrystalPiece - beforeCrystalPiece == 0 )
			{
				rewardCrystalView.SetActive(false);
			}

			OnCloseFinish = () =>
			{
				// The veil is restored, the caller's callback runs and the select scene is told to
				// show the time attack popup, in that order, before the scene changes.
				commonManager.popupRoot.isVeilActive = true;
				onCloseCallBack();
				commonManager.AddNextSceneParam(NextSceneParamKey.BlackholeSelectShowPopup, "time_attack", true);
				sceneManager.SceneChange("BlackholeSelect");
			};
		}

		void OnClickRankingButton()
		{
			if (isPushButton)
			{
				return;
			}
			isPushButton = true;
			RankingV2Popup popup = PopupUtil.CreatePopup<RankingV2Popup>(true, true);
			popup.InitTimeAttack(eventData.id, tilesNum);
			popup.OnCloseFinish = () =>
			{
				isPushButton = false;
			};
		}
	}

}
