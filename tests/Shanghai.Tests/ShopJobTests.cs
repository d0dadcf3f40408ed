using Obnedor;
using UnityEngine;
using Xunit;
using static Shanghai.Tests.GameScene;

namespace Shanghai.Tests
{
	// The shop, its restore and the rewarded video, through the game's classes on the
	// billing and ad stand-ins (unpaid unless the test says otherwise).
	public class ShopJobTests
	{
		// Confirming the stamina ad plays the rewarded video to its end: the caller's success
		// callback runs, its code reads as watched, the day's count rises and the cool-down starts.
		[Fact]
		public void RewardedVideoReachesItsSuccessAndSetsTheFlag()
		{
			using (var scope = new ServerScope())
			{
				AdManager ad = scope.BootCommonManager().GetOptionManager<AdManager>();
				RunUntil(() => ad.isReadyAdVideo);
				int watched = 0;
				var popup = PopupUtil.CreatePopup<AdVideoRecoverStaminaPopup>();
				popup.OnLeftButtonCloseFinish = () =>
				{
					ad.onWatchAdVideoSuccess = () => watched++;
					ad.SetFlg(AdManager.ADCODE_NORMAL_GAME_EMPTY_STAMINA);
					ad.StartAdVideoWatch();
				};
				Tap("YesButton");
				RunUntil(() => Find<AdVideoPreparation>() != null);
				Assert.False(ad.GetFlg(AdManager.ADCODE_NORMAL_GAME_EMPTY_STAMINA));
				RunUntil(() => watched == 1 && Find<AdVideoPreparation>() == null);
				Assert.True(ad.GetFlg(AdManager.ADCODE_NORMAL_GAME_EMPTY_STAMINA));
				Assert.False(ad.FinishAdCoolTime);
				Assert.True(ad.MainTimer.countDown > 7100f);
				var saved = new AdManagerParam();
				saved.SetJson(PlayerPrefsManager.GetAdManagerParam());
				Assert.Equal(1, saved.count);
				Assert.True(saved.success);
			}
		}

		// The shop's restore step: with nothing bought it ends NotNeedRestore without a popup; a
		// purchase waiting at the store is restored (silently) and the status fetched again.
		[Fact]
		public void RestoreEndsNotNeededOnTheUnpaidStore()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				var top = new GameObject("ShopObject");
				RestorePopup restore = RestorePopup.Create(top, true, false, false);
				RunUntil(restore.isFinish);
				Assert.Equal(RestorePopup.Status.NotNeedRestore, restore.status);
				Assert.Null(Find<SimplePopup>());
				restore.DestroyObject();

				MobaFramework.SetRestoreItemNumForTest(1);
				restore = RestorePopup.Create(top, true, false, true);
				RunUntil(restore.isFinish);
				Assert.Equal(RestorePopup.Status.RestoreSuccess, restore.status);
			}
		}

		// A store that lists no products: the shop's product check finds fewer than five, the shop
		// closes and the "could not get the products" popup opens.
		[Fact]
		public void ShopWithoutStoreProductsClosesWithTheProductError()
		{
			using (var scope = new ServerScope())
			{
				scope.BootCommonManager();
				MobaFramework.SetProductsForTest();
				ShopPopup shop = PopupUtil.CreatePopup<ShopPopup>();
				RunUntil(() => shop == null);
				SimplePopup popup = Find<SimplePopup>();
				Assert.NotNull(popup);
				Assert.Equal("商品情報を取得できませんでした。", popup.Body);
			}
		}
	}
}
