// The constellation play path (title, stage select, play, clear, deadlock,
// hint, resume, boss stages) through its scene managers and the popups they load.
using System.Collections.Generic;
using System.Linq;
using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	public class PlayPathJobTests
	{
		// A player with today's login bonus taken, their status fetched and the tutorials seen.
		static void Boot(ServerScope scope)
		{
			scope.BootCommonManager();
			int done = 0;
			CommunicationUtil.MainLoginbonus(result => done++);
			RunUntil(() => done == 1);
			CommunicationUtil.CallGetMainStatus(() => done++);
			RunUntil(() => done == 2);
			foreach (PlayerPrefsManager.TutorialType type in System.Enum.GetValues(typeof(PlayerPrefsManager.TutorialType)))
				PlayerPrefsManager.SetFinishTutorial(type, true);
			OptionManager.Instance.Is3dView = false;
			RegisterScene(11, "Title");
			RegisterScene(12, "StageSelectVer2");
			RegisterScene(13, "shanghai");
		}

		static T Load<T>(string name) where T : SceneBase
		{
			SceneManager.LoadScene(name);
			RunUntil(() => Find<T>() != null);
			return Find<T>();
		}

		static bool Started(ShanghaiSceneBase scene)
		{
			return scene.GetComponentInChildren<GameParameterBase>().IsRoundStarted;
		}

		// The server's record of a stage of the first area; null while it has none (the game's
		// upload may still be under way).
		static StageInfo.StageData? ServerRecord(int stage)
		{
			MFRequestData reply = null;
			CommunicationUtil.StageInfo(result => reply = result, "get", CommunicationUtil.CreateParam(new Dictionary<string, object> { { "area", 1 }, { "stage", stage } }));
			RunUntil(() => reply != null);
			return reply.data == null ? null : new StageInfo(reply).StageDataList[0];
		}

		// The stage select, loaded or changed to, once it has started.
		static StageSelectVer2SceneManager StageSelectStarted()
		{
			RunUntil(() => Find<StageSelectVer2SceneManager>() != null && Find<StageSelectVer2SceneManager>().isInitFinish);
			return Find<StageSelectVer2SceneManager>();
		}

		static StageSelectVer2SceneManager OpenStageSelect()
		{
			Load<StageSelectVer2SceneManager>("StageSelectVer2");
			return StageSelectStarted();
		}

		// A tap on the sphere of that stage, as NGUI's camera sends it, once the map's animations
		// have let go of the touch blocker.
		static void TapStage(int stage)
		{
			var sphere = Find<StageSelectMapManager>().GetStageSphere(false, stage);
			var blocker = Find<StageSelectVer2SceneManager>().transform.Find("TouchBlocker/Sprite").gameObject;
			RunUntil(() => sphere.gameObject.activeInHierarchy && !blocker.activeSelf);
			UICamera.Tap(sphere.gameObject);
		}

		// The stage's sphere tapped and its popup's Yes: the game scene that follows.
		static ShanghaiSceneManager EnterStage(int stage)
		{
			TapStage(stage);
			RunUntil(() => Find<NormalStageSelectPopup>() != null);
			Tap("YesButton");
			RunUntil(() => Find<ShanghaiSceneManager>() != null);
			return Find<ShanghaiSceneManager>();
		}

		// Plays a stage from the stage select through its clear, its result and back.
		static void ClearStage(int stage)
		{
			var game = EnterStage(stage);
			RunUntil(() => Started(game));
			ClearBoard(game);
			RunUntil(() => Find<NormalStageClearPopup>() != null);
			Assert.Equal(stage, UserDataUtil.GetShanghaiStatus().MaxStage);
			RunUntil(() => ServerRecord(stage)?.score > 0);
			CloseClearPopups();
		}

		// The clear popup's OK, then the result popup's two, back to the stage select.
		static void CloseClearPopups()
		{
			Tap("OkButton");
			RunUntil(() => Find<ClearResultPopup>() != null);
			Tap(Find<ClearResultPopup>(), "OkButton");
			Tap(Find<ClearResultPopup>(), "OkButton");
			StageSelectStarted();
		}

		// Takes the board's pairs in the order of its solution while the condition holds, each
		// once the board takes taps again.
		static void TakePairsWhile(ShanghaiSceneManager game, System.Func<bool> condition)
		{
			var parameter = game.GetComponentInChildren<GameParameterBase>();
			var solution = parameter.AutoPlayList;
			for (int i = 0; i + 1 < solution.Count && condition(); i += 2)
			{
				if (!solution[i].isAlive) continue;
				RunUntil(() => parameter.IsSeltaroSelectable && !game.isShowPopup);
				UICamera.Tap(game.hdoList.First(h => h.seltaroObject == solution[i]).gameObject);
				UICamera.Tap(game.hdoList.First(h => h.seltaroObject == solution[i + 1]).gameObject);
			}
		}

		// A pair taken on the first stage and the game left for the background keeps a continue
		// record; on the title the normal mode asks to resume, and Yes reopens that board.
		[Fact]
		public void TitleResumesTheInterruptedBoard()
		{
			using (var scope = new ServerScope())
			{
				Boot(scope);
				var game = Load<ShanghaiSceneManager>("shanghai");
				RunUntil(() => Started(game));
				var pair = game.GetComponentInChildren<GameParameterBase>().AutoPlayList.Take(2).ToList();
				TakePairsWhile(game, () => pair[0].isAlive);
				int left = game.sm.getAliveSeltaroCount();
				Player.Pause(true);

				Load<TitleSceneManager>("Title");
				Tap("NormalButton");
				RunUntil(() => Find<ConfirmRestartGamePopup>() != null);
				Tap("YesButton");
				RunUntil(() => Find<ShanghaiSceneManager>() != null && Started(Find<ShanghaiSceneManager>()));
				game = Find<ShanghaiSceneManager>();
				Assert.Equal(left, game.sm.getAliveSeltaroCount());
				Assert.True(pair.All(s => !game.sm.seltaroList[s.id].isAlive));
			}
		}

		// A tap on the first stage shows its popup; Yes pays a heart on the server and plays that
		// stage. With no hearts left the tap opens the shortage popup instead, and its Yes buys
		// hearts with a crystal, then the stage popup follows.
		[Fact]
		public void StageTapPaysAHeartOrOffersARefill()
		{
			using (var scope = new ServerScope())
			{
				Boot(scope);
				int hearts = UserDataUtil.GetShanghaiStatus().StaminaCnt;
				OpenStageSelect();
				var game = EnterStage(1);
				RunUntil(() => Started(game));
				Assert.Equal(1, game.CurrentStageNum);
				Assert.Equal(hearts - 1, UserDataUtil.GetShanghaiStatus().StaminaCnt);

				SetOnServer("heart_payment", hearts - 1);
				SetOnServer("crystal_free", 1);
				OpenStageSelect();
				TapStage(1);
				RunUntil(() => Find<ShortageStaminaPopup>() != null);
				Assert.Null(Find<NormalStageSelectPopup>());
				Tap("YesButton");
				RunUntil(() => Find<NormalStageSelectPopup>() != null);
				Assert.Equal(0, UserDataUtil.GetShanghaiStatus().CrystalCnt);
				Assert.True(UserDataUtil.GetShanghaiStatus().StaminaCnt > 0);
			}
		}

		// Stages 1 and 2 played to their clear: each shows the clear popup and then the result
		// popup, raises MaxStage and sends the score to the server; the stage select follows, its
		// map's arrow showing the touch mark at the new current stage.
		[Fact]
		public void ClearedStagesRaiseMaxStageAndReachTheServer()
		{
			using (var scope = new ServerScope())
			{
				Boot(scope);
				OpenStageSelect();
				ClearStage(1);
				var arrow = Find<StageSelectVer2SceneManager>().transform.Find("Map/Normal/GoTouchHere");
				RunUntil(() => arrow.gameObject.activeSelf);
				Assert.True(arrow.Find("Touch").gameObject.activeSelf);
				ClearStage(2);
				Assert.Equal(2, UserDataUtil.GetShanghaiStatus().MaxStage);
			}
		}

		// The game's retry button opens the retry popup, whose Yes pays a heart and deals the
		// stage again. At a deadlock the popup's unlock button offers the unlimited item; its Yes
		// buys it for a crystal, the stage is unlocked on the server and the deadlock popup
		// comes back.
		[Fact]
		public void RetryAndTheDeadlockUnlockDoTheirWork()
		{
			using (var scope = new ServerScope())
			{
				Boot(scope);
				SetOnServer("crystal_free", 1);
				int hearts = UserDataUtil.GetShanghaiStatus().StaminaCnt;
				var game = Load<ShanghaiSceneManager>("shanghai");
				RunUntil(() => Started(game));
				int tiles = game.sm.getAliveSeltaroCount();
				TakePairsWhile(game, () => game.sm.getAliveSeltaroCount() == tiles);

				// The retry button of the game's menu, as the menu sends it to the scene.
				game.SendMessage("OnClickRetryButton");
				RunUntil(() => Find<RetryPopup>() != null);
				Tap("YesButton");
				RunUntil(() => game.Counter.Retry.Current == 1);
				Assert.Equal(tiles, game.sm.getAliveSeltaroCount());
				Assert.Equal(hearts - 1, UserDataUtil.GetShanghaiStatus().StaminaCnt);

				var parameter = game.GetComponentInChildren<GameParameterBase>();
				RunUntil(() => parameter.IsSeltaroSelectable && !game.isShowPopup);
				TakePairIntoDeadlock(game);
				RunUntil(() => Find<NormalDeadlockPopup>() != null);
				Tap("UnlockButton");
				RunUntil(() => Find<UnlimitedItemPopup>() != null);
				Tap("YesButton");
				RunUntil(() => game.IsUnlockStage && Find<NormalDeadlockPopup>() != null);
				Assert.Equal(0, UserDataUtil.GetShanghaiStatus().CrystalCnt);
				Assert.Equal(1, ServerRecord(1).Value.purchased);
			}
		}

		// Once the free hints are used, a hint asks for its price: Yes pays a piece and shows the
		// hint. With no pieces but a crystal, Yes offers to trade the crystal for pieces first;
		// the trade is made on the server, and its finish pays the hint with a piece.
		[Fact]
		public void PaidHintIsTakenWithPiecesOrACrystal()
		{
			using (var scope = new ServerScope())
			{
				Boot(scope);
				SetOnServer("piece_crystal", 10);
				var game = Load<ShanghaiSceneManager>("shanghai");
				var parameter = game.GetComponentInChildren<GameParameterBase>();
				RunUntil(() => parameter.IsSeltaroSelectable);
				// The hint button, as its button sends it; a shown hint goes once its tiles are taken.
				var hint = game.GetComponentInChildren<HintUIManager>();
				for (int i = 0; i < 10 && game.Counter.Hint.RemainingFree > 0; i++)
				{
					hint.OnHint();
					TakePairsWhile(game, () => game.HasValidityHintData);
				}
				Assert.Equal(0, game.Counter.Hint.RemainingFree);
				int hints = game.Counter.Hint.Current;
				hint.OnHint();
				RunUntil(() => Find<UseCrystalOrCrystalPiecePopup>() != null);
				Assert.Equal(hints, game.Counter.Hint.Current);
				Tap("YesButton");
				RunUntil(() => Find<UseCrystalOrCrystalPiecePopup>() == null && game.Counter.Hint.Current == hints + 1);
				Assert.Equal(9, UserDataUtil.GetShanghaiStatus().CrystalPieceCnt);

				TakePairsWhile(game, () => game.HasValidityHintData);
				SetOnServer("piece_crystal", 0);
				SetOnServer("crystal_free", 1);
				RunUntil(() => parameter.IsSeltaroSelectable && !game.isShowPopup);
				hint.OnHint();
				Tap("YesButton");
				RunUntil(() => Find<ExchangeCrystalPopup>() != null && Find<ExchangeCrystalPopup>().transform.Find("Contents").gameObject.activeSelf);
				UICamera.Tap(Find<ExchangeCrystalPopup>().transform.Find("Contents/YesButton").gameObject);
				RunUntil(() => Find<FinishTradeCrystalPopup>() != null);
				Assert.Equal(0, UserDataUtil.GetShanghaiStatus().CrystalCnt);
				Tap(Find<FinishTradeCrystalPopup>(), "OkButton");
				RunUntil(() => game.Counter.Hint.Current == hints + 2);
				Assert.Equal(99, UserDataUtil.GetShanghaiStatus().CrystalPieceCnt);
			}
		}

		// With the first area's 105 stages cleared, the whitehole after them opens the next area:
		// the stage select comes again with that area's background and its spheres.
		[Fact]
		public void WhiteholeAfterTheFirstAreaShowsTheNextArea()
		{
			using (var scope = new ServerScope())
			{
				Boot(scope);
				ClearStages(1, 105);
				var stageSelect = OpenStageSelect();
				TapStage(106);
				RunUntil(() => stageSelect == null);
				StageSelectStarted();
				Assert.Equal(SELECTED_AREA.COW, UserDataUtil.GetShanghaiStatus().CurrentArea);
				var map = Find<StageSelectMapManager>();
				Assert.NotNull(map.transform.Find("StarChartBG/COW_BG(Clone)"));
				Assert.Equal(101, map.GetComponentsInChildren<StageSphereBase>().Length);
			}
		}

		// A boss stage of three rounds: its description opens before the board, and closing it
		// starts the round; each cleared board deals the next round, the last raises MaxStage,
		// and the boss animation's end opens the boss popup, which sends the score and counts it
		// up; its OK leads back to the stage select, where the boss's sphere opens its story.
		[Fact]
		public void BossStageShowsItsDescriptionPlaysItsRoundsAndClears()
		{
			using (var scope = new ServerScope())
			{
				Boot(scope);
				ClearStages(1, 44);
				OpenStageSelect();
				var game = EnterStage(45);
				RunUntil(() => Find<DescriptionBossBattlePopup>() != null);
				Assert.Equal(45, game.CurrentStageNum);
				Assert.Equal(0, game.hdoList.Count(h => h.alpha > 0f));
				Tap("CloseButton");
				var parameter = game.GetComponentInChildren<GameParameterBase>();
				for (int round = 1; round <= 3; round++)
				{
					RunUntil(() => game.BossStageCnt == round && parameter.IsSeltaroSelectable && game.hdoList.Any(h => h.isAlive));
					ClearBoard(game);
				}
				Assert.Equal(45, UserDataUtil.GetShanghaiStatus().MaxStage);
				Assert.Null(Find<BossStageClearPopup>());
				RunUntil(() => Find<BossStageClearPopup>() != null);
				RunUntil(() => ServerRecord(45)?.score > 0);
				string score = ServerRecord(45).Value.score.ToString();
				var counted = Find<BossStageClearPopup>().GetComponentInChildren<CountUpLabel>(true).GetComponent<UILabel>();
				RunUntil(() => counted.text == score);
				CloseClearPopups();

				// The cleared boss sphere's story button opens the boss's story.
				var story = Find<StageSelectMapManager>().GetStageSphere(false, 45).transform.Find("StoryButton").gameObject;
				RunUntil(() => story.activeInHierarchy);
				UICamera.Tap(story);
				RunUntil(() => Find<StoryPopup>() != null);
				// The first close (a skip) stops the story's scroll, the second closes it.
				var close = Find<StoryPopup>().transform.Find("Contents/CloseButton/Label").GetComponent<UILabel>();
				RunUntil(() => close.text == Localization.Get("popup_skip"));
				Tap(Find<StoryPopup>(), "CloseButton");
				Assert.Equal(Localization.Get("close"), close.text);
				Tap(Find<StoryPopup>(), "CloseButton");
				RunUntil(() => Find<StoryPopup>() == null);
			}
		}

		// A cleared stage played again and given up: the stage select opens again, its focus on
		// that stage's sphere.
		[Fact]
		public void StageSelectOpensAgainAfterAStageWasPlayed()
		{
			using (var scope = new ServerScope())
			{
				Boot(scope);
				ClearStages(1, 3);
				OpenStageSelect();
				var game = EnterStage(2);
				RunUntil(() => Started(game));
				// The common menu's exit button, as CommonMenu sends it to the scene.
				game.SendMessage("OnClickExitButton");
				RunUntil(() => Find<GiveUpPopup>() != null);
				Tap("YesButton");
				RunUntil(() => game == null);
				StageSelectStarted();
				var sphere = Find<StageSelectMapManager>().GetStageSphere(false, 2);
				Assert.NotNull(sphere.transform.Find("StageSphereFocus(Clone)"));
			}
		}
	}
}
