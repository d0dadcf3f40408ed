/*
 * Decides whether resources need downloading and loads asset bundles; the component is a
 * scene-persistent singleton set in Awake. Callers set ResourceType and Callback, then call Load.
 * Normal resources always query the server list, while event resources first try a list read on
 * the device and fall back to the server. Both paths compare the list's latest version with the
 * stored loading version and report through Callback, updating the stored version when the list
 * carries changes. LoadAssetBundle and IsHitChangeList then serve the download step.
 */
using UnityEngine;
using System;

namespace Obnedor
{
	/// <summary>
	/// ダウンロード管理クラス
	/// </summary>
	public sealed class ResourceManager : MonoBehaviour
	{
		/// <summary>
		/// リソースの種類
		/// </summary>
		public enum Type
		{
			Normal,		// 通常
			Event,		// イベント
		}

		/// <summary>
		/// インスタンス
		/// </summary>
		public static ResourceManager Instance { get; private set; }
		
		/// <summary>
		/// リソースリスト
		/// </summary>
		public ResourceList ResourceList { get; set; }
		
		/// <summary>
		/// リソースの種類
		/// </summary>
		public Type ResourceType { get; set; }
		
		/// <summary>
		/// コールバック
		/// </summary>
		public Action<bool> Callback { get; set; }
	
		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			// The most recent Awake takes the Instance slot, and the object survives scene loads.
			Instance = this;
			DontDestroyOnLoad( gameObject );
		}

		/// <summary>
		/// ロード
		/// </summary>
		public void Load()
		{
			if( ResourceType == Type.Normal ){		// 通常
				SendResourceList();
			}else if( ResourceType == Type.Event ){		// イベント：ブラックホール
				// Event path: the list is first read through ReadData, and if that fails the
				// server request is used instead.
				ResourceList = new ResourceList();
				
				// リソースリストの読み込み
				if( ResourceList.ReadData() )
				{
					bool isUpdate = IsUpdateVersion(); // 端末に保存してある情報と新規を比較
					if( isUpdate ){
						var isChangeResource = ResourceList.ChangeResource != null;
						if( isChangeResource ){
							ResourceInfo.LoadingBlackholeResourceVersion = ResourceList.LatestVersion;
						}
					}

					// After use the local list is removed, and on this path Callback(true) follows
					// whether or not the version changed.
					ResourceList.Remove();
						
					if( Callback != null ){
						Callback( true );
					}
				}
				else
				{
					SendResourceList();
				}
			}
		}

		/// <summary>
		/// リソースリスト要求
		/// </summary>
		void SendResourceList()
		{
			Indicator.Show();
			// A timeout opens a popup whose retry calls SendResourceList again, restarting the
			// whole request.
			Indicator.SetCallback( () => { Indicator.OpenTimeOutPopup(true, () => { SendResourceList(); }); } );
			if( CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.ResourceManager_SendResourceList ) {
				CommunicationUtil.isDebug = true;
			}

			CommunicationUtil.ResourceList( (result) => {
				try{
					ResourceList = new ResourceList( result );

					bool isUpdate = IsUpdateVersion(); // 端末に保存してある情報と新規を比較
					if( isUpdate ){
						//メンテナンスとかで中身からっぽ
						bool isChangeResource = ResourceList.ChangeResource != null;
						if( isChangeResource ){
							// ApplicationInfo.ResourceVersion is updated for both types. Only the
							// normal type also stores its loading version and writes the list; the
							// event type records the separate blackhole loading version.
							ApplicationInfo.ResourceVersion = ResourceList.LatestVersion;
							if( ResourceType == Type.Normal ) {
								ApplicationInfo.LoadingResourceVersion = ResourceList.LatestVersion;
								ResourceList.WriteData();
							} else if (ResourceType == Type.Event) {
								ResourceInfo.LoadingBlackholeResourceVersion = ResourceList.LatestVersion;
							}
						}
						
						// リソースダウンロード開始
						if( Callback != null ){
							Callback( true );
						}
					}else{
						//オブビなしで動いていた時に、途中で404対策している場合はやり直す
						bool isLoad = PlayerPrefsManager.IsLoadingAssetBundle();
						if( isLoad ){
							// リソースダウンロード開始
							if( Callback != null ){
								Callback( true );
							}
						}else{
							// リソースダウンロード不要
							if( Callback != null ){
								Callback( false );
							}
						}
					}
				} catch ( ArgumentException ex ) {
					PopupUtil.CommunicationError( result, true, () => { SendResourceList(); } );
					DeviceConsole.Log("-SH-:Exception " + ex );
				}catch ( Exception ex ){
					PopupUtil.CommunicationError( result, true, () => { SendResourceList(); } );
					DeviceConsole.Log("-SH-:Exception " + ex );
				}
				Indicator.Stop();
			});
		}
		
		/// <summary>
		/// リソースバージョンはアップデートしたか
		/// </summary>
		bool IsUpdateVersion()
		{
			DeviceConsole.Log( "-SH-:ResourceManager::HasNewData ApplicationInfo.LatestVersion : " + ResourceList.LatestVersion );
			DeviceConsole.Log( "-SH-:ResourceManager::HasNewData ApplicationInfo.LoadingResourceVersion : " + ApplicationInfo.LoadingResourceVersion );
			
			string loadingResourceVersion = ApplicationInfo.LoadingResourceVersion;
			if( ResourceType == Type.Event ){
				loadingResourceVersion = ResourceInfo.LoadingBlackholeResourceVersion;
			}
			// A plain string inequality, so any difference counts as an update, including an empty
			// stored version.
			return ResourceList.LatestVersion != loadingResourceVersion;
		}
		
		/// <summary>
		/// Abをロード
		/// </summary>
		/// <param name="url">ダウンロード先のURL</param>
		/// <param name="bundleName">バンドル名</param>
		/// <param name="bundleVersion">バンドルのバージョン</param>
		/// <param name="callback">ローディング完了コールバック</param>
		public void LoadAssetBundle( string url, string bundleName, int bundleVersion, Action callback )
		{
			DeviceConsole.Log( "-SH-:ResourceManager::LoadAssetBundle Start." );
			
			StartCoroutine( AssetBundleManager.Instance.Load( url, bundleName, bundleVersion,
			() =>
			{
				DeviceConsole.Log( "-SH-:ResourceManager::LoadAssetBundle Finish." );
				if( callback != null ){
					callback();
				}
			},
			(string error ) =>{
				string body = string.Format( "{0}", Localization.Get("error_network_connection") );
				// The error text is split on spaces and its first token compared with "404", so
				// "404 Not Found" gives "404". A 404 completes like a success; any other error
				// shows a popup whose close retries the same load.
				string[] split = error.Split( ' ' );
				string error_no = split[0];
				
				if( error_no == "404" ){
					//Abロード中になるとこの処理通らなくても404動作確認
					if( callback != null ){
						callback();
					}
				}else{
					PopupUtil.Error(false, () => { LoadAssetBundle( url, bundleName, bundleVersion, callback ); }, body);
				}
			}) );
		}
		
		/// <summary>
		/// 変更リストにはいっているか
		/// </summary>
		public bool IsHitChangeList( string name )
		{
			foreach( string data in ResourceList.ChangeResource ){
				// Entries carry the .unity3d extension, which is removed before an exact
				// comparison, so "stage_bg.unity3d" matches "stage_bg".
				string bundleName = data.Replace(".unity3d", string.Empty);
				if( name == bundleName ){
					return true;
				}
			}
			return false;
		}
	}
}
