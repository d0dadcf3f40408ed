// The event modes' rounds through their scene managers.
using System.Linq;
using Obnedor;
using UnityEngine;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	public class EventModeJobTests
	{
		// Fetches the event list and hands the event of that type to the next scene, as its select popup does.
		static void StartEvent(CommonManager manager, string type)
		{
			var data = manager.GetOptionManager<DataManager>();
			bool fetched = false;
			data.SendEvent2List(() => fetched = true, null);
			RunUntil(() => fetched);
			manager.AddNextSceneParam(NextSceneParamKey.EventData, data.EventList.list.First(e => e.type == type));
		}

		// The prefecture popup's challenge opens a round; clearing its board raises Round and adds
		// the round's score to TotalScore, and the clear popup leads to the next prefecture; every
		// third round first awards an item (a free shuffle).
		[Fact]
		public void InfinityRoundClearRaisesRoundAndTotalScore()
		{
			using (var scope = new ServerScope())
			{
				var manager = scope.BootCommonManager();
				StartEvent(manager, "infinity");
				var scene = Open<Unlimited_ShanghaiSceneManager>("Unlimited_Shanghai");
				int shuffles = scene.GetCurrentItemCount(MainGameOperationButton.ButtonType.Shuffle);

				int total = 0;
				for (int round = 1; round <= 3; round++)
				{
					Tap("ChallengeButton");
					RunUntil(() => Find<PrefecturePopup>() == null && scene.hdoList.Count > 0);
					ClearBoard(scene);
					RunUntil(() => Find<BlackholeStageClearPopup>() != null);
					var result = (BlackholeClearResultData)Find<BlackholeStageClearPopup>().GetComponentInChildren<ScoreBoard>(true).ClearResultData;
					total += result.CurrentScore;
					Assert.True(result.CurrentScore > 0);
					Assert.Equal(round, scene.Round);
					Assert.Equal(total, scene.TotalScore);
					Assert.Equal(total, result.TotalScore);
					Tap("OkButton");
				}
				Assert.Equal(shuffles + 1, scene.GetCurrentItemCount(MainGameOperationButton.ButtonType.Shuffle));
				RunUntil(() => Find<GetEventItemPopup>() != null);
				Assert.Equal((shuffles + 1).ToString(), Find<GetEventItemPopup>().transform.Find("Contents/To").GetComponent<UILabel>().text);
				Tap(Find<GetEventItemPopup>(), "OkButton");
				RunUntil(() => Find<GetEventItemPopup>() == null && Find<PrefecturePopup>() != null);
				Assert.Equal(scene.ContinueRound + 3, PlayerPrefsManager.GetContinueEventRound());
			}
		}

		// The help popup starts the first floor; a cleared board climbs one (Round 1) and the next
		// floor's board follows. Giving up at a deadlock ends the run: the floors left and the
		// score go to the game-over popup, which marks the new record; the best floor is kept and
		// the score reaches the server.
		[Fact]
		public void SurvivalCountsRoundsUntilGameOver()
		{
			using (var scope = new ServerScope())
			{
				var manager = scope.BootCommonManager();
				StartEvent(manager, "survival");
				var scene = Open<SurvivalShanghaiSceneManager>("Survival_Shanghai");
				var parameter = scene.GetComponentInChildren<GameParameterBase>();

				Tap("StartButton");
				RunUntil(() => parameter.IsRoundStarted);
				ClearBoard(scene);
				Assert.Equal(1, scene.Round);
				RunUntil(() => parameter.IsRoundStarted && scene.sm.getAliveSeltaroCount() > 0);
				Assert.True(parameter.ScoreTotal > 0);

				TakePairIntoDeadlock(scene);
				Tap("GiveUpButton");
				Tap("YesButton");
				RunUntil(() => Find<SurvivalGameOverPopup>() != null);
				var popup = Find<SurvivalGameOverPopup>();
				int score = parameter.ScoreTotal;
				Assert.Equal("14", popup.transform.Find("Contents/Round").GetComponent<UILabel>().text);
				Assert.Equal(score.ToString(), popup.transform.Find("Contents/TotalScore").GetComponent<UILabel>().text);
				Assert.Equal(14, manager.GetOptionManager<DataManager>().PlayData.Survival.BestFloor);
				RunUntil(() => popup.transform.Find("Contents/NewRecord").gameObject.activeSelf);
				RunUntil(() => manager.GetOptionManager<DataManager>().EventStatus.GetStatusSurvival()?.daily_score == score);
				RunUntil(() => Indicator.GetCount() == 0);
			}
		}

		// The help popup starts the day's 72-tile board and its clock; the clear time, 61.5 s, goes
		// to hundredths (6150) and ranks A (under 70 s, not under 48 s); the popup shows it and the
		// server keeps it as the best time.
		[Fact]
		public void TimeAttackClearTimeIsConvertedAndRanked()
		{
			using (var scope = new ServerScope())
			{
				var manager = scope.BootCommonManager();
				StartEvent(manager, "time_attack");
				manager.AddNextSceneParam(NextSceneParamKey.SpeedShanghaiStageDataIndex, 0);
				manager.AddNextSceneParam(NextSceneParamKey.SpeedShanghaiStageDataTilesNum, 72);
				var scene = Open<Speed_ShanghaiSceneManager>("Speed_Shanghai");
				var parameter = scene.GetComponentInChildren<GameParameterBase>();
				var clock = scene.transform.Find("GameTime").GetComponent<UICustomFontLabel>();

				Tap("StartButton");
				RunUntil(() => parameter.IsRoundStarted && parameter.RoundTimer.isTimer);
				Assert.Equal(72, scene.sm.getSeltaroCount());
				for (int i = 0; i < 123; i++) Player.RunFrame(0.5f);
				Assert.Equal("01:01.50", clock.text);
				ClearBoard(scene);
				RunUntil(() => Find<TimeAttackStageClearResultPopup>() != null);
				var popup = Find<TimeAttackStageClearResultPopup>().transform;
				Assert.Equal("01:01.50", popup.Find("Contents/Labels/Time").GetComponent<UILabel>().text);
				Assert.Equal("A", popup.Find("Contents/Rank/RankView").GetComponent<UILabel>().text);
				RunUntil(() => scene.StatusData != null && scene.StatusData.best_time == 6150);
				RunUntil(() => Indicator.GetCount() == 0);
			}
		}
	}
}
