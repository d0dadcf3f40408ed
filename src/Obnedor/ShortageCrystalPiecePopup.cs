/*
 * Shows the player's crystal count and runs a crystal exchange from the left button, sending the
 * player to the shop instead when the count is below one. One isPushButton flag guards the left,
 * close, unlock and buy paths against repeated taps, and only a shop close or a failed request
 * clears it again. A successful request stores the returned status, refreshes the scene's piece
 * view and closes this popup. Once the close finishes, a result popup opens and passes control on
 * to OnNextPopupCloseFinish.
 */
using static Renvotor.DebugTool;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
	public class ShortageCrystalPiecePopup : SimpleTwoButtonPopup
	{
		[SerializeField] private CrystalView crystalView;

		/// <summary>
		/// Set by every button path before it acts, so a second tap during a request or close
		/// animation is ignored.
		/// </summary>
		private bool isPushButton = false;

		public System.Action OnNextPopupCloseFinish {
			get;
			set;
		}

		public System.Action OnAdVideoClick {
			get;
			set;
		}

		protected override void Start ()
		{
			base.Start ();
			// Turns the scene's touch blocker off only once the open animation has finished.
			OnOpenFinish += () => {
				ShanghaiSceneManager sceneManager = ShanghaiTools.FindObject<ShanghaiSceneManager>();
				sceneManager.EnableTouchBlocker(false);
			};
			UpdateView ();
		}

		private void UpdateView ()
		{
			UpdateCrystalPieceView ();
		}

		private void UpdateCrystalPieceView ()
		{
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus ();
			crystalView.CrystalCount = status.CrystalCnt;
		}

		public override void OnClickLeftButton ()
		{
			if (isPushButton) {
				return;
			}
			// With no crystal to spend, the shop opens without setting the flag, so the left
			// button stays usable afterwards.
			if (!CanTrade ()) {
				OpenShopPopup ();
				return;
			}
			isPushButton = true;
			SendExchangeCrystalPiece ();
		}

		public override void OnClose ()
		{
			if (isPushButton) {
				return;
			}
			isPushButton = true;
			base.OnClose();
		}

		private void OnClickUnlockButton ()
		{
			if (isPushButton) {
				return;
			}
			isPushButton = true;
			OnCloseFinish = delegate() {
				PopupUtil.CreatePopup<UnlimitedItemPopup> (true,true);
			};
			base.OnClose();
		}

		private void OnClickBuyButton ()
		{
			if (isPushButton) {
				return;
			}
			isPushButton = true;
			OpenShopPopup ();
		}


		private bool CanTrade ()
		{
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus ();
			// Example: a count of 0 gives -1, which fails the test and leads to the shop, while a
			// count of 1 gives 0 and allows the trade.
			return (status.CrystalCnt - 1) >= 0;
		}

		private void OpenFinishTradeCrystalPopup ()
		{
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus ();
			FinishTradeCrystalPopup popup = PopupUtil.CreatePopup<FinishTradeCrystalPopup> (true,true);
			// The before values are worked back from the refreshed status on the basis of one
			// crystal per 100 pieces: 4 crystals and 250 pieces after the trade give 5 and 150
			// before it.
			FinishTradeCrystalPopup.beforeCrystalCnt = status.CrystalCnt + 1;
			FinishTradeCrystalPopup.beforeCrystalPieceCnt = status.CrystalPieceCnt - 100;
			FinishTradeCrystalPopup.afterCrystalCnt = status.CrystalCnt;
			FinishTradeCrystalPopup.afterCrystalPieceCnt = status.CrystalPieceCnt;
			popup.OnCloseFinish = OnNextPopupCloseFinish;
		}

		private void OpenShopPopup ()
		{
			ShopPopup popup = PopupUtil.CreatePopup<ShopPopup> (true,true);
			popup.IsSameClose = true;
			// Re-reads the count and unlocks the buttons, since the player may have bought
			// crystals in the shop.
			popup.OnCloseFinish = delegate() {
				UpdateView ();
				isPushButton = false;
			};
		}

		private void SendExchangeCrystalPiece ()
		{
			Indicator.Show ();
			// On timeout a timeout popup opens and no retry is passed.
			Indicator.SetCallback (delegate() {
				Indicator.OpenTimeOutPopup (false, null);
			});
			Dictionary<string, object> param = new Dictionary<string, object> (){
				{ "exchange_piece_crystal", 1 }
			};

			if(CommonManager.GetInstance().type == ConnectionType.ShortageCrystalPiecePopup_SendExchangeCrystalPiece){
				CommunicationUtil.isDebug = true;
			}

			CommunicationUtil.MainStatus ((result) => {
				try {
					MainStatus status = new MainStatus (result);
					ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus ();
					ss.SetMainStatus (status);
					ShanghaiSceneManager ssm = ShanghaiTools.FindObject<ShanghaiSceneManager> ();
					ssm.UpdateCrystalPieceView ();
					// Must be set before base.OnClose, because the result popup opens from the
					// close-finish callback.
					OnCloseFinish = delegate() {
						OpenFinishTradeCrystalPopup ();
					};
					// Calls the base method directly, since this class's OnClose would return
					// early while isPushButton is true.
					base.OnClose();
				} catch (System.ArgumentException e) {
					PopupUtil.CommunicationError (result, false, delegate() {
						// Clearing the flag on error lets the player press the trade button again.
						isPushButton = false;
					}, string.Empty);
					DeviceConsole.Log("-SH-:Exception " + e);
				} catch (System.Exception e) {
					PopupUtil.CommunicationError (result, false, delegate() {
						isPushButton = false;
					}, string.Empty);
					DeviceConsole.Log("-SH-:Exception " + e);
				}
				// Runs after both success and failure, so the indicator always stops.
				Indicator.Stop ();
			}, CommunicationUtil.CreateParam (param), true);
		}
	}
}
