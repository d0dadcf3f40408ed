using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Obnedor.Ads {
// TapjoySettingDataクラス
// 概要：Tapjoy設定
// 詳細：Tapjoy設定
public class TapjoySettingData : ScriptableObject {
	#if UNITY_EDITOR

	public bool EDITOR_Foldout = true;

	#endif

	// ## Tapjoy

	// TJConnectListner.OnStart にリスナを追加するか？
	public bool AutoConnect = true;
	// デバッグの有効化・無効化
	public bool DebugMode = true;

	// ## Tapjoy Editor

	#if UNITY_EDITOR

	public bool Editor_Android_Foldout = true;

	public bool Editor_iOS_Foldout = true;

	#endif

	// ## Tapjoy Android

	// Android SDK Key
	public string Android_SDKKey = string.Empty;

	// Android Fyber AppId
	public string Android_Fyber_AppId = string.Empty;
	// Android Fyber AppToken
	public string Android_Fyber_AppToken = string.Empty;

	// AdvertisingIDを無効にする
	// ※注意：デフォルトはTapjoy側がtrue。Tapjoy側でエラーが出る場合はtrueをしてみる
	// >>> Attentiion!!
	// >>> Tapjoy may require you to disable Advertising ID collection prior to release if you distribute your app on the alternative marketplaces.
	// >>> For more information regarding submission requirements, please visit http://docs.tapjoy.com/
	// >>> For more information regarding submission requirements, please visit <http://docs.tapjoy.com/Android_Integration_Guide/index.
	// >>> html#app_publication_requirements>.
	public bool Android_DisableAdvertisingId = false;
	// MACアドレスの取得を無効にする
	// ※注意：デフォルトはTapjoy側がfalse。Tapjoy側でエラーが出る場合はfalseにする
	// >>> Failed to get persistent MAC address and Android ID: Failed to read MAC address as persistentID.
	public bool Android_DisablePersistentIds = false;

	// ## Tapjoy iOS

	// iOS SDK Key
	public string iOS_SDKKey = string.Empty;

	// iOS Fyber AppId
	public string iOS_Fyber_AppId = string.Empty;
	// iOS Fyber AppToken
	public string iOS_Fyber_AppToken = string.Empty;
}
} // namespace Obnedor.Ads
