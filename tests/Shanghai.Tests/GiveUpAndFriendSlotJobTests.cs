// The give-up popups leading to the item guide, and the friend-slot purchase.
using System.Collections.Generic;
using System.Linq;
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
					var scene = Open<ShanghaiSceneManager>("shanghai");
					var parameter = scene.GetComponentInChildren<GameParameterBase>();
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

		// A slot costs 3 crystals: with none, the offer leads to the lack-of-crystals popup; with 5,
		// to the confirm popup, whose yes buys the slot on the server and spends the 3 crystals.
		[Fact]
		public void FriendSlotPurchaseGoesByThePlayersCrystals()
		{
			using (var scope = new ServerScope())
			{
				var data = scope.BootCommonManager().GetOptionManager<DataManager>();
				Open<FriendsListSceneManager>("FriendsList");
				RunUntil(() => data.IconItemList != null);
				int slots = data.FriendInfo.friend_slot_max;

				Tap("SlotButton");
				Tap("YesButton");
				RunUntil(() => Find<FriendSlotIncreaceLackCrystalPopup>() != null);
				Assert.Null(Find<FriendSlotIncreaceConfirmPopup>());
				Tap("NoButton");
				RunUntil(() => Find<FriendSlotIncreaceLackCrystalPopup>() == null);

				SetOnServer("crystal_free", 5);
				Tap("SlotButton");
				Tap("YesButton");
				RunUntil(() => Find<FriendSlotIncreaceConfirmPopup>() != null);
				Tap("YesButton");
				RunUntil(() => Object.FindObjectsOfType<SimplePopup>().Any(p => p.Body == Localization.Get("friend_increace_popup_body_4")));
				Assert.Equal(2, data.ShStatus.CrystalCnt);
				Assert.Equal(1, data.FriendInfo.friend_slot_buy);
				Assert.Equal(slots + 1, data.FriendInfo.friend_slot_max);
			}
		}
	}
}
