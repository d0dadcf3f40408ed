/*
 * Renders one shop entry in one of two modes: assigning ShopData fills a crystal purchase row,
 * while ShowCrystalPieceView turns the frame into a point-trade row that reads its balance from
 * tapjoyManager. Update checks that balance every frame and enables the trade button only while it
 * is positive. A trade spends all current points, waits in a coroutine for the spend status, sends
 * the new crystal piece total to the server, and then shows a popup with the counts before and
 * after. Failed requests and timeouts offer a retry that calls SendTapjoyStatus again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Obnedor {
	public class ShopFrame : TapjoyInterface {

		private const string CRYSTAL_PIECE_TEXTURE_NAME = "shop_crystal_4";

		[SerializeField] private GameObject crystalView;
		[SerializeField] private GameObject crystalPieceView;
		[SerializeField] private UILabel nameLabel;
		[SerializeField] private UILabel crystalCountLabel;
		[SerializeField] private UILabel priceLabel;
		[SerializeField] private UILabel possessionCountLabel;
		[SerializeField] private UISprite
			crystalIconSprite,
			tradeButton;

		/// <summary>
		/// Fetched from CommonManager the first time UpdateView or ShowCrystalPieceView runs, and
		/// read every frame by Update.
		/// </summary>
		private TapjoyManager tapjoyManager = null;

		private ShopList.ShopData shopData;
		/// <summary>
		/// The last balance seen, which Update compares against so the label and button are
		/// refreshed only when the balance changes.
		/// </summary>
		private int tapjoypoint;

		public Action<ShopFrame> BuyButtonEvent { get; set; }

		public ShopList.ShopData ShopData {
			get {
				return shopData;
			}
			set {
				shopData = value;
				UpdateView ();
			}
		}

		private void UpdateView () {
			// GetTapPoints is requested only on the first update, when the manager is first
			// fetched.
			if (tapjoyManager == null) {
				tapjoyManager = CommonManager.GetInstance ().tapjoyManager;
				tapjoyManager.GetTapPoints (this);
			}

			tapjoypoint = tapjoyManager.myTapjoyPoint;

			crystalView.SetActive (true);
			nameLabel.text = Localization.Get ("crystal");
			crystalCountLabel.text = string.Format(Localization.Get("quantity"), ShopData.crystalNum.ToString());
			priceLabel.text = ShopData.price;

			crystalIconSprite.spriteName = GetCrystalSpriteName (ShopData.productID);

			SetScrollView (); 
		}

		public void ShowCrystalPieceView() {
			if (tapjoyManager == null) {
				tapjoyManager = CommonManager.GetInstance ().tapjoyManager;
			}

			tapjoyManager.GetTapPoints (this);
			crystalPieceView.SetActive(true);
			nameLabel.text = Localization.Get("shanghai_point");
			crystalCountLabel.text = Localization.Get("shanghai_point");
			GetTapjoyPoint();
			crystalIconSprite.spriteName = CRYSTAL_PIECE_TEXTURE_NAME;

			int nowpoint = tapjoyManager.GetNowPointFromServer();

			// With no points, the trade button is greyed and its collider is turned off so it
			// cannot be tapped.
			if(nowpoint <= 0) {
				tradeButton.color = Color.gray;
				tradeButton.GetComponent<Collider>().enabled = false;
			}

			GetComponent<UISprite>().color = Color.green;
			SetScrollView ();
		}

		public void GetTapjoyPoint() {
			possessionCountLabel.text = string.Format ("{0}PT", tapjoyManager.myTapjoyPoint);
		}

		private void Update() {
			if(tapjoyManager.myTapjoyPoint != tapjoypoint) {
				GetTapjoyPoint ();
				tapjoypoint = tapjoyManager.myTapjoyPoint;

				// Re-enables the button as soon as points arrive, undoing the greying from
				// ShowCrystalPieceView.
				if(tapjoypoint <= 0) {
					tradeButton.color = Color.gray;
					tradeButton.GetComponent<Collider>().enabled = false;
				} else {
					tradeButton.color = Color.white;
					tradeButton.GetComponent<Collider>().enabled = true;
				}
			}
		}

		/// <summary>
		/// Maps product IDs to one of three crystal images: two IDs give the suffix 3, two give the
		/// suffix 2, and any other value, including null, gives 1.
		/// </summary>
		private string GetCrystalSpriteName (string productId) {
			string name = "shop_crystal_";
			if (productId == "google.jp.co.obtazo.shanghai.item005" 
			    || productId == "google.jp.co.obtazo.shanghai.item004") {
				name += "3";
			} else if(productId == "google.jp.co.obtazo.shanghai.item003" 
			          || productId == "google.jp.co.obtazo.shanghai.item002") {
				name += "2";
			} else {
				name += "1";
			}
			return name;
		}

		private void SetScrollView () {
			UIDragScrollView scrollView = GetComponent<UIDragScrollView> ();
			UIScrollView parentScrollView = NGUITools.FindInParents<UIScrollView> (gameObject);
			scrollView.scrollView = parentScrollView;
		}

		private void OnClickBuyButton () {
			if (BuyButtonEvent != null) {
				BuyButtonEvent (this);
			}
		}

		private void OnClickTradeButton() {
			ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
			int nowpoint = tapjoyManager.GetNowPointFromServer();
			int crystalpiececnt = ss.ShPoint;

			// With points, all of them are spent and the coroutine waits for the outcome; with
			// none, the current ShPoint value is sent directly.
			if (nowpoint > 0) {
				tapjoyManager.SpendPoint (nowpoint);
				StartCoroutine(TapjoySpendCheck(nowpoint));
			} else {
				SendTapjoyStatus(crystalpiececnt);
			}
		}
		
		private IEnumerator TapjoySpendCheck(int crystalPieceCnt) {
			int status = TapjoyManager.NON;
			while (true) {
				// Checks every 0.03 seconds until the spend status is no longer NON.
				if(tapjoyManager.getSpendStatus() != TapjoyManager.NON) {
					status = tapjoyManager.getSpendStatus();
					break;
				}
				yield return new WaitForSeconds(0.03f);
			}

			// 成功時のみポイント反映
			if (status == TapjoyManager.SUCCESS) {
				// サーバに反映
				SendTapjoyStatus(crystalPieceCnt);
			} else {
				var popup = PopupUtil.CreatePopup<SimplePopup>(true);
				popup.Title = Localization.Get("Tapjoy Spend");
				// The body key is built by appending the status number to "Fail Spend".
				popup.Body = Localization.Get("Fail Spend" + status);
				popup.OnCloseFinish = () => {};
			}
		}

		private void SendTapjoyStatus(int crystalPieceCnt) {
			// If the indicator times out, its popup offers a retry that sends the same count
			// again.
			Indicator.Show ();
			Indicator.SetCallback (() => {
				Indicator.OpenTimeOutPopup (true, () => {
					SendTapjoyStatus (crystalPieceCnt);
				});
			});

			ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();


			int beforeCnt = ss.CrystalPieceCnt;
			// The server receives the new absolute total, not the increment: 40 pieces held plus
			// 100 sends piece_crystal 140.
			int afterCnt = ss.CrystalPieceCnt + crystalPieceCnt;
			
			var param = new Dictionary<string, object> () {
				{ "piece_crystal", afterCnt },
			};

			if(CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ShopFrame_SendTapjoyStatus) {
				CommunicationUtil.isDebug = true;
			}
			
			CommunicationUtil.MainStatus ((MFRequestData result) => {
				try{
					MainStatus mainStatus = new MainStatus (result);	
					// On success the local status is replaced from the response, and then the
					// point view is rebuilt and the before-and-after popup is opened.
					ss.SetMainStatus(mainStatus);

					ShowCrystalPieceView();

					OpenAddCrystalPiecePopup(beforeCnt, afterCnt);
				}
				catch(System.ArgumentException e){
					PopupUtil.CommunicationError(result, true, () => {
						SendTapjoyStatus(crystalPieceCnt);
					});
					DeviceConsole.Log("-SH-:Exception " + e);
				}
				catch(System.Exception e){
					PopupUtil.CommunicationError(result, true, () => {
						SendTapjoyStatus(crystalPieceCnt);
					});
					DeviceConsole.Log("-SH-:Exception " + e);
				}
				// Both catch blocks show a communication error with a retry, and in either case
				// the indicator is stopped afterwards.
				Indicator.Stop();
			}, CommunicationUtil.CreateParam(param), true);
		}



		private void OnClickGetFreeButton () {
			int nowPoint = tapjoyManager.GetNowPointFromServer ();

			Debug.Log ("-tap- NowPoint = " + nowPoint);
			UpdateNowPoint (nowPoint);
			
			// A preparation overlay covers the offer wall for up to 15 seconds. On timeout it
			// clears the close handler and hides the offers; a normal close of the offer wall only
			// hides the overlay.
			var preparation = ShanghaiTools.CreateFromResourcePrefabInParent<AdVideoPreparation>("Prefabs/UI/Ad/AdVideoPreparation", CommonManager.GetInstance().popupRoot.gameObject);
			preparation.Init(15f);
			preparation.OnTimeOut = () => {
				tapjoyManager.OnOfferwallClose = null;
				tapjoyManager.HideOffers ();
				preparation.Hide ();
			};
			preparation.Show ();
			
			tapjoyManager.ShowOffers ();
			tapjoyManager.OnOfferwallClose = () => {
				preparation.Hide ();
			};
		}

		private void OnTrade() {
			ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
			// Adds 100 crystal pieces and 1 crystal to the local status only; nothing is sent to
			// the server here.
			ss.CrystalPieceCnt += 100;
			ss.CrystalCnt += 1;
		}

		private void UpdateCrystalView() {
			var popup = NGUITools.FindInParents<ShopPopup> (gameObject);
			popup.UpdateCrystalView ();
		}

		private void OpenAddCrystalPiecePopup(int before, int after) {

			var popup = PopupUtil.CreatePopup<TradeCrystalPiecePopup> (true);
			popup.UpdateView (before, after);
		}
		
		/// <summary>
		/// Kept empty, so point updates from the base interface change nothing in this frame.
		/// </summary>
		public override void UpdateNowPoint(int point)
		{
		}

		public override void CantGetPoint()
		{
			// ソムリエ対応　アプリ内課金でもポップアップは表示しない
		}

		public override void CantConnect()
		{
			// ソムリエ対応　アプリ内課金でもポップアップは表示しない
		}

	}
}
