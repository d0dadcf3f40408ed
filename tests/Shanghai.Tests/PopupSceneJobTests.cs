using Obnedor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Shanghai.Tests.ShopJobTests;

namespace Shanghai.Tests
{
	// Issue 6: the game's common popup and scene change over the maker's window and loader.
	public class PopupSceneJobTests
	{
		// A popup from PopupUtil shows its contents once its window has faded in; its OK button
		// fades it out, and only when that tween ends does OnCloseFinish run, once, and the popup go.
		[Fact]
		public void SimplePopupReportsItsCloseWhenTheFadeEnds()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
				int closed = 0;
				popup.OnCloseFinish = () => closed++;
				Tap("OkButton");
				Player.RunFrame(0.05f);
				Assert.Equal(0, closed);
				Assert.True(popup.alpha > 0f && popup.alpha < 1f);
				RunUntil(() => closed == 1);
				Assert.True(popup == null);
				Player.RunFrame(1f / 30f);
				Assert.Equal(1, closed);
			}
		}

		// A scene's change fades the screen out first and then loads the next scene in place of
		// this one; the veil stays up for the next scene to fade in.
		[Fact]
		public void SceneChangeFadesOutAndLoadsTheNextScene()
		{
			using (var scope = new ServerScope())
			{
				CommonManager manager = scope.BootCommonManager();
				Player.RegisterScene(1, "OldVersionStageSelect", () => new GameObject("Scene").AddComponent<OldVersionStageSelectSceneManager>());
				Player.RegisterScene(2, "Title", () => new GameObject("TitleRoot"));
				SceneManager.LoadScene(1);
				Player.RunFrame(1f / 30f);
				Find<SceneBase>().SceneChange("Title");
				Player.RunFrame(1f / 30f);
				Assert.NotNull(manager.fadeVeil);
				Assert.Equal("OldVersionStageSelect", SceneManager.GetActiveScene().name);
				RunUntil(() => SceneManager.GetActiveScene().name == "Title");
				Assert.NotNull(GameObject.Find("TitleRoot"));
				Assert.Null(Find<SceneBase>());
				Assert.Equal("OldVersionStageSelect", SceneBase.PrevSceneName);
				Assert.NotNull(manager.fadeVeil);
			}
		}
	}
}
