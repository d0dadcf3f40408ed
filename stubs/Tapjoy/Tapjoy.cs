// Stand-in for the Tapjoy Unity SDK's Tapjoy class: the connection, the virtual-currency balance,
// spending it, and event and purchase tracking. Connecting succeeds. The SDK connects on its own
// once the game listens for OnConnectSuccess (the SDK's auto-connect, which the game's root
// TapjoyManager relies on), or when Connect is called. The balance is 0 unless a test sets it with
// SetCurrencyBalanceForTest. Every answer is an event on a later frame, never inside the call that
// asked for it (NativeCallbacks); after Player.Reset() the SDK starts unconnected, with balance 0
// and no listeners.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		// The app's virtual currency, as the Tapjoy dashboard names it.
		const string CurrencyName = "PT";

		static int run;
		static bool connected, connecting;
		static int balance;

		static Action connectSuccess, connectFailure, videoStart, videoComplete;
		static Action<string> balanceFailure, spendFailure, videoError;
		static Action<string, int> balanceResponse, spendResponse;

		public static event Action OnConnectSuccess
		{
			add { Touch(); connectSuccess += value; if (!connected) Connect(); }
			remove { connectSuccess -= value; }
		}
		public static event Action OnConnectFailure { add { Touch(); connectFailure += value; } remove { connectFailure -= value; } }
		public static event Action<string, int> OnGetCurrencyBalanceResponse { add { Touch(); balanceResponse += value; } remove { balanceResponse -= value; } }
		public static event Action<string> OnGetCurrencyBalanceResponseFailure { add { Touch(); balanceFailure += value; } remove { balanceFailure -= value; } }
		public static event Action<string, int> OnSpendCurrencyResponse { add { Touch(); spendResponse += value; } remove { spendResponse -= value; } }
		public static event Action<string> OnSpendCurrencyResponseFailure { add { Touch(); spendFailure += value; } remove { spendFailure -= value; } }
		public static event Action OnVideoStart { add { Touch(); videoStart += value; } remove { videoStart -= value; } }
		public static event Action<string> OnVideoError { add { Touch(); videoError += value; } remove { videoError -= value; } }
		public static event Action OnVideoComplete { add { Touch(); videoComplete += value; } remove { videoComplete -= value; } }

		public static bool IsConnected
		{
			get { Touch(); return connected; }
		}

		public static void Connect()
		{
			Touch();
			if (connected || connecting) return;
			connecting = true;
			NativeCallbacks.Later(() =>
			{
				connecting = false;
				connected = true;
				connectSuccess?.Invoke();
			});
		}

		public static void GetCurrencyBalance()
		{
			Touch();
			NativeCallbacks.Later(() =>
			{
				if (connected) balanceResponse?.Invoke(CurrencyName, balance);
				else balanceFailure?.Invoke("Tapjoy is not connected");
			});
		}

		// Answers with the balance left, or fails when the balance is short.
		public static void SpendCurrency(int amount)
		{
			Touch();
			NativeCallbacks.Later(() =>
			{
				if (!connected) spendFailure?.Invoke("Tapjoy is not connected");
				else if (amount < 0 || amount > balance) spendFailure?.Invoke("Balance not enough");
				else
				{
					balance -= amount;
					spendResponse?.Invoke(CurrencyName, balance);
				}
			});
		}

		// Tracking goes to Tapjoy's analytics servers; nothing here reads it back.
		public static void TrackEvent(string name, long value) { }

		public static void TrackEvent(string category, string name, long value) { }

		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value) { }

		public static void TrackEvent(string category, string name, string parameter1, string parameter2, string value1Name, long value1, string value2Name, long value2, string value3Name, long value3) { }

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null) { }

		public static void TrackPurchaseInAppleAppStore(string productId, string currencyCode, double productPrice, string transactionId, string campaignId = null) { }

		public static void TrackPurchaseInGooglePlayStore(string skuDetails, string purchaseData, string dataSignature, string campaignId = null) { }

		// Test-only: the balance that the Tapjoy server holds for this user in this run.
		public static void SetCurrencyBalanceForTest(int value)
		{
			Touch();
			balance = value;
		}

		// The old video events, raised along with TJPlacement's.
		internal static void VideoStarted() { videoStart?.Invoke(); }

		internal static void VideoCompleted() { videoComplete?.Invoke(); }

		// Starts over after Player.Reset().
		static void Touch()
		{
			if (run == NativeCallbacks.Run) return;
			run = NativeCallbacks.Run;
			connected = connecting = false;
			balance = 0;
			connectSuccess = connectFailure = videoStart = videoComplete = null;
			balanceFailure = spendFailure = videoError = null;
			balanceResponse = spendResponse = null;
		}
	}
}
