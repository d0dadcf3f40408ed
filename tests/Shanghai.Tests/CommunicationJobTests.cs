using System.Collections.Generic;
using System.Linq;
using Obnedor;
using UnityEngine;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	// The game's server calls through CommunicationUtil and its popups, against the
	// in-process server.
	public class CommunicationJobTests
	{
		// A new present flags the status; the gift box then fetches the list, and one present
		// received raises the crystals and is kept as received. A later present is fetched and
		// merged with the kept list, which the server no longer sends.
		[Fact]
		public void PresentIsReceivedAndTheListMerged()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				InvitedBy(scope, "friend-1", FetchStatus().InviteCode);
				ShanghaiStatus status = FetchStatus();
				Assert.True(status.NewList);
				var box = PopupUtil.CreatePopup<PresentListPopup>();
				RunUntil(() => Find<PresentListFrame>() != null);
				Assert.False(status.NewList);
				Tap("ConfirmButton");
				RunUntil(() => Find<ConfirmPresentPopup>() != null);
				Assert.Equal(1, status.CrystalCnt);
				Tap("CloseButton");
				RunUntil(() => Find<ConfirmPresentPopup>() == null);
				Tap("CloseButton");
				RunUntil(() => box == null);

				InvitedBy(scope, "friend-2", status.InviteCode);
				Assert.True(FetchStatus().NewList);
				PopupUtil.CreatePopup<PresentListPopup>();
				RunUntil(() => UnityEngine.Object.FindObjectsOfType<PresentListFrame>().Length == 2);
				var kept = new PresentList();
				kept.ReadData();
				Assert.Equal(new[] { 0, 1 }, kept.PresentDatas.Select(p => p.isReceived));
			}
		}

		// A scene of the game under the popups (their ends change scenes).
		static void StartScene()
		{
			Player.RegisterScene(1, "OldVersionStageSelect", () => new GameObject("Scene").AddComponent<OldVersionStageSelectSceneManager>());
			UnityEngine.SceneManagement.SceneManager.LoadScene(1);
			Player.RunFrame(1f / 30f);
		}

		static void RegistHandOverCode(string code)
		{
			RunUntil(() => Find<UIInput>() != null && Find<UIInput>().gameObject.activeInHierarchy);
			Find<UIInput>().value = code;
			Tap("RegistHandOverButton");
			Tap("YesButton");
		}

		// The hand-over popup issues a code and keeps it for the title; on another device the code
		// entered and confirmed moves the player there (a wrong code is 4141, with no retry), and
		// the end popup restarts the game from the logo.
		[Fact]
		public void HandOverCodeMovesThePlayerToAnotherDevice()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				StartScene();
				int member = FetchStatus().MemberId;
				PopupUtil.CreatePopup<HandOverPopup>();
				Tap("StartHandOverButton");
				RunUntil(() => Player.lastSceneWithoutBuilder == "Title");
				string code = PlayerPrefsManager.GetExecuteHandoverCode();
				Assert.Equal(8, code.Length);

				scope.NewDevice();
				scope.BootCommonManager();
				StartScene();
				Assert.NotEqual(member, FetchStatus().MemberId);
				PopupUtil.CreatePopup<HandOverPopup>();
				RegistHandOverCode("XXXXXXXX");
				RunUntil(() => Find<SimpleQueryPopup>() != null);
				Assert.Contains("4141", Find<SimpleQueryPopup>().Body);
				Tap("OkButton");
				Tap("NoButton");
				RunUntil(() => Find<ConfirmHandOverPopup>() == null);
				RegistHandOverCode(code);
				RunUntil(() => Find<ConfirmHandOverPopup>() == null && Find<SimplePopup>() != null);
				ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
				Assert.Equal(member, status.MemberId);
				Assert.False(status.StageDataSync);
				Tap("OkButton");
				RunUntil(() => Player.lastSceneWithoutBuilder == "Logo");
			}
		}

		// The status call stores the server's crystals in the player's status; spending one on a
		// hint sends crystal_decrease, and the reply lowers the status before the popup closes.
		[Fact]
		public void CrystalUseUpdatesTheStatusFromTheReply()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				SetOnServer("crystal_free", 2);
				ShanghaiStatus status = FetchStatus();
				Assert.Equal(2, status.CrystalCnt);

				var popup = PopupUtil.CreatePopup<UseCrystalOrCrystalPiecePopup>();
				popup.Init(1, 0);
				int paid = 0;
				popup.OnLeftButtonCloseFinish = () => paid++;
				Tap("YesButton");
				RunUntil(() => paid == 1);
				Assert.Equal(1, status.CrystalCnt);
				Assert.Equal(1, FetchStatus().CrystalCnt);
			}
		}

		// A status that still shows a crystal the server no longer has: crystal_decrease is
		// answered 4119, the status stays as it was and the error popup names the code.
		[Fact]
		public void CrystalUseWithTooFewCrystalsGetsTheShortageError()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				ShanghaiStatus status = FetchStatus();
				status.CrystalCnt = 1;
				var popup = PopupUtil.CreatePopup<UseCrystalOrCrystalPiecePopup>();
				popup.Init(1, 0);
				int paid = 0;
				popup.OnLeftButtonCloseFinish = () => paid++;
				Tap("YesButton");
				RunUntil(() => Find<ResendPopup>() != null);
				Assert.Contains("4119", Find<ResendPopup>().Body);
				Assert.Equal(1, status.CrystalCnt);
				Assert.Equal(0, paid);
			}
		}

		// With the server gone a status call is not sent through: the error popup asks to try
		// again, and closing it resends the same call, which then reaches the server.
		[Fact]
		public void StatusCallWithoutTheServerRetriesFromTheErrorPopup()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				scope.Server.Stop();
				bool done = false;
				CommunicationUtil.CallGetMainStatus(() => done = true);
				RunUntil(() => Find<SimpleQueryPopup>() != null);
				Assert.Equal(Localization.Get("error"), Find<SimpleQueryPopup>().Title);
				Assert.StartsWith(Localization.Get("payment_network_connection_error"), Find<SimpleQueryPopup>().Body);
				for (int i = 0; i < 10; i++) Player.RunFrame(1f / 30f);
				Assert.False(done);

				scope.Server.Start();
				Tap("OkButton");
				RunUntil(() => done);
				Assert.True(UserDataUtil.GetShanghaiStatus().MemberId > 0);
				Assert.Null(Find<SimpleQueryPopup>());
			}
		}
	}
}
