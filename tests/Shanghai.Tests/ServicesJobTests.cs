using System.Collections.Generic;
using System.Linq;
using Obnedor;
using UnityEngine;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	// Stamina, shop, ads and trade, login bonus, presents, friends, invites, my page,
	// hand-over and links, through the game's screens on the server, billing and ad stand-ins.
	public class ServicesJobTests
	{
		// The plain message popup on screen (not one of its subclasses), or null.
		static SimplePopup Message()
		{
			return Object.FindObjectsOfType<SimplePopup>().FirstOrDefault(p => p.GetType() == typeof(SimplePopup));
		}

		// A player past the beginner stages, with today's login bonus already taken unless it is
		// left for the stage select to show; the status as the server has it.
		static ShanghaiStatus PastTheBeginnerStages(ServerScope scope, bool loginBonusTaken = true)
		{
			scope.BootCommonManager();
			int done = 0;
			Renvotor.DebugTool.SendStageClear(false, 1, 15, () => done++);
			if (loginBonusTaken) CommunicationUtil.MainLoginbonus(result => done++); else done++;
			RunUntil(() => done == 2);
			return FetchStatus();
		}

		// The shop shows a frame for the store's catalogue (and the crystal-piece frame) with the
		// store's prices; a purchase on the unpaid store ends in the cancelled path, no crystal given.
		[Fact]
		public void ShopListsTheStoreProductsAndAPurchaseIsCancelled()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				PopupUtil.CreatePopup<ShopPopup>();
				RunUntil(() => Object.FindObjectsOfType<ShopFrame>().Length == 6);
				Assert.Contains(Object.FindObjectsOfType<UILabel>(), l => l.text == "¥3,800");
				Tap("BuyButton");
				RunUntil(() => Message() != null);
				Assert.Equal(Localization.Get("payment_on_payment_transaction_cancel"), Message().Body);
				Tap("OkButton");
				RunUntil(() => Message() == null);
				Assert.Equal(0, FetchStatus().CrystalCnt);
				Assert.NotNull(Find<ShopPopup>());
				// the shop's own status refresh after the failed purchase
				RunUntil(() => Indicator.GetCount() == 0);
			}
		}

		// The buy button of the popup that asks for a crystal opens the shop; once the shop is
		// closed, the popup takes taps again.
		[Fact]
		public void UseCrystalPopupBuyButtonOpensTheShop()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				var popup = PopupUtil.CreatePopup<UseCrystalOrCrystalPiecePopup>();
				popup.Init(1, 0);
				Tap(popup, "BuyButton");
				RunUntil(() => Object.FindObjectsOfType<ShopFrame>().Length == 6 && Indicator.GetCount() == 0);
				Tap(Find<ShopPopup>(), "CloseButton");
				RunUntil(() => Find<ShopPopup>() == null);
				Tap(popup, "NoButton");
				RunUntil(() => Find<UseCrystalOrCrystalPiecePopup>() == null);
			}
		}

		// Points earned on the offerwall (opened from the shop's crystal-piece frame) are spent at
		// Tapjoy and added to the pieces on the server; the trade popup shows the pieces before and
		// after.
		[Fact]
		public void OfferwallPointsTradeForCrystalPieces()
		{
			using (var scope = new ServerScope())
			{
				TapjoyManager tapjoy = scope.BootCommonManager().tapjoyManager;
				ShanghaiStatus status = SetOnServer("piece_crystal", 5);
				RunUntil(() => tapjoy.isConnected);
				PopupUtil.CreatePopup<ShopPopup>();
				Tap("GetFreeButton");
				RunUntil(() => Find<AdVideoPreparation>() != null);
				TapjoyUnity.Tapjoy.SetCurrencyBalanceForTest(30);
				RunUntil(() => Find<AdVideoPreparation>() == null && tapjoy.myTapjoyPoint == 30);
				Tap("TradeButton");
				RunUntil(() => Find<TradeCrystalPiecePopup>() != null);
				Assert.Equal(35, status.CrystalPieceCnt);
				Assert.Equal(35, FetchStatus().CrystalPieceCnt);
				RunUntil(() => tapjoy.myTapjoyPoint == 0);
			}
		}

		// The crystal-piece button of the stage select's status bar: 100 pieces become a crystal on
		// the server and the finish popup shows the counts. With fewer than 100 the popup shows the
		// shortage view, without the exchange button.
		[Fact]
		public void PiecesExchangeForACrystalAndTooFewAreRefused()
		{
			using (var scope = new ServerScope())
			{
				PastTheBeginnerStages(scope);
				var stageSelect = Open<StageSelectVer2SceneManager>("StageSelectVer2");
				RunUntil(() => stageSelect.isInitFinish);
				ShanghaiStatus status = SetOnServer("piece_crystal", 150);
				int crystals = status.CrystalCnt;
				Tap("CrystalPiecePlusButton");
				Tap("YesButton");
				RunUntil(() => Find<FinishTradeCrystalPopup>() != null && !(Find<FinishTradeCrystalPopup>() is TradeCrystalPopup));
				Assert.Equal(crystals + 1, status.CrystalCnt);
				Assert.Equal(50, status.CrystalPieceCnt);
				Assert.Equal("50", stageSelect.transform.Find("StatusView/CrystalPiece/Count").GetComponent<UILabel>().text);
				Tap("OkButton");
				RunUntil(() => Find<FinishTradeCrystalPopup>() == null);

				Tap("CrystalPiecePlusButton");
				RunUntil(() => Shown("Shortage"));
				Assert.False(Shown("YesButton"));
				Assert.Equal(crystals + 1, FetchStatus().CrystalCnt);
			}
		}

		// Today's login bonus on the stage select: the tiles are shown (their clip's event), a tap
		// plays the chosen tile's clip, whose event opens the result; closing it flips the others,
		// then the close button ends the bonus with its item in the status, and the stage select
		// goes on.
		[Fact]
		public void LoginBonusShowsPlaysGrantsAndLetsTheStageSelectGoOn()
		{
			using (var scope = new ServerScope())
			{
				PastTheBeginnerStages(scope, false);
				var stageSelect = Open<StageSelectVer2SceneManager>("StageSelectVer2");
				RunUntil(() => Shown("Description"));
				Assert.False(stageSelect.isInitFinish);
				Tap("Seltaro2");
				RunUntil(() => Find<LoginBonusResultPopup>() != null);
				Assert.False(Shown("Seltaro2"));
				MainLoginBonus.Data hit = Find<LoginBonusResultPopup>().LoginBonusData;
				int before = LoginBonusManager.GetBeforePossessionCount(hit.item);
				Tap("OkButton");
				RunUntil(() => Shown("CloseButton"));
				Tap("CloseButton");
				RunUntil(() => stageSelect.isInitFinish);
				Assert.Null(Find<LoginBonusPopup>());
				Assert.Equal(before + hit.num, LoginBonusManager.GetBeforePossessionCount(hit.item));
				Assert.True(UserDataUtil.GetShanghaiStatus().LoginBonus);
			}
		}

		// "Receive all" takes every present on the server: the popup shows the crystals before and
		// after, and the list then shows them all received.
		[Fact]
		public void AllPresentsAreReceived()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				ShanghaiStatus status = FetchStatus();
				InvitedBy(scope, "friend-1", status.InviteCode);
				InvitedBy(scope, "friend-2", status.InviteCode);
				FetchStatus();
				var box = PopupUtil.CreatePopup<PresentListPopup>();
				RunUntil(() => Object.FindObjectsOfType<PresentListFrame>().Length == 2 && box.transform.Find("Contents/AllReceiveButton").GetComponent<Collider>().enabled);
				Tap("AllReceiveButton");
				RunUntil(() => Shown("AfterCrystalView"));
				Assert.Equal(2, status.CrystalCnt);
				Assert.Equal("0", Find<ConfirmAllReceivePresentPopup>().transform.Find("Contents/BeforeCrystalView/Count").GetComponent<UILabel>().text);
				Assert.Equal("2", Find<ConfirmAllReceivePresentPopup>().transform.Find("Contents/AfterCrystalView/Count").GetComponent<UILabel>().text);
				Tap("OkButton");
				RunUntil(() => Find<ConfirmAllReceivePresentPopup>() == null && Object.FindObjectsOfType<PresentListFrame>().Length == 2);
				var kept = new PresentList();
				kept.ReadData();
				Assert.Equal(new[] { 1, 1 }, kept.PresentDatas.Select(p => p.isReceived));
				Assert.Equal(2, FetchStatus().CrystalCnt);
			}
		}

		// On the friend list: another player's friend code entered in the register popup makes them
		// a friend; the greeting gives them a present; the row's release button removes them.
		[Fact]
		public void FriendRegistersByCodeIsGreetedAndRemoved()
		{
			using (var scope = new ServerScope())
			{
				var data = scope.BootCommonManager().GetOptionManager<DataManager>();
				string code = System.Text.Json.JsonDocument.Parse(Post(scope, "friend_info", "friend-1")).RootElement.GetProperty("data").GetProperty("friend_code").GetString();
				Open<FriendsListSceneManager>("FriendsList");
				// The auto-greeting switch tells its state as it starts.
				RunUntil(() => data.IconItemList != null && Message() != null);
				Tap("OkButton");
				RunUntil(() => Message() == null);

				Tap("FriendInviteButton");
				RunUntil(() => Shown("CodeInput"));
				Find<FriendRegistPopup>().GetComponentInChildren<UIInput>().value = code;
				Tap("RegistButton");
				RunUntil(() => Message() != null);
				Tap("OkButton");
				RunUntil(() => Shown("ReleaseButton"));
				Assert.Equal(code, data.FriendList.list.Single().friend_code);

				Tap("GreetingButton");
				Tap("YesButton");
				RunUntil(() => Message() != null && Message().Body == Localization.Get("mypage_greeting_popup3_body"));
				Assert.Contains("Greeting", Post(scope, "present_list", "friend-1"));
				Tap("OkButton");
				RunUntil(() => Message() == null);

				Tap("ReleaseButton");
				Tap("YesButton");
				RunUntil(() => Message() != null);
				Tap("OkButton");
				RunUntil(() => !Shown("ReleaseButton"));
				Assert.Empty(data.FriendList.list);
			}
		}

		// A second area cleared in normal mode: back on the stage select, the friend-slot popup
		// tells of one more friend slot, and the server raises the count.
		[Fact]
		public void SecondAreaClearRaisesTheFriendSlots()
		{
			using (var scope = new ServerScope())
			{
				PastTheBeginnerStages(scope);
				ClearStages(1, 105);
				ClearStages(2, 100);
				// As the clear of an area's last stage leaves it.
				FetchStatus().AreaClearFlg = true;
				var data = UserDataUtil.GetDataManager();
				bool fetched = false;
				data.UpdateAllFriendInfo(() => fetched = true, null);
				RunUntil(() => fetched);
				int slots = data.FriendInfo.friend_slot_max;
				Open<StageSelectVer2SceneManager>("StageSelectVer2");
				RunUntil(() => Message() != null && Message().Title == Localization.Get("friend_increace_area_popup_title"));
				Assert.Equal(slots + 1, data.FriendInfo.friend_slot_max);
			}
		}

		// From Title's invite button: the popup leads to the code input; this player's own code is
		// refused (4122), a friend's code is taken and the friend gets a present.
		[Fact]
		public void InviteCodeIsEnteredAndTheOwnCodeRefused()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				string friendCode = System.Text.Json.JsonDocument.Parse(Post(scope, "main_status", "friend-1")).RootElement.GetProperty("data").GetProperty("invite_code").GetString();
				ShanghaiStatus status = FetchStatus();
				Open<TitleSceneManager>("Title");
				Tap("InviteFriendButton");
				Tap("NextButton");
				RunUntil(() => Shown("CodeInput"));
				Find<InviteFriendInputPopup>().GetComponentInChildren<UIInput>().value = status.InviteCode;
				Tap("DecideButton");
				RunUntil(() => Find<SimpleQueryPopup>() != null);
				Assert.Contains("4122", Find<SimpleQueryPopup>().Body);
				Tap("OkButton");
				RunUntil(() => Find<SimpleQueryPopup>() == null);

				Find<InviteFriendInputPopup>().GetComponentInChildren<UIInput>().value = friendCode;
				Tap("DecideButton");
				RunUntil(() => Message() != null && Message().Body == Localization.Get("popup_invite_comp_body"));
				Assert.Contains("Invite bonus", Post(scope, "present_list", "friend-1"));
				Assert.True(FetchStatus().NewList);
			}
		}

		// A hand-over code issued from Title's hand-over popup is kept, and the Title that the popup
		// goes back to shows it; closing that popup checks the member with the server and, with
		// nothing taken over yet, forgets the code.
		[Fact]
		public void HandOverCodeIsShownOnTitle()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				Open<TitleSceneManager>("Title");
				Tap("HandOverButton");
				Tap("StartHandOverButton");
				RunUntil(() => Find<HandOveringPopup>() != null && Shown("Code"));
				string code = PlayerPrefsManager.GetExecuteHandoverCode();
				Assert.Equal(8, code.Length);
				Assert.Equal(code, Find<HandOveringPopup>().transform.Find("Contents/Code").GetComponent<UILabel>().text);
				Tap("CloseButton");
				RunUntil(() => Find<HandOveringPopup>() == null);
				Assert.Equal(string.Empty, PlayerPrefsManager.GetExecuteHandoverCode());
				Assert.NotNull(Find<TitleSceneManager>());
			}
		}

		// My page's other-features list: each link opens its own page.
		[Fact]
		public void EachOtherFeaturesLinkOpensItsOwnPage()
		{
			using (var scope = new ServerScope())
			{
				var data = scope.BootCommonManager().GetOptionManager<DataManager>();
				Open<MyPageSceneManager>("MyPage");
				RunUntil(() => data.IconItemList != null);
				Tap("OtherButton");
				RunUntil(() => Shown("LinkButton(Clone)"));
				foreach (var link in Find<OtherFeaturesPopup>().GetComponentsInChildren<SimpleButton>().Where(b => b.name == "LinkButton(Clone)"))
				{
					UICamera.Tap(link.gameObject);
				}
				Assert.Equal(new[] { "terms", "privacy", "shikin", "trade" }, Player.openedURLs.Select(url => url.Substring(url.LastIndexOf('=') + 1)));
			}
		}

		// On my page: an emptied nickname can't be decided and nothing is sent; a new one is sent
		// and shown. The character select shows character 1's own profile; its choice is kept on the
		// server and shown as the avatar.
		[Fact]
		public void NicknameChangesAndACharacterIsSelected()
		{
			using (var scope = new ServerScope())
			{
				var data = scope.BootCommonManager().GetOptionManager<DataManager>();
				var page = Open<MyPageSceneManager>("MyPage");
				RunUntil(() => data.IconItemList != null);

				Tap("NicknameButton");
				RunUntil(() => Shown("NicknameInput"));
				var input = Find<NicknameInputPopup>().GetComponentInChildren<UIInput>();
				input.value = string.Empty;
				Tap("DecideButton");
				input.value = "Seltaro";
				Assert.Equal(string.Empty, FetchStatus().Nickname);
				Tap("DecideButton");
				RunUntil(() => Message() != null);
				Assert.Equal("Seltaro", UserDataUtil.GetShanghaiStatus().Nickname);
				Tap("OkButton");
				RunUntil(() => page.transform.Find("Root/Info/Nickname").GetComponent<UILabel>().text == "Seltaro");

				Tap("CharacterSelectButton");
				RunUntil(() => Shown("SelectButton"));
				Tap(Find<CharacterSelectPopup>().GetComponentsInChildren<CharacterSelectPopupCharacterColumn>().First(c => c.charaId == 1), "ProfileButton");
				RunUntil(() => Find<CharacterSelectProfilePopup>() != null);
				Assert.Equal(Localization.Get("mypage_avatarchara_name_1"), Find<CharacterSelectProfilePopup>().Title);
				Tap(Find<CharacterSelectProfilePopup>(), "CloseButton");
				RunUntil(() => Find<CharacterSelectProfilePopup>() == null);
				Tap("SelectButton");
				RunUntil(() => Find<SimpleMiniPopup>() != null);
				Assert.Equal(3, data.FriendInfo.base_chara);
				Tap("OkButton");
				RunUntil(() => page.transform.Find("Root/AvatarAnchor").GetComponentInChildren<AvatarSprite>() != null);
				bool fetched = false;
				data.SendFriendInfo("get", () => fetched = true, code => { });
				RunUntil(() => fetched);
				Assert.Equal(3, data.FriendInfo.base_chara);
			}
		}

		// On the stage select with no hearts: the status bar's timer gives a heart back when its
		// time is up. With none (as the server counts), a stage tap opens the shortage popup with
		// its ad button, and its refill spends a crystal for the hearts.
		[Fact]
		public void HeartsRecoverAndAreRefilledAndTheShortagePopupOffersAnAd()
		{
			using (var scope = new ServerScope())
			{
				ShanghaiStatus status = SetOnServer("heart_payment", PastTheBeginnerStages(scope).StaminaCnt);
				AdManager ad = CommonManager.GetInstance().GetOptionManager<AdManager>();
				Assert.Equal(0, status.StaminaCnt);
				// The next heart a second away.
				status.StaminaTime = 1;
				RunUntil(() => ad.isReadyAdVideo);
				var stageSelect = Open<StageSelectVer2SceneManager>("StageSelectVer2");
				RunUntil(() => status.StaminaCnt == 1);
				Assert.Equal("1", stageSelect.transform.Find("StatusView/Stamina/Count").GetComponent<UILabel>().text);

				RunUntil(() => stageSelect.isInitFinish);
				Assert.Equal(0, FetchStatus().StaminaCnt);
				SetOnServer("crystal_free", 1);
				UICamera.Tap(Find<CurrentStageSphere>().gameObject);
				RunUntil(() => Find<ShortageStaminaPopup>() != null && Shown("YesButton"));
				Assert.NotNull(Find<ShortageStaminaPopup>().GetComponentInChildren<AdVideoCheckButton>());

				Tap("YesButton");
				RunUntil(() => Find<ShortageStaminaPopup>() == null);
				Assert.Equal(5, status.StaminaCnt);
				Assert.Equal(0, status.CrystalCnt);
			}
		}
	}
}
