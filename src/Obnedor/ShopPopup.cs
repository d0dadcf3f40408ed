/*
 * Runs the crystal shop popup. Once opening finishes, it shows the crystal count and builds
 * product frames in a grid. The product list comes from the store through shopObject, or from a
 * default ShopList when communication is off. A buy tap goes to OnPurchase, which calls
 * shopObject.BuyItem. Success tracks the price, refreshes status, sends the main status and shows
 * a purchase-complete popup; failure only refreshes and unlocks. isFinished and isPushButton
 * together decide whether OnClose may close, so closing is refused while frames are being built or
 * a purchase is in flight. Where the popup must close anyway, the code calls base.OnClose
 * directly.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Obnedor
{
	/// <summary>
	/// ショップポップアップ.
	/// </summary>
	public class ShopPopup : SimplePopup
	{
		const string FRAME_PREFAB_PATH = "Prefabs/UI/ViewParts/ShopFrame";

        /// <summary>
        /// 同時に閉じる.
        /// </summary>
        public bool IsSameClose
        {
            get;
            set;
        }

		[SerializeField]
		private CrystalView crystallView;	// クリスタルView

		[SerializeField]
		private UIGrid grid;	// パーツを並べるGrid

        [SerializeField]
        private ShopObject shopObject;

		/// <summary>
		/// Set when a store purchase starts. Cleared when the main status succeeds or the store
		/// reports failure. While set, further buys and OnClose are ignored.
		/// </summary>
		bool isPushButton = false;			// ボタンを押した.
		/// <summary>
		/// Cleared when frame building starts and set once the last frame is placed; OnClose
		/// refuses to close while it is false.
		/// </summary>
		bool isFinished = false;			// 表示完了.

		private int rootDepth
		{
			// Falls back to depth 0 when no target widget is assigned.
			get { return rootDepthTarget == null ? 0 : rootDepthTarget.depth; }
		}
		[SerializeField]
		private UIWidget rootDepthTarget;

		[SerializeField]
		private GameObject debugBuyCrystalButton;	// デバッグ用購入ボタン

		/// <summary>
		/// スタート.
		/// </summary>
		protected override void Start ()
		{
			base.Start ();

			// ポップアップを開く処理が終わった.
			OnOpenFinish = ()=>
			{
				// The handler is assigned with =, replacing any earlier open-finish handler. The
				// crystal count is drawn before products are listed.
				UpdateCrystalView();        // クリスタルのView更新

                if (Renvotor.DebugTool.IS_COMMUNICATION)
                {
                    StartCoroutine(CheckProduct());
                }
                else
                {
                    // 商品リストを作る
                    ShopList shopList = new ShopList();
                    StartCoroutine(CreatePresentList(shopList));
                }
			};


            // The debug buy button is hidden on each start when it is assigned; a null field is
            // skipped.
            if (this.debugBuyCrystalButton != null)
            { 
                // 購入ボタンを非表示にしておく.
                this.debugBuyCrystalButton.SetActive(false);
            }
		}

        /// <summary>
        /// クリスタル個数ビューの更新
        /// </summary>
        public void UpdateCrystalView()
        {
            var shanghaiStatus = UserDataUtil.GetShanghaiStatus();
            crystallView.CrystalCount = shanghaiStatus.CrystalCnt;
        }

		/// <summary>
		/// 商品の状態取得.
		/// </summary>
		private IEnumerator CheckProduct()
		{
            // エラー戻り時のコールバック設定
            shopObject.SetCheckProductErrorReturnCallBack(ErrorBack);

            // Polls once per frame until the shop object reports its product check done. The
            // ErrorBack callback registered just before covers a failed check.
            while(shopObject.isCheckProductEnd() == false)
            {
                yield return null;
            }

            //　ストアから取得したリストを取る.
            PaymentManager paymentMng = shopObject.GetComponent<PaymentManager>();

            // 商品情報取得処理が正常にされていない場合 
            // レアコインとかが購入できなかったりして、5つ以下の商品リストになっていたら
            if (paymentMng.itemList.Count < 5)
            {
                // Fewer than 5 store items counts as a failed fetch; for example, 4 items closes
                // the shop and then shows the product error popup. base.OnClose is used because
                // this class's OnClose refuses while isFinished is false, as it is before the list
                // is built.
                OnCloseFinish = () =>
                {
                   　// 商品情報取得エラーポップアップを出す
                    OpenGetProductErrorPopup();
                };

                // ポップアップを閉じる処理へ
                base.OnClose();

                yield break;
            }

            // 商品リストを作る(ストアから取得したリストを使います)
            ShopList shopList = new ShopList(paymentMng.itemList);

            // 商品リストの作成をスタートする
            StartCoroutine(CreatePresentList(shopList));
		}

		/// <summary>
		/// 商品情報取得エラーポップアップを開く.
		/// </summary>
		private void OpenGetProductErrorPopup()
		{
			SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>(true, true);

			popup.Title = Localization.Get("popup_get_product_error_title");
			popup.Body = Localization.Get("popup_get_product_error_body");
		}

		/// <summary>
		/// メインステータスの送信.
		/// </summary>
		private void SendMainStatus(ShopFrame frame)
		{
			Indicator.Show ();

			if (CommonManager.GetInstance ().type == Renvotor.DebugTool.ConnectionType.ShopPopup_SendMainStatus) {
				CommunicationUtil.isDebug = true;
			}
			// Sent with no parameters. On success the returned status is applied first, so the
			// purchase-complete popup reads the updated crystal count.
			CommunicationUtil.MainStatus((MFRequestData result) =>
			{
				try
				{
					var mainStatus = new MainStatus(result);
					var status = UserDataUtil.GetShanghaiStatus();
					status.SetMainStatus(mainStatus);

					OpenPurchaseCompletePopup(frame.ShopData);
					// Cleared right after the complete popup gets its close handler, so that
					// handler's later OnClose call is not blocked by this flag.
					isPushButton = false;
				}
				catch(System.ArgumentException ex)
				{
					// Both failure branches offer a retry that resends for the same frame.
					// isPushButton stays set meanwhile, so no other purchase or close can start.
					PopupUtil.CommunicationError(result, true, ()=>{
						this.SendMainStatus(frame);
					});
					DeviceConsole.Log("-SH-:Exception " + ex);
				}
				catch(System.Exception ex)
				{
					PopupUtil.CommunicationError(result, true, ()=>{
						this.SendMainStatus(frame);
					});
					DeviceConsole.Log("-SH-:Exception " + ex);
				}
				Indicator.Stop();
			},
			param: null, maintenanceResend: true);
		}

		/// <summary>
		/// エラー時の戻り処理
		/// </summary>
		private void ErrorBack()
		{
			// ポップアップを閉じてからの、処理を登録しておく
			OnCloseFinish = ()=>
			{
				// After closing, the scene changes to Logo. base.OnClose is used because this
				// class's OnClose would refuse while frames are unfinished or a purchase is
				// pending.
				SceneBase scene = ShanghaiTools.FindObject<SceneBase>();
				scene.SceneChange ("Logo");
			};

			base.OnClose ();
		}

		/// <summary>
		/// クリスタルフレームを並べる.
		/// </summary>
		private IEnumerator CreatePresentList(ShopList shopList)
		{
            // フレームを作る終わった際のフラグをfalseにしておく
            isFinished = false;

			// Frames are added 0.1 s apart: the crystal piece frame first, then one per visible
			// item, with the grid repositioned after each. With three visible items, isFinished
			// becomes true after about 0.4 s.
			yield return new WaitForSeconds (0.1f);

			// クリスタルの切片を作る.
			CreateCrystalPieceFrame();

            // グリッドポジション・リポジション
			grid.Reposition ();

			// クリスタルの商品を作成.
			foreach (var shopData in shopList.ShopDatas){
				// Only display == 1 is shown; hidden items are skipped without a wait.
				bool isVisible = shopData.display == 1;
				if (!isVisible) {
					continue;
				}
				yield return new WaitForSeconds (0.1f);
				// 作る
				CreateCrystalFrame ( shopData );

				grid.Reposition ();
				
			}

			isFinished = true;
		}

		/// <summary>
		/// ショップフレーム生成(クリスタル).
		/// </summary>
		/// <returns>ショップフレーム</returns>
        /// <param name="shopData">商品データ.</param>
		private ShopFrame CreateCrystalFrame(ShopList.ShopData shopData)
		{
			// Instantiated from the prefab as a child of the grid, so grid.Reposition lays it out.
			var frame = ShanghaiTools.CreateFromResourcePrefabInParent<ShopFrame> (FRAME_PREFAB_PATH, grid.gameObject);

			frame.ShopData = shopData;

			// ボタンを押した時の処理.
			frame.BuyButtonEvent = (ShopFrame target)=>{

                // アイテムの購入処理を開始する
				this.OnPurchase(target);
			};

			return frame;
		}

		/// <summary>
		/// アイテムを購入する.
		/// </summary>
        /// <param name="frame">ショップフレーム.</param>
		protected void OnPurchase ( ShopFrame frame )
		{
			// Without communication the store is skipped and the main status is sent at once,
			// without setting isPushButton.
			if (Renvotor.DebugTool.IS_COMMUNICATION == false) {
				SendMainStatus (frame);
				return;
			}
			if (isPushButton) {
				return;
			}
			isPushButton = true;

			// アイテム購入処理<成功時 / 失敗時のコールバック設定 / 失敗文言未使用>
			shopObject.BuyItem(
				frame.ShopData.productID,
				()=>
				{
					// Both outcomes continue as coroutines so they can wait on the status API
					// call.
					StartCoroutine(SuccessBuyItem(frame));
				},
				()=>
				{
					StartCoroutine(FailureBuyItem());
				},
				""
			);
		}

		/// <summary>
		/// アイテムの購入が成功した時（仮実装）
		/// </summary>
		private IEnumerator SuccessBuyItem(ShopFrame frame)
		{
			Debug.Log("-SH-:Finish buy item.");

			string price = string.Empty;
			// The yen sign is stripped and thousands separators are allowed, so "￥1,200" parses to
			// 1200 and is tracked as a JPY purchase. A price that does not parse is not tracked,
			// but the purchase flow continues.
			price = frame.ShopData.price.Replace("￥", string.Empty);
			int nPrice = 0;
			if (int.TryParse (price, System.Globalization.NumberStyles.AllowThousands, null, out nPrice) == true) {
				Debug.Log ("Purchased Item >> = " + nPrice);
				TapjoyUnity.Tapjoy.TrackPurchase ( frame.ShopData.productID, "JPY", nPrice);
			}

            Indicator.Show();

            // 商品情報を通信で取得し、残りクリスタルの数を取得します
            APICallMainStatus api = gameObject.AddComponent<APICallMainStatus>();
            // A new APICallMainStatus component is added and its Call coroutine awaited before
            // SendMainStatus runs; the indicator covers that wait.
            yield return StartCoroutine(api.Call());

            Indicator.Stop();

			SendMainStatus(frame);
		}
		/// <summary>
		/// アイテムの購入に失敗した時（仮実装）
		/// </summary>
		private IEnumerator FailureBuyItem()
		{
            Debug.Log("-SH-:Failed buy item.");

            Indicator.Show();

            // 商品情報を通信で取得し、残りクリスタルの数を取得します
            APICallMainStatus api = gameObject.AddComponent<APICallMainStatus>();
            yield return StartCoroutine(api.Call());

            // isPushButton is cleared only after the refresh finishes, so a new purchase cannot
            // start during it.
            Indicator.Stop();

            // 購入ボタンを押せるようにしておく.
            this.isPushButton = false;
		}

		/// <summary>
		/// クリスタル切片を作る.
		/// </summary>
		private ShopFrame CreateCrystalPieceFrame()
		{
			var frame = ShanghaiTools.CreateFromResourcePrefabInParent<ShopFrame> (FRAME_PREFAB_PATH, grid.gameObject);

			frame.ShowCrystalPieceView();

			return frame;
		}

        /// <summary>
        /// 購入完了ポップアップを表示する.
        /// </summary>
        private void OpenPurchaseCompletePopup(ShopList.ShopData shopData)
        {
            // ショップ購入前のクリスタル個数を算出
            var status = UserDataUtil.GetShanghaiStatus();
            // The status already holds the post-purchase count, so the pack size is subtracted to
            // recover the earlier one: 25 now with a 10-crystal pack gives 15 before.
            int beforePurchaseCrystal = status.CrystalCnt - shopData.crystalNum;

            // 購入完了ポップアップを表示する.
            var popup = PopupUtil.CreatePopup<PurchaseCompletePopup>(true, true);

            // 購入完了ポップアップのView更新
            popup.UpdateView(beforePurchaseCrystal, status.CrystalCnt);

            if (IsSameClose)
            {
                // Goes through the guarded OnClose; by then SendMainStatus has cleared
                // isPushButton.
                popup.OnCloseFinish = () =>
                {
                    // ポップアップが閉じたら、転送先へ処理を行う
                    this.OnClose();
                };
            }
            else
            {
                popup.OnCloseFinish = () =>
                {
                    // ポップアップが閉じたら、処理を行う
                    this.UpdateCrystalView();
                };
            }
        }

		/// <summary>
		/// ステージ選択シーンのステータスView更新
		/// </summary>
		public void UpdateStageSelectStatusView()
		{
			StageSelectVer2SceneManager stageSelectVer2SceneManager = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
			// Does nothing when no StageSelectVer2SceneManager is found.
			if(stageSelectVer2SceneManager != null)
			{
				stageSelectVer2SceneManager.UpdateStatusView();
			}
		}

		/// <summary>
		/// 閉じる.
		/// </summary>
		public override void OnClose ()
		{
			if (isFinished == false) {
				return;
			}

			if (isPushButton == true) {
				return;
			}

			base.OnClose ();
		}

        #region その他タブ
		private void OnOtherButton()
		{
			// The shop is made invisible while the other-features popup is open and shown again
			// when that popup closes.
			alpha = 0;

			var popup = PopupUtil.CreatePopup<OtherFeaturesPopup>(true, true);
			popup.Init("shop");

			popup.OnCloseFinish = ()=>
			{
				alpha = 1;
			};
		}
#endregion

        #region DebugUsedOnly
        /// <summary>
        /// Debugでクリスタル購入完了した時の処理
        /// </summary>
        public void Debug_OnPurchasCrystalFinish()
        {
        }
#endregion
	}
}
