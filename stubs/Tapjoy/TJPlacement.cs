// Stand-in for the Tapjoy Unity SDK's TJPlacement: a named ad placement. Once Tapjoy is connected,
// a request fills it with a blank ad (OnRequestSuccess with content available, then OnContentReady);
// showing it plays a blank video to its end (OnContentShow and OnVideoStart, then OnVideoComplete,
// then OnContentDismiss, a frame apart). Each event comes on a later frame than the call that led
// to it (NativeCallbacks); after Player.Reset() nothing is shown and no one listens.
using System;

namespace TapjoyUnity
{
	public class TJPlacement
	{
		static int run;
		// The placement whose content is on screen.
		static TJPlacement shown;

		static Action<TJPlacement> requestSuccess, contentReady, contentShow, contentDismiss, videoStart, videoComplete;
		static Action<TJPlacement, string> requestFailure, videoError;
		static Action<TJPlacement, TJActionRequest, string> purchaseRequest;
		static Action<TJPlacement, TJActionRequest, string, int> rewardRequest;

		public static event Action<TJPlacement> OnRequestSuccess { add { Touch(); requestSuccess += value; } remove { requestSuccess -= value; } }
		public static event Action<TJPlacement, string> OnRequestFailure { add { Touch(); requestFailure += value; } remove { requestFailure -= value; } }
		public static event Action<TJPlacement> OnContentReady { add { Touch(); contentReady += value; } remove { contentReady -= value; } }
		public static event Action<TJPlacement> OnContentShow { add { Touch(); contentShow += value; } remove { contentShow -= value; } }
		public static event Action<TJPlacement> OnContentDismiss { add { Touch(); contentDismiss += value; } remove { contentDismiss -= value; } }
		public static event Action<TJPlacement> OnVideoStart { add { Touch(); videoStart += value; } remove { videoStart -= value; } }
		public static event Action<TJPlacement> OnVideoComplete { add { Touch(); videoComplete += value; } remove { videoComplete -= value; } }
		public static event Action<TJPlacement, string> OnVideoError { add { Touch(); videoError += value; } remove { videoError -= value; } }
		public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest { add { Touch(); purchaseRequest += value; } remove { purchaseRequest -= value; } }
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest { add { Touch(); rewardRequest += value; } remove { rewardRequest -= value; } }

		readonly string name;
		bool available, ready;

		TJPlacement(string name)
		{
			this.name = name;
		}

		public static TJPlacement CreatePlacement(string placementName)
		{
			Touch();
			return new TJPlacement(placementName);
		}

		public string GetName()
		{
			return name;
		}

		public bool IsContentAvailable()
		{
			return available;
		}

		public bool IsContentReady()
		{
			return ready;
		}

		public void RequestContent()
		{
			Touch();
			if (!Tapjoy.IsConnected)
			{
				NativeCallbacks.Later(() => requestFailure?.Invoke(this, "Tapjoy is not connected"));
				return;
			}
			NativeCallbacks.Later(() =>
			{
				available = true;
				requestSuccess?.Invoke(this);
				if (!available) return;
				ready = true;
				contentReady?.Invoke(this);
			});
		}

		// Shows ready content once; the placement must be requested again after it.
		public void ShowContent()
		{
			Touch();
			if (!ready || shown != null) return;
			available = ready = false;
			shown = this;
			NativeCallbacks.Later(() =>
			{
				if (shown != this) return;
				contentShow?.Invoke(this);
				videoStart?.Invoke(this);
				Tapjoy.VideoStarted();
				NativeCallbacks.Later(() =>
				{
					if (shown != this) return;
					videoComplete?.Invoke(this);
					Tapjoy.VideoCompleted();
					NativeCallbacks.Later(() =>
					{
						if (shown != this) return;
						shown = null;
						contentDismiss?.Invoke(this);
					});
				});
			});
		}

		// Closes the content on screen, if any, before its video ends.
		public static void DismissContent()
		{
			Touch();
			TJPlacement placement = shown;
			if (placement == null) return;
			shown = null;
			NativeCallbacks.Later(() => contentDismiss?.Invoke(placement));
		}

		static void Touch()
		{
			if (run == NativeCallbacks.Run) return;
			run = NativeCallbacks.Run;
			shown = null;
			requestSuccess = contentReady = contentShow = contentDismiss = videoStart = videoComplete = null;
			requestFailure = videoError = null;
			purchaseRequest = null;
			rewardRequest = null;
		}
	}
}
