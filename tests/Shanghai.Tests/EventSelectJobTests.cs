// The event select's columns and popups, and each event mode played from them.
using System.Collections.Generic;
using System.Linq;
using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	public class EventSelectJobTests
	{
		// Clears the first area's stage 15 on the server, as a player past the beginner stages has.
		static void PassBeginnerStages()
		{
			ClearStages(1, 15);
		}

		// The event select, with the mode scenes it leads to.
		static BlackholeSelectSceneManager OpenEventSelect()
		{
			foreach (var (index, name) in new[] { (11, "Unlimited_Shanghai"), (12, "Speed_Shanghai"), (13, "Survival_Shanghai") })
			{
				RegisterScene(index, name);
			}
			var scene = Open<BlackholeSelectSceneManager>("BlackholeSelect");
			RunUntil(() => !scene.transform.Find("TouchBlocker").gameObject.activeSelf);
			return scene;
		}

		// The event columns, in the event list's order: highest id first.
		static Transform InfinityColumn
		{
			get { return Find<BlackholeSelectModeScrollView>().transform.Find("WrapContent").GetChild(1); }
		}

		static Transform TimeAttackColumn
		{
			get { return Find<BlackholeSelectModeScrollView>().transform.Find("WrapContent").GetChild(0); }
		}

		// Infinity from its column's try: the select popup's start leads to its scene.
		static Unlimited_ShanghaiSceneManager StartInfinity()
		{
			Tap(InfinityColumn, "TryButton");
			RunUntil(() => Find<BlackholeInfinitySelectPopup>() != null);
			Tap("StartButton");
			WaitForScene("Unlimited_Shanghai");
			return Find<Unlimited_ShanghaiSceneManager>();
		}

		// Time attack from its column's try: the select popup's first column (72 tiles) pays a
		// heart and leads to its scene, whose help popup starts the round.
		static Speed_ShanghaiSceneManager StartTimeAttack()
		{
			Tap(TimeAttackColumn, "TryButton");
			RunUntil(() => Find<BlackholeTimeAttackSelectPopup>() != null);
			var column = Find<BlackholeTimeAttackSelectPopup>().GetComponentsInChildren<BlackholeTimeAttackSelectPopupModeColumn>().First();
			Tap(column.transform, "StartButton");
			WaitForScene("Speed_Shanghai");
			var scene = Find<Speed_ShanghaiSceneManager>();
			Tap("StartButton");
			RunUntil(() => scene.GetComponentInChildren<GameParameterBase>().IsRoundStarted);
			return scene;
		}

		// The prefecture popup's challenge starts a round.
		static void Challenge(ShanghaiSceneBase scene)
		{
			Tap("ChallengeButton");
			RunUntil(() => Find<PrefecturePopup>() == null && scene.GetComponentInChildren<GameParameterBase>().IsRoundStarted);
		}

		static void WaitForScene(string name)
		{
			RunUntil(() => SceneManager.GetActiveScene().name == name && CommonManager.GetInstance().fadeVeil == null);
		}

		// A player past the beginner stages sees a column for infinity and one for time attack
		// (survival is not released); each column's ranking and detail buttons open that event's
		// ranking and help.
		[Fact]
		public void EventSelectShowsTheColumnsWithTheirRankingAndHelp()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				PassBeginnerStages();
				OpenEventSelect();
				Assert.Equal(2, Find<BlackholeSelectModeScrollView>().transform.Find("WrapContent").childCount);
				// The time-attack column counts down to the ranking's close.
				Assert.Matches(@"\d+:\d\d", TimeAttackColumn.Find("Timer").GetComponent<UILabel>().text);

				Tap(InfinityColumn, "RankingButton");
				RunUntil(() => Find<RankingV2Popup>() != null && Indicator.GetCount() == 0);
				Assert.True(Find<RankingV2Popup>().transform.Find("Contents/InfinityView").gameObject.activeSelf);
				Tap("CloseButton");
				RunUntil(() => Find<RankingV2Popup>() == null);
				Tap(InfinityColumn, "DetailButton");
				RunUntil(() => Find<BlackholeInfinityHelpPopup>() != null);
				Tap("CloseButton");
				RunUntil(() => Find<BlackholeInfinityHelpPopup>() == null);

				Tap(TimeAttackColumn, "RankingButton");
				RunUntil(() => Find<RankingV2Popup>() != null && Indicator.GetCount() == 0);
				Assert.True(Find<RankingV2Popup>().transform.Find("Contents/TimeAttackView").gameObject.activeSelf);
				Tap("CloseButton");
				RunUntil(() => Find<RankingV2Popup>() == null);
				Tap(TimeAttackColumn, "DetailButton");
				RunUntil(() => Find<BlackholeTimeAttackHelpPopup>() != null);

				// An event whose reward map, or its type's map, came empty has no reward list.
				var events = new Event2List();
				foreach (var reward in new[] { new Dictionary<string, object>(), new Dictionary<string, object> { { "infinity", new Dictionary<string, object>() } } })
				{
					events.SetData(new Dictionary<string, object> { { "9", new Dictionary<string, object> {
						{ "type", "infinity" }, { "version", "1.0.0" }, { "start_time", "" }, { "end_time", "" }, { "reward", reward } } } });
					Assert.Null(events.GetRewardList(9, "infinity", "daily"));
				}
			}
		}

		// A new player's try on either column gets that event's "not yet" popup instead, naming the
		// stage (15) that opens it.
		[Fact]
		public void NewPlayerGetsTheNotYetPopups()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				OpenEventSelect();

				Tap(InfinityColumn, "TryButton");
				RunUntil(() => Find<NotSelectBlackholePopup>() != null);
				Assert.Contains("15", Find<NotSelectBlackholePopup>().Body);
				Tap("CloseButton");
				RunUntil(() => Find<NotSelectBlackholePopup>() == null);
				Tap(TimeAttackColumn, "TryButton");
				RunUntil(() => Find<NotSelectTimeAttackPopup>() != null);
				Assert.Contains("15", Find<NotSelectTimeAttackPopup>().Body);
				Assert.Null(Find<BlackholeTimeAttackSelectPopup>());
			}
		}

		// Infinity from the select: two rounds, each from its prefecture, then a deadlock given up
		// ends the run; the result shows the wait that the server set and, from its ranking button,
		// the day's ranking with the run's score. Back on the select, try offers to shorten the
		// wait: a crystal ends it, and the select popup starts a second play in the same run.
		[Fact]
		public void InfinityRunEndsInAWaitThatACrystalShortens()
		{
			using (var scope = new ServerScope())
			{
				var manager = scope.BootCommonManager();
				PassBeginnerStages();
				SetOnServer("crystal_free", 1);
				OpenEventSelect();
				var scene = StartInfinity();

				for (int round = 1; round <= 2; round++)
				{
					Challenge(scene);
					ClearBoard(scene);
					RunUntil(() => Find<BlackholeStageClearPopup>() != null);
					Tap("OkButton");
					RunUntil(() => Find<BlackholeStageClearPopup>() == null && Find<PrefecturePopup>() != null);
					Assert.Equal(round, scene.Round);
				}
				Challenge(scene);
				TakePairIntoDeadlock(scene);
				RunUntil(() => Find<BlackholeDeadlockPopup>() != null);
				Tap("GiveUpButton");
				Tap("YesButton");
				RunUntil(() => Find<FinishSendScoreInfinityPopup>() != null);
				Assert.True(manager.BlackholePlayWaitTimeCount > 0);
				Assert.Equal(manager.BlackholePlayWaitTime, Find<FinishSendScoreInfinityPopup>().transform.Find("Contents/TimeJp").GetComponent<UILabel>().text);
				Assert.Equal(2, manager.GetOptionManager<DataManager>().EventStatus.GetStatusInfinity().best_round);
				Tap("RankingButton");
				RunUntil(() => Find<Event2RankingColumn>() != null);
				var row = Find<Event2RankingColumn>().transform;
				Assert.Equal(scene.TotalScore.ToString(), row.Find("Score").GetComponent<UILabel>().text);
				Assert.NotNull(row.GetComponentInChildren<LevelView2>());
				Tap("CloseButton");
				RunUntil(() => Find<RankingV2Popup>() == null);

				Tap("CloseButton");
				WaitForScene("BlackholeSelect");
				RunUntil(() => Find<BlackholeSelectModeScrollView>().transform.Find("WrapContent").childCount == 2);
				Tap(InfinityColumn, "TryButton");
				RunUntil(() => Find<ShortTimeInfinityPopup>() != null);
				Tap("ShortTimeButton");
				Tap("YesButton");
				RunUntil(() => Find<ShortTimeInfinityPopup>() == null && Find<BlackholeInfinitySelectPopup>() != null);
				Assert.Equal(0, manager.BlackholePlayWaitTimeCount);
				Assert.Equal(0, UserDataUtil.GetShanghaiStatus().CrystalCnt);

				Tap("StartButton");
				WaitForScene("Unlimited_Shanghai");
				RunUntil(() => Find<PrefecturePopup>() != null);
				Assert.Equal(0, Find<Unlimited_ShanghaiSceneManager>().Round);
			}
		}

		// A round interrupted from its deadlock popup (pause, yes) goes back to the select and keeps
		// its board; the column's try then offers to go on, and the round resumes with the pair
		// already taken.
		[Fact]
		public void InterruptedInfinityRoundResumes()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				PassBeginnerStages();
				OpenEventSelect();
				var scene = StartInfinity();
				Challenge(scene);
				int tiles = scene.sm.getAliveSeltaroCount();
				TakePairIntoDeadlock(scene);
				RunUntil(() => Find<BlackholeDeadlockPopup>() != null);
				Tap("PauseButton");
				Tap("YesButton");
				WaitForScene("BlackholeSelect");
				RunUntil(() => Find<BlackholeSelectModeScrollView>().transform.Find("WrapContent").childCount == 2);

				Tap(InfinityColumn, "TryButton");
				RunUntil(() => Find<ConfirmRestartInfinityPopup>() != null);
				var label = Find<ConfirmRestartInfinityPopup>().transform.Find("Contents/ContinueButton/Label").GetComponent<UILabel>();
				RunUntil(() => label.text == Localization.Get("popup_continue"));
				Tap("ContinueButton");
				WaitForScene("Unlimited_Shanghai");
				scene = Find<Unlimited_ShanghaiSceneManager>();
				RunUntil(() => scene.GetComponentInChildren<GameParameterBase>().IsRoundStarted);
				Assert.Equal(tiles - 2, scene.sm.getAliveSeltaroCount());
				Assert.Equal(0, scene.Round);
				Assert.Null(Find<PrefecturePopup>());
			}
		}

		// The clear popup's give-up, and the Yes of the popup it opens, keep the run after the
		// cleared round and leave for the select.
		[Fact]
		public void InfinityClearPopupGivesUpToTheSelect()
		{
			using (var scope = new ServerScope())
			{
				var data = scope.BootCommonManager().GetOptionManager<DataManager>();
				PassBeginnerStages();
				OpenEventSelect();
				var scene = StartInfinity();
				Challenge(scene);
				ClearBoard(scene);
				RunUntil(() => Find<BlackholeStageClearPopup>() != null);
				Tap("GiveUpButton");
				RunUntil(() => Find<SimpleTwoButtonPopup>() != null);
				Tap("YesButton");
				WaitForScene("BlackholeSelect");
				Assert.Equal(1, System.Convert.ToInt32(data.ContinueBHJson["round"]));
			}
		}

		// A start that the server refuses (its wait between plays is on) shows the error; once the
		// wait is over, the same popup's start leads to the round.
		[Fact]
		public void InfinityStartWorksAgainAfterARefusedStart()
		{
			using (var scope = new ServerScope())
			{
				var data = scope.BootCommonManager().GetOptionManager<DataManager>();
				PassBeginnerStages();
				OpenEventSelect();
				Tap(InfinityColumn, "TryButton");
				RunUntil(() => Find<BlackholeInfinitySelectPopup>() != null);
				var infinity = data.EventList.list.First(e => e.type == "infinity");
				void SetStatus(string key)
				{
					bool done = false;
					data.SendEvent2Status("set", CommunicationUtil.CreateParam(new Dictionary<string, object> { { "id", infinity.id }, { "type", infinity.type }, { key, 1 } }), () => done = true, code => done = true);
					RunUntil(() => done);
				}

				SetStatus("reset_wait_countdown");
				Tap("StartButton");
				RunUntil(() => Find<ResendPopup>() != null);
				Tap("RetryButton");
				RunUntil(() => Find<ResendPopup>() == null && Find<SimplePopup>() != null);
				Tap("OkButton");
				RunUntil(() => Indicator.GetCount() == 0);
				SetStatus("short_time");
				Tap("StartButton");
				WaitForScene("Unlimited_Shanghai");
			}
		}

		// Time attack from the select: its first column's start costs a heart; a tap on the clear's
		// result leads, once its animation has ended, to the reward popup, whose close goes back to the
		// select with the time attack popup open again, for a second play in the same run.
		[Fact]
		public void TimeAttackClearLeadsToTheReward()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				PassBeginnerStages();
				OpenEventSelect();
				var scene = StartTimeAttack();
				Assert.Equal(4, UserDataUtil.GetShanghaiStatus().StaminaCnt);
				Assert.Equal(72, scene.sm.getSeltaroCount());

				ClearBoard(scene);
				RunUntil(() => Find<TimeAttackStageClearResultPopup>() != null);
				RunUntil(() => scene.StatusData != null && scene.StatusData.best_time < int.MaxValue && Indicator.GetCount() == 0);
				var result = Find<TimeAttackStageClearResultPopup>();
				// A tap opens the reward once the result's animation has ended.
				RunUntil(() =>
				{
					UICamera.Tap(result.transform.Find("Contents").gameObject);
					return Find<TimeAttackRewardPopup>() != null;
				});
				var reward = Find<TimeAttackRewardPopup>().transform;
				Assert.Equal(BlackholeUtil.FormatTimeAttackTime(BlackholeUtil.ConvertTimeAttackPlayTimeFromServer(scene.StatusData.best_time)),
					reward.Find("Contents/BestTime").GetComponent<UILabel>().text);

				Tap("CloseButton");
				WaitForScene("BlackholeSelect");
				RunUntil(() => Find<BlackholeTimeAttackSelectPopup>() != null);
				var column = Find<BlackholeTimeAttackSelectPopup>().GetComponentsInChildren<BlackholeTimeAttackSelectPopupModeColumn>().First();
				Tap(column.transform, "StartButton");
				// With four hearts left and an ad ready, the second start goes by a video instead.
				RunUntil(() => Find<AdVideoRecoverStaminaPopup>() != null);
				Tap("YesButton");
				WaitForScene("Speed_Shanghai");
				Assert.Equal(4, UserDataUtil.GetShanghaiStatus().StaminaCnt);
			}
		}

		// A deadlock in time attack opens the retry popup; its retry pays a heart and deals the
		// same board again from the start.
		[Fact]
		public void TimeAttackDeadlockLeadsToARetry()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				PassBeginnerStages();
				OpenEventSelect();
				var scene = StartTimeAttack();
				TakePairIntoDeadlock(scene);
				RunUntil(() => Find<RetryTimeAttackPopup>() != null);
				Tap("RetryButton");
				RunUntil(() => Find<RetryTimeAttackPopup>() == null && scene.GetComponentInChildren<GameParameterBase>().IsRoundStarted);
				Assert.Equal(3, UserDataUtil.GetShanghaiStatus().StaminaCnt);
				Assert.Equal(72, scene.sm.getAliveSeltaroCount());
			}
		}

		// Back from survival, the select opens survival's popup (survival has no column); its start
		// is free on the day's first play. Fifteen cleared floors win: the win popup, whose clip
		// shows the scores and the new record, a tap, the reward popup, whose close leads back to
		// the select with survival's popup open again.
		[Fact]
		public void SurvivalRoundsLeadToTheWinAndReward()
		{
			using (var scope = new ServerScope())
			{
				var manager = scope.BootCommonManager();
				bool fetched = false;
				CommunicationUtil.CallGetMainStatus(() => fetched = true);
				RunUntil(() => fetched);
				manager.AddNextSceneParam(NextSceneParamKey.BlackholeSelectShowPopup, "survival");
				OpenEventSelect();
				RunUntil(() => Find<SurvivalSelectPopup>() != null);
				Tap("StartButton");
				WaitForScene("Survival_Shanghai");
				var scene = Find<SurvivalShanghaiSceneManager>();
				var parameter = scene.GetComponentInChildren<GameParameterBase>();
				Assert.Equal(5, UserDataUtil.GetShanghaiStatus().StaminaCnt);

				Tap("StartButton");
				for (int round = 1; round <= 15; round++)
				{
					RunUntil(() => parameter.IsRoundStarted && scene.sm.getAliveSeltaroCount() > 0);
					ClearBoard(scene);
					Assert.Equal(round, scene.Round);
				}
				RunUntil(() => Find<SurvivalWinPopup>() != null);
				var win = Find<SurvivalWinPopup>().transform;
				RunUntil(() => win.Find("Contents/Labels").gameObject.activeSelf && win.Find("Contents/NewRecord").gameObject.activeSelf);
				int score = parameter.ScoreTotal;
				RunUntil(() => manager.GetOptionManager<DataManager>().EventStatus.GetStatusSurvival().daily_score == score && Indicator.GetCount() == 0);
				UICamera.Tap(win.Find("Contents").gameObject);
				RunUntil(() => Find<SurvivalRewardPopup>() != null);
				Assert.Equal(score.ToString(), Find<SurvivalRewardPopup>().transform.Find("Contents/TodayBestScore").GetComponent<UILabel>().text);

				Tap("CloseButton");
				WaitForScene("BlackholeSelect");
				RunUntil(() => Find<SurvivalSelectPopup>() != null);
			}
		}
	}
}
