using Obnedor;
using UnityEngine;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	// The game's common popup over the maker's window (SceneBase.SceneChange with its fade
	// is gone through by JoinsJobTests).
	public class PopupJobTests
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
	}
}
