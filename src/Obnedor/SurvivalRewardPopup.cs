/*
 * Shows the result of a survival run: daily and weekly rank, the run's score, the daily and weekly
 * best scores, and crystal pieces before and after with the gain between them. Each write-only
 * property pushes one value into one label or view. Init fills them all from its arguments and
 * from the data manager's ranking and status. It also sets the close handler that returns to
 * BlackholeSelect.
 */
using UnityEngine;
using static Renvotor.DebugTool;

namespace Obnedor
{
	public class SurvivalRewardPopup : SimplePopup
	{
		[SerializeField]
		private UILabel dailyRankingLabel;

		[SerializeField]
		private UILabel weeklyRankingLabel;

		[SerializeField]
		private UILabel currentScoreLabel;

		[SerializeField]
		private UILabel weeklyBestScoreLabel;

		[SerializeField]
		private UILabel todayBestScoreLabel;

		[SerializeField]
		private CrystalPieceView beforeCrystalView;

		[SerializeField]
		private CrystalPieceView afterCrystalView;

		[SerializeField]
		private UILabel rewardCrystalPieceLabel;

		[SerializeField]
		private GameObject rewardCrystalView;

		private Event2Data eventData;

		/// <summary>
		/// Blocks a second ranking popup until the open one closes.
		/// </summary>
		private bool isPushButton;

        public string dailyRanking 
        {
        	set
        	{
                dailyRankingLabel.text = value;
        	}
        }
        public string weeklyRanking 
        {
            set
            {
                weeklyRankingLabel.text = value;
            }
        }
        public string currentScore 
        {
            set
            {
                currentScoreLabel.text = value;
            }
        }
        public string dailyBestScore 
        {
            set
            {
                todayBestScoreLabel.text = value;
            }
        }
        public string weeklyBestScore 
        {
            set
            {
                weeklyBestScoreLabel.text = value;
            }
        }
        public int beforeCrystalPiece 
        {
            set
            {
                beforeCrystalView.CrystalPieceCount = value;
            }
        }
        public int afterCrystalPiece 
        {
            set
            {
                afterCrystalView.CrystalPieceCount = value;
            }
        }
        public string rewardCrystalPiece 
        {
            set
            {
                rewardCrystalPieceLabel.text = value;
            }
        }

        public void Init(SceneBase sceneManager, Event2Data eventData, int totalScore, 
                         int beforeCrystalPiece, int afterCrystalPiece, System.Action onCloseCallBack)
        {
            this.eventData = eventData;

            ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
            // The member's rank for category index 0 fills the daily label, and the rank for index
            // 1 fills the weekly label.
            int rank = dataManager.EventRanking.GetSurvivalRank(status.MemberId, Consts.EVENT_CATEGORY[0], null);
            // A rank of 1 or more uses the ranking text; for example, rank 3 shows
            // survival_today_ranking filled with 3. Any lower rank uses the out-of-ranking text,
            // which is still given the rank.
            if (rank >= 1)
            {
                dailyRanking = string.Format(Localization.Get("survival_today_ranking"), rank);
            }
            else
            {
                dailyRanking = string.Format(Localization.Get("survival_today_out_of_ranking"), rank);
            }
            rank = dataManager.EventRanking.GetSurvivalRank(status.MemberId, Consts.EVENT_CATEGORY[1], null);
            if (rank >= 1)
            {
                weeklyRanking = string.Format(Localization.Get("survival_weekly_ranking"), rank);
            }
            else
            {
                weeklyRanking = string.Format(Localization.Get("survival_weekly_out_of_ranking"), rank);
            }
            currentScore = totalScore.ToString();

            // The best scores come from the stored survival status, not from totalScore.
            Event2StatusDataSurvival statusData = dataManager.EventStatus.GetStatusSurvival();
            dailyBestScore = statusData.daily_score.ToString();
            weeklyBestScore = statusData.weekly_score.ToString();

            this.beforeCrystalPiece = beforeCrystalPiece;
            this.afterCrystalPiece = afterCrystalPiece;
            // The "#;;" format prints a positive gain as plain digits; for example, 20 before and
            // 25 after gives "5". A zero gain prints empty text, and the view is then hidden
            // below.
            rewardCrystalPiece = (afterCrystalPiece - beforeCrystalPiece).ToString("#;;");
            if (afterCrystalPiece - beforeCrystalPiece == 0)
            {
                rewardCrystalView.SetActive(false);
            }
            
            // events
            OnCloseFinish = delegate
            {
                // onCloseCallBack is invoked without a null check, so callers must pass one. The
                // next-scene params are queued before SceneChange: BlackholeSelectShowPopup is set
                // to "survival", and the event data is added too.
                this.commonManager.popupRoot.isVeilActive = true;

                onCloseCallBack();
		     commonManager.AddNextSceneParam(NextSceneParamKey.BlackholeSelectShowPopup, "survival");
		     commonManager.AddNextSceneParam(NextSceneParamKey.EventData, this.eventData);
                sceneManager.SceneChange("BlackholeSelect");
            };
        }
        
		private void OnClickRankingButton()
		{
  			if (isPushButton)
  			{
  				return;
  			}
  			isPushButton = true;
			// Opens the ranking popup for this event's id and type; closing it clears the guard.
			RankingV2Popup rankingPopup = PopupUtil.CreatePopup<RankingV2Popup>();
			rankingPopup.Init(eventData.id, eventData.type);
			rankingPopup.OnCloseFinish = delegate
			{
				isPushButton = false;
			};
		}
	}
}
