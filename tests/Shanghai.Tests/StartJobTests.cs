using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Shanghai.Tests
{
	public class StartJobTests
	{
		// Runs frames at 30 fps until the condition holds (the server answers on its own thread).
		static void RunUntil(Func<bool> condition)
		{
			for (int i = 0; i < 600 && !condition(); i++)
			{
				Player.RunFrame(1f / 30f);
				Thread.Sleep(2);
			}
			Assert.True(condition());
		}

		static void StartLogoScene()
		{
			Player.RegisterScene(0, "Logo", Program.BuildLogoScene);
			SceneManager.LoadScene(0);
		}

		static bool LogoPlays()
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == "SkipLabel");
		}

		// Scene 0 boots the game as README's start does (the example's entry point, its typed
		// lines): on a fresh device the terms popup holds the boot until it is accepted; then the
		// server's status is stored, purchases are restored and the first-boot path plays the logo
		// and the trademark on to Title, without taps. The stop saves the prefs, so the next start
		// skips the terms, fetches the stage records the server now holds and marks the tutorials
		// finished.
		[Fact]
		public void LogoSceneBootsAndGoesToTitle()
		{
			using (new ServerScope())
			{
				Console.SetIn(new StringReader("wait 1\ntap AgreeButton\nwait 20\nquit\n"));
				Assert.Equal(0, typeof(Program).Assembly.EntryPoint.Invoke(null, null));
				Assert.Equal("Title", Player.lastSceneWithoutBuilder);
				Assert.Equal("Logo", SceneBase.PrevSceneName);
				Assert.True(PlayerPrefsManager.GetTermsCheck());
				ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
				Assert.True(status.InitFlg);
				Assert.Equal(5, status.StaminaCnt);
				Assert.True(status.MemberId > 0);
				Assert.Equal(0, PlayerPrefsManager.GetPurchaseStage());
				Assert.Equal(0, PlayerPrefs.GetInt("IsFinishTutorialTitle"));

				bool cleared = false;
				CommunicationUtil.StageInfo(r => cleared = true, "set", CommunicationUtil.CreateParam(new Dictionary<string, object> { { "area", 1 }, { "stage", 1 }, { "score", 5000 } }));
				RunUntil(() => cleared);
				Player.Reset();
				StartLogoScene();
				RunUntil(LogoPlays);
				Assert.Null(UnityEngine.Object.FindObjectOfType<TermsCheckPopup>());
				status = UserDataUtil.GetShanghaiStatus();
				Assert.False(status.InitFlg);
				Assert.True(status.StageDataSync);
				Assert.Equal(1, status.MaxStage);
				Assert.Equal(2, UserDataUtil.GetDataManager().CurrentStage);
				Assert.Equal(1, PlayerPrefs.GetInt("IsFinishTutorialTitle"));
				RunUntil(() => Player.lastSceneWithoutBuilder == "Title");
			}
		}
	}
}
