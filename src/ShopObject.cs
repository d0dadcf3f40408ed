/*
 * A MonoBehaviour that drives in-app purchases through a PaymentManager on the same GameObject,
 * wrapping product checks and payments with a RestorePopup restore pass. On Start, when
 * communication is enabled, it restores, asks PaymentManager for the product list, and calls the
 * stored return callback if that fails. BuyItem stores success and error callbacks and starts a
 * payment whose outcome arrives through PaymentManager's ShowMessage or Error delegates. Each
 * outcome runs another restore, and its result in reStatus decides between the success callback,
 * an error popup followed by the error callback, or a jump to the Logo scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Obnedor;

public class ShopObject : MonoBehaviour {

	private PaymentManager paymentManager;

	private System.Action ReturnCallBack;
	private System.Action SuccessCallBack;
	private System.Action ErrorCallBack;

	/// <summary>
	/// Result of the most recent RestoreData run, read by SuccessCallBackCheck and
	/// ErrorCallBackCheck after they await a restore.
	/// </summary>
	private RestorePopup.Status reStatus;
	// Use this for initialization
	void Awake()
	{
		paymentManager = GetComponent<PaymentManager> ();
		// Set here so that a forced error returns to the Logo scene even before any purchase
		// starts.
		paymentManager.ErrorForce = () => Error_Force ();
	}

	IEnumerator Start () {
		// When communication is off, neither the restore nor the product check runs.
		if (!Renvotor.DebugTool.IS_COMMUNICATION) {
			yield break;
		}
		yield return StartCoroutine (CheckProduct ());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public IEnumerator RestoreData( bool bSilent ){
		DeviceConsole.Log ("-OZ-:ShopObject RestoreData");
		// Reset first so callers never read a status left over from an earlier restore; the loop
		// then polls once per frame until the popup finishes, copies its status and destroys it.
		reStatus = RestorePopup.Status.Non;
		RestorePopup RP = RestorePopup.Create (this.gameObject, true, false, bSilent);
		while (!RP.isFinish ()) {
			yield return null;
		}
		reStatus = RP.status;
		RP.DestroyObject ();

		DeviceConsole.Log ("-OZ-:ShopObject RestoreData finished");

	}

	public void SetPopupSize2Mini(){
	}

	public void SetCheckProductErrorReturnCallBack(System.Action callback){
		ReturnCallBack = callback;
	}

	public StoreData GetItemParameter( int iID ){

		if (null == paymentManager) {
			return null;
		}

		if (!paymentManager.isCreateItemList) {
			return null;
		}

		// Counts iID down while walking the list, so iID 0 gives the first item and 2 the third; a
		// negative iID also gives the first item, and an iID at or past the count gives null.
		foreach ( StoreData sd in paymentManager.itemList) {
			if (iID <= 0) {
				
				return sd;
			}
			iID--;
		}
		return null;
	}

	public StoreData GetItemParameter( string pid ){

		// Returns null until PaymentManager has built its item list.
		if (!paymentManager.isCreateItemList) {
			return null;
		}

		foreach ( StoreData sd in paymentManager.itemList) {
			if (sd.productID.CompareTo (pid) == 0) {
				return sd;
			}
		}
		return null;
	}

	public StoreData GetItemParameterByItemID( string IID ){

		if (!paymentManager.isCreateItemList) {
			return null;
		}

		foreach ( StoreData sd in paymentManager.itemList) {
			if (sd.itemID.CompareTo (IID) == 0) {
				return sd;
			}
		}
		return null;
	}

	public bool isCheckProductEnd(){
		return paymentManager.isCreateItemList;
	}

	IEnumerator CheckProduct(){

		Indicator.Show ();
		yield return StartCoroutine (RestoreData (false));
		DeviceConsole.Log ("-OZ-:start ShopObject CheckProduct");

		if (paymentManager == null) {
			DeviceConsole.Log ("-OZ-:paymentManager is null");
		}

		yield return StartCoroutine (paymentManager.CheckProduct ());

		Indicator.Stop ();
		// Each of these three initialization failures stops here and calls ReturnCallBack, which
		// must already have been set through SetCheckProductErrorReturnCallBack.
		if (paymentManager.state == PaymentManager.State.FailedInitialize) {
			DeviceConsole.Log ("-OZ-:PaymentManager.State.FailedInitialize");
			ReturnCallBack.Invoke ();
			yield break;
		}

		if (paymentManager.state == PaymentManager.State.FailedInitializeInvalid) {
			DeviceConsole.Log ("-OZ-:PaymentManager.State.FailedInitializeInvalid");
			ReturnCallBack.Invoke ();
			yield break;
		}

		if (paymentManager.state == PaymentManager.State.FailedInitializeNotGetList) {
			DeviceConsole.Log ("-OZ-:PaymentManager.State.FailedInitializeNotGetList");
			ReturnCallBack.Invoke ();
			yield break;
		}
			

		DeviceConsole.Log ("-OZ-:Fnish ShopObject CheckProduct");
	}


	public string GetOneWingProductID(){

		// Four outcomes: the first product with no crystals and exactly one wing wins; an empty
		// string means the list exists but has no such product; "NG" means the list could not be
		// fetched; null means the list is not built yet.
		if (paymentManager.isCreateItemList) {
			foreach ( StoreData sd in paymentManager.itemList) {
				DeviceConsole.Log ("-OZ-:productID = " + sd.productID);
				DeviceConsole.Log ("-OZ-:Crystal = " + sd.crystalNum);
				DeviceConsole.Log ("-OZ-:wingNum = " + sd.wingNum);

				if ((sd.crystalNum == 0) && (sd.wingNum == 1)) {
					return sd.productID;
				}
			}
			return string.Empty;
		} else {
			if (paymentManager.state == PaymentManager.State.FailedInitializeNotGetList) {
				return "NG";
			}
		}

		return null;
	}

	public bool BuyItem( string item_id, System.Action successCallBack, System.Action errorCallBack, string successMess) {

		DeviceConsole.Log ("-OZ-:BuyItem");
		string pid = GetProductID (item_id);
		DeviceConsole.Log ("-OZ-:BuyItem " + pid);
		// A null product ID starts nothing and leaves the earlier callbacks in place.
		if ( null != pid) {
			SuccessCallBack = successCallBack;
			ErrorCallBack = errorCallBack;
			StartCoroutine ( StartPaymentProduct (pid));
			return true;
		}

		return false;
	}

	public bool isBuyItemStarted(){
	
		if (paymentManager.state == PaymentManager.State.PaymentStart) {
			return true;
		}
		return false;
	}

	public IEnumerator StartPaymentProduct( string pid ){

		Indicator.Show();
		yield return StartCoroutine (RestoreData (false));
		Indicator.Stop ();

		var req = MFRequest.AttachRequest( this.gameObject );
		// The request attached to this GameObject skips its automatic reaction to ResourceVersion
		// errors while the payment runs.
		req.ignoreAutoReactionErrorType = MFRequestErrorType.ResourceVersion;

		// コールバックを設定します（リストア付き）.
		paymentManager.Error = () => Error_withRestore() ;
		// These assignments replace any earlier delegates, so Error and ShowMessage send this
		// purchase into the restore-then-callback paths below.
		paymentManager.ErrorForce = () => Error_Force() ;

		// 表示メッセージを設定します.
		paymentManager.ShowMessage = () => ShowMessage ();

		// The payment coroutine is launched and not awaited; results arrive only through the
		// delegates set above.
		StartCoroutine(paymentManager.PaymentProduct(pid));
	}



	/// <summary>
	/// Matches item_id against each product ID, so the result is that same product ID or null; an
	/// empty list also gives null.
	/// </summary>
	public string GetProductID( string item_id ){
		if (paymentManager.itemList.Count <= 0) {
			return null;
		}
		foreach ( StoreData sd in paymentManager.itemList) {
			if (sd.productID.CompareTo (item_id) == 0) {
				return sd.productID;
			}
		}
		return null;
	}

	public string GetItemIDfromProductID( string pid ){
		if (paymentManager.itemList.Count <= 0) {
			return null;
		}
		foreach (StoreData sd in paymentManager.itemList) {
			if (sd.productID.CompareTo (pid) == 0) {
				return sd.itemID;
			}
		}
		return null;
	}



	private void ShowMessage () {

		DeviceConsole.Log ("-OZ-:ShopObject ShowMessage");
		Indicator.Stop ();
		SuccessCallBackStart ();
	}

	private void SuccessCallBackStart(){
		DeviceConsole.Log ("-OZ-:ShopObject SuccessCallBackStart");
		StartCoroutine ( SuccessCallBackCheck ());
	}
	private IEnumerator SuccessCallBackCheck(){
		DeviceConsole.Log ("-OZ-:ShopObject SuccessCallBackCheck");

		Indicator.Show();
		yield return StartCoroutine (RestoreData (false));

		// A failed restore sends the player to the Logo scene, and SuccessCallBack is not called.
		if ((reStatus == RestorePopup.Status.GetNumberError) ||
		   (reStatus == RestorePopup.Status.RestoreError)) {
			ShanghaiTools.FindObject<SceneBase>().SceneChange("Logo",true);
		} else {
			SuccessCallBack.Invoke ();
		}

		Indicator.Stop ();
	}

	private void Error_Force(){
	
		ShanghaiTools.FindObject<SceneBase>().SceneChange("Logo",true);
	}


	private void Error_withRestore(){

		DeviceConsole.Log ("-OZ-:ShopObject Error");
		Indicator.Stop ();

		string mess = paymentManager.actionMessage;
		ErrorCallBackStart( mess );

	}

	private void ErrorCallBackStart(string mess){

		DeviceConsole.Log ("-OZ-:ShopObject ErrorCallBackStart");
		StartCoroutine (ErrorCallBackCheck (mess));
	}

	private IEnumerator ErrorCallBackCheck(string mess){

		DeviceConsole.Log ("-OZ-:ShopObject ErrorCallBackCheck");

		Indicator.Show();
		// A silent restore runs first; if it succeeds, the purchase is treated as complete and the
		// success callback runs instead of the error path.
		yield return StartCoroutine (RestoreData (true));
		Indicator.Stop ();

		if (reStatus == RestorePopup.Status.RestoreSuccess) {
			SuccessCallBack.Invoke ();
		} else {
			// エラー表示.
			var popup = PopupUtil.CreatePopup<SimplePopup> (true, true);
			popup.Title = Localization.Get ("warning");
			popup.Body = mess;
			// ErrorCallBack runs only after the warning popup has finished closing.
			popup.OnCloseFinish = () => {
				ErrorCallBack.Invoke ();
			};
		}
	}

}
