/*
 * Wraps the Tapjoy SDK for currency, offerwall, video ads and event tracking. Awake subscribes
 * only the connect events; a successful connect sets isConnected, subscribes the currency,
 * placement and video handlers, creates the offerwall placement and reports through
 * OnTapjoyConnectResult. SDK calls such as GetCurrencyBalance and SpendCurrency return nothing
 * directly: their results arrive later in the Handle methods. Those methods cache the balance in
 * myTapjoyPoint, set CheckSpend for polling and notify tapjoyListner. Video requests and playback
 * each report once, through OnVideoRequestResult and OnVideoPlayResult, which are cleared after
 * they fire.
 */
using UnityEngine;

public class TapjoyManager : MonoBehaviour 
{ 
	/// <summary>
	/// Spend states read through getSpendStatus: NON has no initializer and so is 0 (response
	/// pending), SUCCESS is 1, FAILED is 2.
	/// </summary>
	public static int NON;
	public static int SUCCESS	= 1;
	public static int FAILED	= 2;


	/// <summary>
	/// Created in CreateTapjoy if still null; ShowOffers requests its content and
	/// HandlePlacementContentReady shows it.
	/// </summary>
	public TapjoyUnity.TJPlacement 	offerwallPlacement;
	public bool						TitleFlag;
	
	/// <summary>
	/// Set by HandleConnectSuccess; ShowOffers does nothing while it is false.
	/// </summary>
	public 	bool 	isConnected;
	private int		_nowPoint;

	/// <summary>
	/// Holds one of NON, SUCCESS or FAILED; it starts at 0, the same value as NON.
	/// </summary>
	private int		CheckSpend;

	public TapjoyInterface tapjoyListner{ get; set; }
	/// <summary>
	/// Last balance delivered by the SDK, not a fresh server read.
	/// </summary>
	public int			myTapjoyPoint
	{
		get{return _nowPoint;}
		private set{_nowPoint = value;}
	}

	/// <summary>
	/// On Android, attaches the current thread to the JVM so JNI calls from it are allowed.
	/// </summary>
	void Start () 
	{		
		if (Application.platform == RuntimePlatform.Android) {
						AndroidJNI.AttachCurrentThread ();
				}
	}

	void Awake()
	{
		// Subscribes the connect handlers while OneConnected is set; SetCallbacks then clears the
		// flag.
		if (OneConnected == true){
			SetCallbacks();	
		}
	}

	public void StartManager(string objName)
	{	
		// The balance arrives later in HandleGetTapPointsSucceeded, which is subscribed only after
		// a successful connect.
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
	}

	public void GetTapPoints( Obnedor.ShopFrame sf )
	{
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
	}

	/// <summary>
	/// Only the connect events are subscribed here; every other SDK event is added by CreateTapjoy
	/// once a connect succeeds.
	/// </summary>
	public void SetCallbacks()
	{
		Obnedor.DeviceConsole.Log("C# PlacementExample Enable -- SetCallbacks");
		TapjoyUnity.Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		TapjoyUnity.Tapjoy.OnConnectFailure += HandleConnectFailure;
		OneConnected = false;
	}

	public void RemoveCallbacks()
	{
	}

	void Update () 
	{
	}

	public void HandleTapjoyConnectSuccess()
	{

	}

	public void HandleTapjoyConnectFailed( string error )
	{
		Obnedor.DeviceConsole.Log("C#: HandleTapjoyConnectFailed");
		if( tapjoyListner != null ){tapjoyListner.CantConnect();}
	}

	/// <summary>
	/// Shared signature for the connect, video request and video playback results; true means
	/// success.
	/// </summary>
	public delegate void TapjoyResult(bool success);
	public TapjoyResult OnTapjoyConnectResult;

	private void HandleGetTapPointsSucceeded(string currencyName, int balance)
	{
		Obnedor.DeviceConsole.Log("C#: HandleGetTapPointsSucceeded: " + balance);
		// The balance is cached before notifying, so a listener may also read myTapjoyPoint.
		myTapjoyPoint = balance;
		if( tapjoyListner != null ){tapjoyListner.UpdateNowPoint(myTapjoyPoint);}
	}

	public void HandleGetTapPointsFailed(string error)
	{		
		Obnedor.DeviceConsole.Log ("C#: HandleAwardCurrencyResponseFailure: " + error);
		if( tapjoyListner != null ){tapjoyListner.CantGetPoint();}
	}
		
	public void HandleSpendTapPointsSucceeded(string currencyName, int balance)
	{
		// Asks for a new balance while also using the balance this response carries; the requested
		// one arrives later through HandleGetTapPointsSucceeded.
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
		Obnedor.DeviceConsole.Log("C#: HandleSpendTapPointsSucceeded: " + balance);
		myTapjoyPoint = balance;
		// The product id from SpendPoint(int, string) is only logged and then cleared.
		if(nowProductID.Length > 0)
		{
			Obnedor.DeviceConsole.Log("C#: Unlock ProductID : " + nowProductID);
			nowProductID = string.Empty;
		}
		if( tapjoyListner != null ){tapjoyListner.UpdateNowPoint(myTapjoyPoint);}
		// Marks success for code polling getSpendStatus.
		CheckSpend = SUCCESS;
	}

	public void HandleSpendTapPointsFailed(string error)
	{
		if( tapjoyListner != null ){tapjoyListner.CantConnect();}
		// Marks failure for code polling getSpendStatus; the listener gets CantConnect, not
		// CantGetPoint.
		CheckSpend = FAILED;
	}

	/// <summary>
	/// Returns NON between SpendPoint(int) and the SDK's response.
	/// </summary>
	public int getSpendStatus()
	{
		return CheckSpend;
	}

	public void HandleAwardTapPointsSucceeded()
	{	
	}			
	
	public void HandleAwardTapPointsFailed()
	{	
		if( tapjoyListner != null ){tapjoyListner.CantConnect();}
	}
	
	public void HandleTapPointsEarned(int points)
	{	
	}
	
	public void HandleGetFullScreenAdSucceeded()
	{	
	}
	
	public void HandleGetFullScreenAdFailed()
	{	
		if( tapjoyListner != null ){tapjoyListner.CantConnect();}
	}
	
	public void HandleGetDisplayAdSucceeded()
	{	
	}
	
	public void HandleGetDisplayAdFailed()
	{	
		if( tapjoyListner != null ){tapjoyListner.CantConnect();}
	}
	
	public void HandleVideoAdStarted()
	{	
	}
	
	public void HandleVideoAdFailed()
	{	
		if( tapjoyListner != null ){tapjoyListner.CantConnect();}
	}
	
	public void HandleVideoAdCompleted()
	{		
	}

	public void ShowOffers()
	{
		Obnedor.DeviceConsole.Log("C# Before Tapjoy ShowOffers =>>>" + isConnected);
		// Only requests content; the offerwall appears once HandlePlacementContentReady sees the
		// "showOffers" placement ready.
		if(isConnected == true && offerwallPlacement != null)
		{
			Obnedor.DeviceConsole.Log("C# offerwallPlacement =>>>" + isConnected);
			offerwallPlacement.RequestContent();
		}
	}

	public string OffwerwallPlacementName = "showOffers";

	private string nowProductID = string.Empty;

	public void AwardPoint(int point)
	{
	}

	/// <summary>
	/// Resets CheckSpend to NON for polling; the overload with a product id leaves CheckSpend at
	/// its previous value.
	/// </summary>
	public void SpendPoint(int point)
	{
		nowProductID = string.Empty;
		TapjoyUnity.Tapjoy.SpendCurrency(point);
		CheckSpend = NON;
	}

	public void SpendPoint(int point, string productID)
	{
		nowProductID = productID;
		TapjoyUnity.Tapjoy.SpendCurrency(point);
	}
	
	/// <summary>
	/// Returns the cached value at once; the balance requested here updates myTapjoyPoint only when
	/// its response arrives.
	/// </summary>
	public int GetNowPointFromServer()
	{
		TapjoyUnity.Tapjoy.GetCurrencyBalance();
		return myTapjoyPoint;
	}
		
	/// <summary>
	/// One-shot callbacks: each handler invokes one and then sets it to null, so callers assign
	/// them again before each request or playback.
	/// </summary>
	public TapjoyResult OnVideoRequestResult;
	public TapjoyResult OnVideoPlayResult;

	public TapjoyUnity.TJPlacement VideoPlacement;

    /// <summary>
    /// Placement name RequestVideo uses when it creates a video placement.
    /// </summary>
    public string PlacementName = "to_fyber_android";
    /// <summary>
    /// Checked in Awake; true subscribes the connect handlers, and SetCallbacks sets it to false.
    /// </summary>
    public bool OneConnected = true;

	public void ShowVideo()
	{
		// Does nothing until RequestVideo has created a placement; HandlePlacementContentDismiss
		// sets it back to null.
		if ( VideoPlacement != null) {
			VideoPlacement.ShowContent ();
		}
	}

	public void HideVideo()
	{
		// Same static dismiss as HideOffers; it is not tied to any particular placement.
		TapjoyUnity.TJPlacement.DismissContent();
	}

    public void HideOffers()
    {
        TapjoyUnity.TJPlacement.DismissContent();
    }
	
	public void RequestVideo()
	{
		// make sure that we don't overwrite an existing video placement
		// 全画面広告は１種類しかないので、Optionで再配信を抑制する必要なし
		if( VideoPlacement == null ){
			// Without a placement, one is created from PlacementName and requested; an existing
			// placement whose content is not ready is requested again; one that is ready is left
			// alone and only logged.
			Obnedor.DeviceConsole.Log("C# Request Video New Placement");
            VideoPlacement = TapjoyUnity.TJPlacement.CreatePlacement(PlacementName);
			VideoPlacement.RequestContent();
		} else if (VideoPlacement.IsContentReady () == false) {
			Obnedor.DeviceConsole.Log ("C# Request Video Existing Placement");
			VideoPlacement.RequestContent ();
		} else {
			Obnedor.DeviceConsole.Log("C# Failure Request Video");
		}
	}



	private void CreateTapjoy()
	{
		Obnedor.DeviceConsole.Log("C# PlacementExample Enable -- Adding Tapjoy Placement delegates");

		// These handlers are added on each successful connect; DisableTapjoy removes the same set
		// plus the connect handlers.
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += HandleGetTapPointsSucceeded;
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetTapPointsFailed;

		TapjoyUnity.Tapjoy.OnSpendCurrencyResponse += HandleSpendTapPointsSucceeded;
		TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendTapPointsFailed;

		TapjoyUnity.TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
		TapjoyUnity.TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;

		TapjoyUnity.TJPlacement.OnContentReady += HandlePlacementContentReady;
		TapjoyUnity.TJPlacement.OnContentShow += HandlePlacementContentShow;
		TapjoyUnity.TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;

		TapjoyUnity.TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
		TapjoyUnity.TJPlacement.OnRewardRequest += HandleOnRewardRequest;
		
		TapjoyUnity.Tapjoy.OnVideoStart += HandleVideoStart;
		TapjoyUnity.Tapjoy.OnVideoError += HandleVideoError;
		TapjoyUnity.Tapjoy.OnVideoComplete += HandleVideoComplete;

		
		// The offerwall placement is created once and kept across later connects.
		if(offerwallPlacement == null)
		{
			Obnedor.DeviceConsole.Log("C# showOffers CreatePlacement");
			offerwallPlacement = TapjoyUnity.TJPlacement.CreatePlacement(OffwerwallPlacementName);
		}
	}
	
	private void DisableTapjoy()
	{
		Obnedor.DeviceConsole.Log("C#: Disabling and removing Tapjoy Delegates");
		TapjoyUnity.Tapjoy.OnConnectSuccess     -= HandleConnectSuccess;
		TapjoyUnity.Tapjoy.OnConnectFailure     -= HandleConnectFailure;
		
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetTapPointsSucceeded;
		TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetTapPointsFailed;

		TapjoyUnity.Tapjoy.OnSpendCurrencyResponse -= HandleSpendTapPointsSucceeded;
		TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendTapPointsFailed;
		
		TapjoyUnity.TJPlacement.OnRequestSuccess			-= HandlePlacementRequestSuccess;
		TapjoyUnity.TJPlacement.OnRequestFailure			-= HandlePlacementRequestFailure;
		
		TapjoyUnity.TJPlacement.OnContentReady				-= HandlePlacementContentReady;
		TapjoyUnity.TJPlacement.OnContentShow				-= HandlePlacementContentShow;
		TapjoyUnity.TJPlacement.OnContentDismiss			-= HandlePlacementContentDismiss;
		
		TapjoyUnity.TJPlacement.OnPurchaseRequest			-= HandleOnPurchaseRequest;
		TapjoyUnity.TJPlacement.OnRewardRequest				-= HandleOnRewardRequest;
		
		TapjoyUnity.Tapjoy.OnVideoStart						-= HandleVideoStart;
		TapjoyUnity.Tapjoy.OnVideoError						-= HandleVideoError;
		TapjoyUnity.Tapjoy.OnVideoComplete					-= HandleVideoComplete;
		
	}

	public void EventAppearedCharacter(string parameter2 = null){
		// Sends a tracking event with fixed category and action strings, "appear" as the first
		// parameter and a value of 0.
		TapjoyUnity.Tapjoy.TrackEvent("ADV_CATEGORY", "ADV_ACTION", "appear", parameter2, 0);
	}
	
	public void EventTouchedCharacter(string parameter2 = null)
	{
		TapjoyUnity.Tapjoy.TrackEvent ("ADV_CATEGORY", "ADV_ACTION", "Touch", parameter2, 0);
	}

	public void EventGotoShanghaiScene( string parameter1, int value )
	{
		// parameter1 becomes the event's first parameter; the value sent is always 0.
		TapjoyUnity.Tapjoy.TrackEvent ("GAME_EVENT", "GAME_ACTION", parameter1,null, 0);
	}

	public void EventUseAutoPlay( int count )
	{
		string repeatLabel = "First";
		// A count of 1 or less gives "UseAutoPlay[First]", and 2 or more gives
		// "UseAutoPlay[Repeat]".
		if(count >= 2){repeatLabel = "Repeat";}

		TapjoyUnity.Tapjoy.TrackEvent ("GAME_EVENT", string.Format("UseAutoPlay[{0}]", repeatLabel), null, null, 0);
	}

	public void EventUseAutoPlayFrom( string from )
	{
		TapjoyUnity.Tapjoy.TrackEvent ("GAME_EVENT", string.Format("UseAutoPlayFrom[{0}]", from), null, null, 0);
	}

	public void HandleConnectSuccess()
	{
		Obnedor.DeviceConsole.Log("C#: Handle Connect Success");
		// Connection state and handlers are in place before OnTapjoyConnectResult runs, so its
		// subscriber can call ShowOffers or RequestVideo at once.
		isConnected = true;

		CreateTapjoy();
		if (OnTapjoyConnectResult != null) {
			OnTapjoyConnectResult(true);
		}
	}

	/// <summary>
	/// Fired when the connect fails, when the offerwall request fails and when the offerwall is
	/// dismissed, so the listener learns that the offerwall flow ended either way.
	/// </summary>
	public System.Action OnOfferwallClose;		// ShopP が オファーウォールを閉じたか検知するため

	public void HandleConnectFailure()
	{
		Obnedor.DeviceConsole.Log("C#: Handle Connect Failure");
		if( OnOfferwallClose != null ) {
			OnOfferwallClose();
		}

		if (OnTapjoyConnectResult != null) {
			OnTapjoyConnectResult(false);
		}
	}



	public void HandleVideoStart()
	{
		Obnedor.DeviceConsole.Log("C#: HandleVideoStarted");
	}

	public void HandleVideoError(string status)
	{
		Obnedor.DeviceConsole.Log("C#: HandleVideoError, status: " + status);

		// Reports a failed playback once and clears the callback, so a later dismiss does not
		// report again.
		if (OnVideoPlayResult != null) {
			OnVideoPlayResult(false);
			OnVideoPlayResult = null;
		}
	}

	public void HandleVideoComplete()
	{
		Obnedor.DeviceConsole.Log("C#: HandleVideoComplete");

		// Clearing here means the dismiss handler that follows sees no callback and does not also
		// report false.
		if (OnVideoPlayResult != null) {
			OnVideoPlayResult(true);
			OnVideoPlayResult = null;
		}
	}

	
	public void HandlePlacementRequestSuccess(TapjoyUnity.TJPlacement placement)
	{
        Obnedor.DeviceConsole.Log("C# : HandlePlacementRequestSuccess = " + placement.IsContentAvailable());
		// Only the video placement's request is reported; when no content is available the
		// callback receives false.
		if (IsEquals(placement, VideoPlacement)) {
			if (placement.IsContentAvailable ()) {
				if (OnVideoRequestResult != null) {
					OnVideoRequestResult (true);
					OnVideoRequestResult = null;
				}
				Obnedor.DeviceConsole.Log ("C#: Content available for " + placement.GetName ());
			} else {
				if (OnVideoRequestResult != null) {
					OnVideoRequestResult (false);
					OnVideoRequestResult = null;
				}
				Obnedor.DeviceConsole.Log ("C#: No content available for " + placement.GetName ());
			}
		}
		
	}
	
	public void HandlePlacementRequestFailure(TapjoyUnity.TJPlacement placement, string error)
	{
		Obnedor.DeviceConsole.Log("C#: HandlePlacementRequestFailure");
		Obnedor.DeviceConsole.Log("C#: Request for " + placement.GetName() + " has failed because: " + error);

		// A failed offerwall request counts as the offerwall closing; failures of other placements
		// are only logged.
		if( IsEquals(placement, offerwallPlacement) && OnOfferwallClose != null ){
            OnOfferwallClose();
		}
	}
	
	public void HandlePlacementContentReady(TapjoyUnity.TJPlacement placement)
	{
		Obnedor.DeviceConsole.Log("C#: HandlePlacementContentReady = >" + placement.IsContentAvailable());
        if (placement.IsContentAvailable()) {
			// Only the placement named "showOffers", the default offerwall name, is shown
			// automatically; video content waits for ShowVideo.
			if (placement.GetName().Equals("showOffers"))
			{
				placement.ShowContent();
			}
		}
		else
		{
			Obnedor.DeviceConsole.Log("C#: no content");
		}
	}
	
	public void HandlePlacementContentShow(TapjoyUnity.TJPlacement placement)
	{
		Obnedor.DeviceConsole.Log("C#: HandlePlacementContentShow");
	}
	
	public void HandlePlacementContentDismiss(TapjoyUnity.TJPlacement placement)
	{
		Obnedor.DeviceConsole.Log("C#: HandlePlacementContentDismiss ==" + placement.GetName());
		// The balance is refreshed after any placement is dismissed.
		TapjoyUnity.Tapjoy.GetCurrencyBalance();

		if( IsEquals(placement, offerwallPlacement) && OnOfferwallClose != null) {
			OnOfferwallClose();
		}
		
		// Dropping the closed video placement makes the next RequestVideo create a new one.
		if (IsEquals(placement, VideoPlacement))
		{
			if (OnVideoPlayResult != null) {
				// Dismissed before HandleVideoComplete, which clears the callback: the video was
				// not played to its end.
				OnVideoPlayResult(false);
				OnVideoPlayResult = null;
			}
			VideoPlacement = null;	// SDKの仕様に従い、1回限り
		}
	}
	
	private void HandleOnPurchaseRequest(TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string productId)
	{
		Obnedor.DeviceConsole.Log("C#: HandleOnPurchaseRequest");
		// Acknowledges the request to the SDK without granting anything here.
		request.Completed();
	}
	
	private void HandleOnRewardRequest(TapjoyUnity.TJPlacement placement, TapjoyUnity.TJActionRequest request, string itemId, int quantity)
	{
		Obnedor.DeviceConsole.Log("C#: HandleOnRewardRequest");
		Obnedor.DeviceConsole.Log("C#: request.id : " + request.requestID + "  request.token : " + request.token + "  itemID : " + quantity);
		// Acknowledges the reward request; its details are only logged, and nothing is granted
		// here.
		request.Completed();
	}

	private bool IsEquals(TapjoyUnity.TJPlacement source, TapjoyUnity.TJPlacement target)
	{
		// A null placement never matches, as before RequestVideo has created VideoPlacement.
		if (source == null || target == null)
		{
			return false;
		}
		// Placements match by name, not by object identity.
		return source.GetName().Equals(target.GetName());
	}
}
