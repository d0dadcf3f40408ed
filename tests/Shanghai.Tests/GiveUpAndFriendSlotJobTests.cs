// Issue 11's tests: the give-up popups leading to the item guide, and the friend-slot purchase.
using System.Collections.Generic;
using Obnedor;
using UnityEngine;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	public class GiveUpAndFriendSlotJobTests
	{
		// A stage given up at a deadlock (deadlock popup, then the give-up popup's yes) goes back to
		// stage select and counts; after four in a row the next deadlock shows the undo-and-retry
		// guide in place of the deadlock popup, and closing it clears the count and opens that popup.
		[Fact]
		public void FourDeadlockGiveUpsInARowLeadToTheItemGuide()
		{
			using (var scope = new ServerScope())
			{
				var manager = scope.BootCommonManager();
				var data = manager.GetOptionManager<DataManager>();
				PlayerPrefsManager.SetFinishTutorial(PlayerPrefsManager.TutorialType.PlayStage, true);
				for (int giveUps = 0; ; giveUps++)
				{
					manager.AddNextSceneParam(NextSceneParamKey.StageLevelParam, data.GetCurrentZodiacStageDataList(false)[0]);
					var scene = Constellation();
					var parameter = scene.GetComponent<GameParameterBase>();
					RunUntil(() => parameter.IsRoundStarted);
					TakePairIntoDeadlock(scene);
					if (giveUps == 4) break;
					RunUntil(() => Find<NormalDeadlockPopup>() != null);
					Tap("GiveUpButton");
					RunUntil(() => Find<GiveUpUseAutoplayPopup>() != null);
					Tap("YesButton");
					RunUntil(() => scene == null);
					Assert.Equal("StageSelectVer2", Player.lastSceneWithoutBuilder);
					Assert.Equal(giveUps + 1, data.PlayData.Constellation.DeadlockGiveUpAndNoUseItemCount);
				}
				RunUntil(() => Find<GuideItemPopup>() != null);
				Assert.Null(Find<NormalDeadlockPopup>());
				RunUntil(() => Shown("UndoAndRetryGuide"));
				Assert.False(Shown("UnlockGuide"));
				Tap("OkButton");
				RunUntil(() => Find<NormalDeadlockPopup>() != null);
				Assert.Equal(0, data.PlayData.Constellation.DeadlockGiveUpAndNoUseItemCount);
			}
		}

		// The friends list screen: its manager and what it binds; both slot buttons send
		// OnFriendSlotIncreace to it. The switch starts before the manager sets its callback.
		static FriendsListSceneManager FriendsList()
		{
			var greeting = new GameObject("AutoGreetingSwitch").AddComponent<SwitchButton>();
			Bind(greeting, "switchTween", greeting.gameObject.AddComponent<TweenPosition>());
			var scene = new GameObject("SceneManager").AddComponent<FriendsListSceneManager>();
			Bind(scene, "m_autoGreetingSwitch", greeting);
			Bind(scene, "m_friendUserListView", Child<FriendUserListView>(scene, "FriendList"));
			Bind(scene, "m_greetingButton", Child<SimpleButton>(scene, "GreetingButton"));
			foreach (string name in new[] { "m_friendSlotIncreaceButtonTop", "m_friendSlotIncreaceButton" })
			{
				var button = Child<SimpleButton>(scene, name);
				button.onClickSendMessageTarget = scene.gameObject;
				button.onClickSendMessage = "OnFriendSlotIncreace";
				Bind(scene, name, button);
			}
			Bind(scene, "m_friendSlotIncreaceLabel", Child<UILabel>(scene, "SlotLabel"));
			Bind(scene, "m_friendCountLabel", Child<UILabel>(scene, "CountLabel"));
			return scene;
		}

		// The server's crystal count is set, as a purchase would, and the status read back.
		static void SetCrystals(int crystals)
		{
			bool done = false;
			CommunicationUtil.MainStatus(result => {
				UserDataUtil.GetShanghaiStatus().SetMainStatus(new MainStatus(result));
				done = true;
			}, CommunicationUtil.CreateParam(new Dictionary<string, object> { { "crystal_free", crystals } }));
			RunUntil(() => done);
		}

		// A slot costs 3 crystals: with none, the offer leads to the lack-of-crystals popup; with 5,
		// to the confirm popup, whose yes buys the slot on the server and spends the 3 crystals.
		[Fact]
		public void FriendSlotPurchaseGoesByThePlayersCrystals()
		{
			using (var scope = new ServerScope())
			{
				var data = scope.BootCommonManager().GetOptionManager<DataManager>();
				FriendsList();
				RunUntil(() => data.IconItemList != null);
				int slots = data.FriendInfo.friend_slot_max;

				Tap("m_friendSlotIncreaceButton");
				Tap("YesButton");
				RunUntil(() => Find<FriendSlotIncreaceLackCrystalPopup>() != null);
				Assert.Null(Find<FriendSlotIncreaceConfirmPopup>());
				Tap("NoButton");
				RunUntil(() => Find<FriendSlotIncreaceLackCrystalPopup>() == null);

				SetCrystals(5);
				Tap("m_friendSlotIncreaceButton");
				Tap("YesButton");
				RunUntil(() => Find<FriendSlotIncreaceConfirmPopup>() != null);
				Tap("YesButton");
				RunUntil(() => Find<SimplePopup>() != null && Find<SimplePopup>().Body == Localization.Get("friend_increace_popup_body_4"));
				Assert.Equal(2, data.ShStatus.CrystalCnt);
				Assert.Equal(1, data.FriendInfo.friend_slot_buy);
				Assert.Equal(slots + 1, data.FriendInfo.friend_slot_max);
			}
		}
	}
}
