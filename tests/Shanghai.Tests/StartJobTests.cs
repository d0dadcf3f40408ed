using Obnedor;
using UnityEngine;
using Xunit;

namespace Shanghai.Tests
{
	public class StartJobTests
	{
		// The persistent manager boots from its resources with the popup root and the optional
		// managers; a popup opens under the root and a tap on its button closes it.
		[Fact]
		public void CommonManagerBootsFromItsResources()
		{
			using (var scope = new ServerScope())
			{
				CommonManager manager = scope.BootCommonManager();
				Assert.NotNull(manager.GetOptionManager<DataManager>().ShStatus);
				Assert.NotNull(manager.GetOptionManager<AdManager>());
				SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
				bool closed = false;
				popup.OnCloseFinish = () => closed = true;
				for (int i = 0; i < 3; i++) Player.RunFrame(1f / 30f);
				UICamera.Tap(popup.transform.Find("Contents/OkButton").gameObject);
				for (int i = 0; i < 3; i++) Player.RunFrame(1f / 30f);
				Assert.True(closed);
				Assert.True(popup == null);
			}
		}
	}
}
