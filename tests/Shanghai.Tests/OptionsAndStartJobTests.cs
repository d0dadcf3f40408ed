// The common menu and the help popups' options, the debug tool, stage data
// delete, the takeover after a restore and the first "download all", through the game's screens.
using System;
using System.IO;
using System.Linq;
using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	public class OptionsAndStartJobTests
	{
		// The popup of exactly that class (not one derived from it).
		static T Popup<T>() where T : SimplePopup
		{
			return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(p => p.GetType() == typeof(T));
		}

		// Scene 0 on a device whose terms were accepted before.
		static void StartLogoScene()
		{
			PlayerPrefsManager.SetTermsCheck(true);
			Player.RegisterScene(0, "Logo", Program.BuildLogoScene);
			SceneManager.LoadScene(0);
		}

		// MyPage, once it has shown the player's info.
		static void OpenMyPage()
		{
			var page = Open<MyPageSceneManager>("MyPage");
			RunUntil(() => page.transform.Find("Root/Info/StageNo").GetComponent<UILabel>().text.Length > 0);
		}

		// The common menu opens from the scene's menu button; its BGM and SE buttons and its 3D,
		// tile scale and difficulty switches turn each setting over, and the next start reads them
		// back (the prefs and the options file).
		[Fact]
		public void CommonMenuSettingsAreStoredAndReadBackAfterARestart()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				OpenMyPage();
				Assert.False(OptionManager.Instance.Is3dView);
				Assert.True(OptionManager.Instance.IsSeltaroScale);
				Assert.False(OptionManager.Instance.IsHardGame);
				Tap("CommonMenuButton");
				RunUntil(() => Find<CommonMenu>() != null);
				var menu = Find<CommonMenu>().transform;
				RunUntil(() => menu.Find("Contents/BGMButton").GetComponent<UISprite>().spriteName == "common_menu_bgm");
				foreach (string button in new[] { "BGMButton", "SEButton", "Background3DSwitch", "ScaleSwitch", "DifficultySwitch" })
				{
					Tap(button);
				}
				Assert.Equal("common_menu_bgm_off", menu.Find("Contents/BGMButton").GetComponent<UISprite>().spriteName);
				Assert.Equal("common_menu_se_off", menu.Find("Contents/SEButton").GetComponent<UISprite>().spriteName);
				Tap("CloseButton");
				RunUntil(() => Find<CommonMenu>() == null);

				Player.Reset();
				ServerScope.ForgetOptions();
				CommonManager manager = scope.BootCommonManager();
				Assert.True(manager.GetOptionManager<BGMManager>().muteFlag);
				Assert.True(manager.GetOptionManager<SEManager>().muteFlag);
				Assert.True(OptionManager.Instance.Is3dView);
				Assert.False(OptionManager.Instance.IsSeltaroScale);
				Assert.True(OptionManager.Instance.IsHardGame);
			}
		}

		// The survival explanation's tile scale and 3D switches turn their options over.
		[Fact]
		public void HelpPopupSwitchesChangeTheirOptions()
		{
			using (var scope = new ServerScope())
			{
				var manager = scope.BootCommonManager();
				var data = manager.GetOptionManager<DataManager>();
				bool fetched = false;
				data.SendEvent2List(() => fetched = true, null);
				RunUntil(() => fetched);
				manager.AddNextSceneParam(NextSceneParamKey.EventData, data.EventList.list.First(e => e.type == "survival"));
				Open<SurvivalShanghaiSceneManager>("Survival_Shanghai");
				RunUntil(() => Find<SurvivalExplainPopup>() != null);
				Assert.True(OptionManager.Instance.IsSeltaroScale);
				Tap("ScaleSwitch");
				Tap("Background3DSwitch");
				Assert.False(OptionManager.Instance.IsSeltaroScale);
				Assert.True(OptionManager.Instance.Is3dView);
			}
		}

		// Title's debug button asks first; its Yes opens the debug tool, whose crystal input and
		// button set the player's crystals on the server.
		[Fact]
		public void DebugToolOpensFromTheConfirmAndAddsCrystals()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				Open<TitleSceneManager>("Title");
				Tap("DebugToolButton");
				Tap("YesButton");
				RunUntil(() => Find<DebugToolPopup>() != null);
				Find<DebugToolPopup>().transform.Find("Contents/AddCrystalInput").GetComponent<UIInput>().value = "12";
				Tap("AddCrystalButton");
				RunUntil(() => UserDataUtil.GetShanghaiStatus().CrystalCnt == 12);
			}
		}

		// A player past the first area deletes the stage data from MyPage: the popup asks and shows
		// the inquiry code, the last confirmation asks again and deletes the records on the server,
		// and the game goes back to Logo.
		[Fact]
		public void StageDataDeleteShowsTheCodeDeletesAndGoesBackToLogo()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				ClearStages(2, 3);
				OpenMyPage();
				Tap("ClearInfoDeleteButton");
				RunUntil(() => Find<StageDataDeletePopup>() != null);
				string code = CommonManager.GetInstance().UserInquiryCode;
				Assert.False(string.IsNullOrEmpty(code));
				Assert.Contains(code, Find<StageDataDeletePopup>().transform.Find("Contents/Query").GetComponent<UILabel>().text);
				RunUntil(() => Find<StageDataDeletePopup>().Body.Length > 0);
				Tap("DeleteButton");
				RunUntil(() => Find<StageDataDeleteLastConfirmationPopup>() != null);
				RunUntil(() => Find<StageDataDeleteLastConfirmationPopup>().Body.Length > 0);
				Tap("DeleteButton");
				RunUntil(() => Popup<SimplePopup>() != null);
				Assert.Equal(Localization.Get("stage_data_delete_complete_body"), Popup<SimplePopup>().Body);
				Assert.Equal(0, UserDataUtil.GetShanghaiStatus().MaxArea);
				Tap("OkButton");
				RunUntil(() => Player.lastSceneWithoutBuilder == "Logo");
			}
		}

		// A player still in the first area gets the "no delete" popup instead.
		[Fact]
		public void StageDataDeleteIsRefusedInTheFirstArea()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				ClearStages(1, 104);
				OpenMyPage();
				Tap("ClearInfoDeleteButton");
				RunUntil(() => Popup<SimplePopup>() != null);
				Assert.Equal(Localization.Get("stage_data_no_delete_body"), Popup<SimplePopup>().Body);
				Assert.Null(Find<StageDataDeletePopup>());
			}
		}

		// An old save with two purchases: the first boot restores them (stages and the crystal
		// cap), then offers the takeover of the old save, whose Yes brings its stages and crystals.
		// Until then the logo's taps skip nothing.
		[Fact]
		public void OldSaveWithPurchasesIsRestoredThenOfferedTheTakeover()
		{
			using (var scope = new ServerScope())
			{
				var save = new SaveDataVer1();
				for (int i = 1; i <= 5; i++)
				{
					save.Payments.Add(i <= 2);
				}
				for (int stage = 1; stage <= 105; stage++)
				{
					save.StageDatas.Add(new SaveDataVer1.StageData { score = stage <= 20 ? 1000 : -1, clear = stage <= 20 });
				}
				save.WriteData();
				StartLogoScene();
				RunUntil(() => Popup<SimplePopup>() != null);
				Assert.Equal(Localization.Get("popup_finish_stage_restore_body"), Popup<SimplePopup>().Body);
				Assert.Equal(45, PlayerPrefsManager.GetPurchaseStage());
				Assert.Equal(20, UserDataUtil.GetShanghaiStatus().MaxStage);
				Tap("OkButton");
				RunUntil(() => Popup<SimpleTwoButtonPopup>() != null);
				Assert.Equal(Localization.Get("popup_hand_over_game_data_title"), Popup<SimpleTwoButtonPopup>().Title);
				// Taps on the logo wait for the takeover to end.
				Tap("Logo");
				Tap("Logo");
				for (int i = 0; i < 10; i++) Player.RunFrame(1f / 30f);
				Assert.Null(Player.lastSceneWithoutBuilder);
				Tap("YesButton");
				RunUntil(() => Popup<SimplePopup>() != null);
				Assert.Equal(Localization.Get("popup_get_crystal_title"), Popup<SimplePopup>().Title);
				Assert.Equal(4, UserDataUtil.GetShanghaiStatus().CrystalCnt);
			}
		}

		// The boot fetches the list of downloadable files; a first "download all" from MyPage then
		// shows its file count while the files come down, and ends with the success popup.
		[Fact]
		public void FirstDownloadAllShowsItsFileCount()
		{
			using (var scope = new ServerScope())
			{
				string files = Path.Combine(scope.DataDir, "server");
				Directory.CreateDirectory(files);
				foreach (string name in new[] { "a.unity3d", "b.unity3d", "c.unity3d" })
				{
					File.WriteAllBytes(Path.Combine(files, name), new byte[] { 1, 2, 3 });
					scope.Server.ResourceFiles.Add(name);
				}
				scope.Server.ResourceRoot = new Uri(files).AbsoluteUri;
				StartLogoScene();
				RunUntil(() => Player.lastSceneWithoutBuilder == "Title");
				RunUntil(() => Shanghai.ResourceManager.isValidityList && Shanghai.ResourceManager.GetResourceList().LatestResource.Count == 3);

				OpenMyPage();
				Tap("DownloadButton");
				Tap("YesButton");
				var label = Find<MyPageSceneManager>().transform.Find("Progress/FileLabel").GetComponent<UILabel>();
				RunUntil(() => label.text.EndsWith(" / 3"));
				RunUntil(() => Popup<SimplePopup>() != null);
				Assert.Equal(Localization.Get("asset_bundle_all_download_success_title"), Popup<SimplePopup>().Title);
				Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "AssetBundles", "c.unity3d")));
			}
		}
	}
}
