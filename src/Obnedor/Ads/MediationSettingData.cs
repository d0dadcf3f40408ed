using UnityEngine;
using System;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Obnedor.Ads {
// MediationSettingDataクラス
// 概要：メディエーション設定
// 詳細：メディエーション設定
public class MediationSettingData : ScriptableObject {

	[System.Serializable]
	public class TapjoyData {
		public bool enable = true;
		public string InterstitialPlacementName = string.Empty;
		public string VideoPlacementName = string.Empty;
		public string UserId = string.Empty;
	}

	[System.Serializable]
	public class UnityAdsData {
		public bool enable = true;
		public string gameIdKey = string.Empty;
		public string zoneIdInterstitial = string.Empty;
		public string zoneIdRewardedVideo = string.Empty;
	}

	// ## Tapjoy Editor

	#if UNITY_EDITOR

	public bool Editor_Foldout = true;

	public bool Editor_Android_Foldout = true;
	public bool Editor_iOS_Foldout = true;

	#endif

	[SerializeField]
	public TapjoyData Android_Tapjoy = new TapjoyData();

	[SerializeField]
	public TapjoyData iOS_Tapjoy = new TapjoyData();

	// ## Unity Ads

	[SerializeField]
	public UnityAdsData Android_UnityAds = new UnityAdsData();
	[SerializeField]
	public UnityAdsData iOS_UnityAds = new UnityAdsData();
}
} // namespace Obnedor.Ads
