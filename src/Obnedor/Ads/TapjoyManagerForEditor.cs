/*
 * Stands in for the Tapjoy SDK inside the Unity editor by overriding TapjoyManager, so requests
 * and shows answer on their own, steered by the Inspector-editable flag. A Request call creates a
 * placement in the base class's request field and at once routes it through OnRequestSuccess or
 * OnRequestFailure. On success the placement is copied into the matching success field, which the
 * IsReady properties check. A Show call then fires the start callback and runs a coroutine that
 * replays dismiss and then complete or error with fixed delays, so Request must come before Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;

namespace Obnedor.Ads {
// TapjoyManagerForEditorクラス
// 概要：TapjoyのUnityエディタに合わせたサンプル
// 詳細：TapjoyManagerForEditorを利用して画面遷移確認を行うときはTapjoyManagerをTapjoyManagerForEditorに置き換える
public class TapjoyManagerForEditor : TapjoyManager {
	/// <summary>
	/// Each switch chooses one simulated outcome; all default to true, so an unedited instance
	/// plays the success path throughout.
	/// </summary>
	[System.Serializable]
	public class DebugFlag {
		public bool IsConnected = true;
		public bool RequestSuccess = true;
		public bool IsReady = true;
		public bool ShowContentSuccess = true;
	}

	public DebugFlag flag = new DebugFlag();

	#region Public Method

	/// <summary>
	/// Connection state comes only from the flag, so it can be flipped in the Inspector while
	/// playing.
	/// </summary>
	public override bool IsConnected { get {return flag.IsConnected; } }
	/// <summary>
	/// Ready only after a request placement exists and OnRequestSuccess has stored it as the
	/// success placement; the flag can still force false. The normal-video and interstitial
	/// properties below follow the same rule.
	/// </summary>
	public override bool IsReadyRewardedVideo {
		get {
			if (m_rewardedVideoRequestPlacement == null) {
				return false;
			}
			if (m_rewardedVideoSuccessPlacement == null) {
				return false;
			}

			return flag.IsReady;
		}
	}
	public override bool IsReadyNormalVideo {
		get {
			if (m_normalVideoRequestPlacement == null) {
				return false;
			}
			if (m_normalVideoSuccessPlacement == null) {
				return false;
			}

			return flag.IsReady;
		}
	}
	public override bool IsReadyInterstitial {
		get {
			if (m_interstitialRequestPlacement == null) {
				return false;
			}
			if (m_interstitialSuccessPlacement == null) {
				return false;
			}

			return flag.IsReady;
		}
	}

	#endregion

	#region Private CallBack Methods

	/// <summary>
	/// Runs as a Unity message and calls the base connect-success handler straight away, so no real
	/// connection is awaited.
	/// </summary>
	void Start()
	{
		// ロールを変えておく
		m_logPrefix = "TJM.E:";
		OnConnectSuccess();
	}

	// TJPlacementリクエスト成功
	protected override void OnRequestSuccess(TJPlacement placement)
	{
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnRequestSuccess:" + placementName);

		// The else-if chain checks rewarded, then normal, then interstitial, so a placement
		// matching several fields is credited to the first only, and one matching none is just
		// logged.
		if (IsEquals(m_rewardedVideoRequestPlacement, placement)) {
			m_rewardedVideoSuccessPlacement = placement;
			DoNotification(OnRewardedVideoRequestSuccess);
		} else if (IsEquals(m_normalVideoRequestPlacement, placement)) {
			m_normalVideoSuccessPlacement = placement;
			DoNotification(OnNormalVideoRequestSuccess);
		} else if (IsEquals(m_interstitialRequestPlacement, placement)) {
			m_interstitialSuccessPlacement = placement;
			DoNotification(OnInterstitialRequestSuccess);
		}
	}

	// TJPlacementリクエスト失敗
	protected override void OnRequestFailure(TJPlacement placement, string error)
	{
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnRequestFailure:" + placementName);

		// A failed request is discarded through the base delete helper for its kind before
		// listeners hear of the failure.
		if (IsEquals(m_rewardedVideoRequestPlacement, placement)) {
			DeleteRewardedVideoRequest();
			DoNotification(OnRewardedVideoRequestFailure);
		} else if (IsEquals(m_normalVideoRequestPlacement, placement)) {
			DeleteNormalVideoRequest();
			DoNotification(OnNormalVideoRequestFailure);
		} else if (IsEquals(m_interstitialRequestPlacement, placement)) {
			DeleteInterstitialRequest();
			DoNotification(OnInterstitialRequestFailure);
		}
	}

	// TJPlacementコンテンツ準備完了
	protected override void OnContentReady(TJPlacement placement) {
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnContentReady:" + placementName);
	}

	// TJPlacementコンテンツ表示
	protected override void OnContentShow(TJPlacement placement) {
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnContentShow:" + placementName);

		// Matching is against the success fields, so content from a placement whose request never
		// succeeded raises no notification.
		if (IsEquals(m_rewardedVideoSuccessPlacement, placement)) {
			DoNotification(OnRewardedVideoStart);
		} else if (IsEquals(m_normalVideoSuccessPlacement, placement)) {
			DoNotification(OnNormalVideoStart);
		} else if (IsEquals(m_interstitialSuccessPlacement, placement)) {
			DoNotification(OnInterstitialShow);
		}
	}

	// TJPlacementコンテンツ非表示
	protected override void OnContentDismiss(TJPlacement placement) {
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnContentDismiss:" + placementName);

		if (IsEquals(m_rewardedVideoSuccessPlacement, placement)) {
			DoNotification(OnRewardedVideoDismiss);
		} else if (IsEquals(m_normalVideoSuccessPlacement, placement)) {
			DoNotification(OnNormalVideoDismiss);
		} else if (IsEquals(m_interstitialSuccessPlacement, placement)) {
			// Only the interstitial path finishes its placement here and sends two notifications,
			// dismiss then show-complete; video placements are finished later in OnVideoComplete
			// or OnVideoError.
			FinishPlacement(placement);
			DoNotification(OnInterstitialDismiss);
			DoNotification(OnInterstitialShowComplete);
		}
	}

	// ビデオコンテンツ再生開始時
	protected override void OnVideoStart(TJPlacement placement) {
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnVideoStart:" + placementName);

		if (IsEquals(m_rewardedVideoSuccessPlacement, placement)) {
			DoNotification(OnRewardedVideoStart);
		} else if (IsEquals(m_normalVideoSuccessPlacement, placement)) {
			DoNotification(OnNormalVideoStart);
		}
	}

	// ビデオコンテンツ視聴完了時
	protected override void OnVideoComplete(TJPlacement placement) {
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnVideoComplete:" + placementName);

		// The placement is finished after the notification whether or not it matched either video
		// field.
		if (IsEquals(m_rewardedVideoSuccessPlacement, placement)) {
			DoNotification(OnRewardedVideoPlayComplete);
		} else if (IsEquals(m_normalVideoSuccessPlacement, placement)) {
			DoNotification(OnNormalVideoPlayComplete);
		}

		// プレイスメントをクリーン
		FinishPlacement(placement);
	}

	// ビデオコンテンツ視聴エラー時
	protected override void OnVideoError(TJPlacement placement, string errorMessage) {
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnVideoError:" + placementName);

		if (IsEquals(m_rewardedVideoSuccessPlacement, placement)) {
			DoNotification(OnRewardedVideoPlayFailure);
		} else if (IsEquals(m_normalVideoSuccessPlacement, placement)) {
			DoNotification(OnNormalVideoPlayFailure);
		}

		// プレイスメントをクリーン
		FinishPlacement(placement);
	}

	// Reward Request
	protected override void OnRewardRequest(TJPlacement placement, TJActionRequest actionRequest, string itemId, int quantity) {
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnRewardRequest:" + placementName);

		// プレイスメントをクリーン
		FinishPlacement(placement);
	}

	// Virtual Good Purchase Request
	protected override void OnPurchaseRequest(TJPlacement placement, TJActionRequest actionRequest, string productId) {
		string placementName = placement == null ? "null" : placement.GetName();
		Log("OnPurchaseRequest:" + placementName);

		// プレイスメントをクリーン
		FinishPlacement(placement);
	}

	// プレイスメントをクリーン
	protected override void FinishPlacement(TJPlacement placement) {
		// A null placement is only logged, not stopped; it is still passed to the base
		// implementation.
		if (placement == null) {
			Log("FinishPlacement:placement is null");
		}

		base.FinishPlacement(placement);
	}

	#endregion

	#region Rewarded Video Common

	public override bool RequestRewardedVideo (string placementName) {
		Log("RequestRewardedVideo:" + placementName);

		// A null or empty name returns false before any placement is created or any callback runs.
		if (string.IsNullOrEmpty(placementName)) {
			return false;
		}

		m_rewardedVideoRequestPlacement = TJPlacement.CreatePlacement(placementName);
		// The result callback runs synchronously inside this call, so listeners hear of success or
		// failure before it returns; true only means a request was issued, even on the failure
		// path.
		if (flag.RequestSuccess) {
			OnRequestSuccess(m_rewardedVideoRequestPlacement);
		} else {
			OnRequestFailure(m_rewardedVideoRequestPlacement, "error from flag");
		}

		return true;
	}

	public override bool ShowRewardedVideo(float dismissTimeout = 3) {
		Log("ShowRewardedVideo");

		if (IsReadyRewardedVideo == false) {
			return false;
		}
			
		// The start callback fires synchronously, then the coroutine plays the rest of the
		// sequence.
		OnVideoStart(m_rewardedVideoSuccessPlacement);
		StartCoroutine(_ShowVideo(m_rewardedVideoSuccessPlacement));

		return true;
	}

	/// <summary>
	/// Replays a finished video: with the default flags, dismiss arrives 2.0 s after the show call
	/// and play-complete at 2.5 s; with ShowContentSuccess false, a video error replaces the
	/// completion at 2.5 s. WaitForSeconds uses scaled time, so a Time.timeScale of zero stalls it.
	/// </summary>
	protected virtual IEnumerator _ShowVideo(TJPlacement placement) {
		yield return new WaitForSeconds(2.0f);

		OnContentDismiss(placement);

		yield return new WaitForSeconds(0.5f);

		if (flag.ShowContentSuccess) {
			OnVideoComplete(placement);
		} else {
			OnVideoError(placement, "error from flag");
		}
		yield break;
	}

	#endregion

	#region Normal Video Common

	public override bool RequestNormalVideo (string placementName) {
		Log("RequestNormalVideo:" + placementName);

		if (string.IsNullOrEmpty(placementName)) {
			return false;
		}

		m_normalVideoRequestPlacement = TJPlacement.CreatePlacement(placementName);
		if (flag.RequestSuccess) {
			OnRequestSuccess(m_normalVideoRequestPlacement);
		} else {
			OnRequestFailure(m_normalVideoRequestPlacement, "error from flag");
		}

		return true;
	}

	public override bool ShowNormalVideo() {
		Log("ShowNormalVideo");

		if (IsReadyNormalVideo == false) {
			return false;
		}

		// Uses the same coroutine as rewarded video, so timings and flag handling match.
		OnVideoStart(m_normalVideoSuccessPlacement);
		StartCoroutine(_ShowVideo(m_normalVideoSuccessPlacement));

		return true;
	}

	#endregion

	#region Interstitial Common

	public override bool RequestInterstitial (string placementName) {
		Log("RequestInterstitial:" + placementName);

		if (string.IsNullOrEmpty(placementName)) {
			return false;
		}

		m_interstitialRequestPlacement = TJPlacement.CreatePlacement(placementName);
		if (flag.RequestSuccess) {
			OnRequestSuccess(m_interstitialRequestPlacement);
		} else {
			OnRequestFailure(m_interstitialRequestPlacement, "error from flag");
		}

		return true;
	}

	public override bool ShowInterstitial() {
		Log("ShowInterstitial");

		if (IsReadyInterstitial == false) {
			return false;
		}

		// Interstitials use OnContentShow rather than OnVideoStart, which is the callback that
		// routes the interstitial show notification.
		OnContentShow(m_interstitialSuccessPlacement);
		StartCoroutine(_ShowInterstitial());

		return true;
	}

	/// <summary>
	/// Reads the interstitial success field when the wait ends rather than capturing it at show
	/// time, so a new successful interstitial request within those 2 s changes which placement is
	/// dismissed.
	/// </summary>
	protected virtual IEnumerator _ShowInterstitial() {
		yield return new WaitForSeconds(2.0f);

		OnContentDismiss(m_interstitialSuccessPlacement);

		yield break;
	}

	#endregion

	/// <summary>
	/// Clears all three kinds of request through the base delete helpers and raises no dismiss
	/// callbacks; coroutines already running are not stopped and still fire their callbacks.
	/// </summary>
	public override void DismissContent() {
		Log("DismissContent");

		DeleteRewardedVideoRequest();
		DeleteNormalVideoRequest();
		DeleteInterstitialRequest();
	}
}
} // namespace Obnedor.Ads
