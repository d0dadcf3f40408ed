using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	public class JoinsJobTests
	{
		static void Frames(int n) { for (int i = 0; i < n; i++) Player.RunFrame(1f / 30f); }

		static void Wait(System.Func<bool> until)
		{
			for (int i = 0; i < 600 && !until(); i++) { Frames(1); System.Threading.Thread.Sleep(2); }
			Assert.True(until());
		}

		// A player past the beginner stages on the stage select, today's login bonus taken.
		static StageSelectVer2SceneManager OpenStageSelect(ServerScope scope)
		{
			scope.BootCommonManager();
			int done = 0;
			Renvotor.DebugTool.SendStageClear(false, 1, 15, () => done++);
			CommunicationUtil.MainLoginbonus(result => done++);
			Wait(() => done == 2);
			CommunicationUtil.CallGetMainStatus(() => done++);
			Wait(() => done == 3);
			RegisterScene(1, "StageSelectVer2");
			RegisterScene(2, "FriendsList");
			SceneManager.LoadScene("StageSelectVer2");
			Wait(() => Object.FindObjectOfType<StageSelectVer2SceneManager>() != null && Object.FindObjectOfType<StageSelectVer2SceneManager>().isInitFinish);
			return Object.FindObjectOfType<StageSelectVer2SceneManager>();
		}

		static void WaitForScene(string name)
		{
			Wait(() => SceneManager.GetActiveScene().name == name && CommonManager.GetInstance().fadeVeil == null);
		}

		// The friend list opened from the stage select's menu goes back to the stage select (not to
		// MyPage, its default).
		[Fact]
		public void FriendListGoesBackToTheStageSelect()
		{
			using (var scope = new ServerScope())
			{
				var stageSelect = OpenStageSelect(scope);
				UICamera.Tap(stageSelect.transform.Find("MyMenu/FriendsList").gameObject);
				WaitForScene("FriendsList");
				UICamera.Tap(Object.FindObjectOfType<FriendsListSceneManager>().transform.Find("BackButton").gameObject);
				WaitForScene("StageSelectVer2");
			}
		}

		// Closing the blackhole how-to window on the stage select opens the blackhole select.
		[Fact]
		public void BlackholeHowToWindowReachesTheBlackholeSelect()
		{
			using (var scope = new ServerScope())
			{
				OpenStageSelect(scope);
				var window = ShanghaiTools.CreateFromResourcePrefabInParent<UIWindow>("Prefabs/UI/StageBHHowtoWindow", CommonManager.GetInstance().popupRoot.gameObject);
				Frames(2);
				UICamera.Tap(window.transform.Find("CloseButton").gameObject);
				Wait(() => Player.lastSceneWithoutBuilder == "BlackholeSelect");
			}
		}

		// Autoplay from the give-up popup plays the board through to its clear; the tool bar's
		// pause holds it until play is pressed again.
		[Fact]
		public void AutoplayClearsTheBoard()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				int done = 0;
				CommunicationUtil.CallGetMainStatus(() => done++);
				Wait(() => done == 1);
				foreach (PlayerPrefsManager.TutorialType type in System.Enum.GetValues(typeof(PlayerPrefsManager.TutorialType)))
					PlayerPrefsManager.SetFinishTutorial(type, true);
				OptionManager.Instance.Is3dView = false;
				RegisterScene(3, "shanghai");
				SceneManager.LoadScene("shanghai");
				Wait(() => Object.FindObjectOfType<ShanghaiSceneManager>() != null);
				var scene = Object.FindObjectOfType<ShanghaiSceneManager>();
				Frames(60);
				// The common menu's exit button, as CommonMenu sends it to the scene.
				scene.SendMessage("OnClickExitButton");
				Frames(10);
				UICamera.Tap(Object.FindObjectOfType<GiveUpUseAutoplayPopup>().transform.Find("Contents/AutoplayButton").gameObject);
				Wait(() => Object.FindObjectOfType<GiveUpUseAutoplayPopup>() == null && Shown("PlayButton"));
				Tap("PlayButton");
				Frames(10);
				int rest = scene.RestSeltaroAmount;
				Frames(300);
				Assert.Equal(rest, scene.RestSeltaroAmount);
				Tap("PlayButton");
				Wait(() => Object.FindObjectOfType<AutoplayQuitPopup>() != null);
				Assert.Equal(0, scene.RestSeltaroAmount);
				var replay = Object.FindObjectOfType<AutoplayQuitPopup>().transform.Find("Contents/ReplayButton/Label").GetComponent<UILabel>();
				Wait(() => replay.text == Localization.Get("autoplay_quit_popup_replay"));
			}
		}
	}
}
