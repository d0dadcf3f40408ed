/*
 * Shows a loading screen that fetches resources and then downloads a configured list of asset
 * bundles one at a time before moving on to the next scene. Start fades in and picks the Normal or
 * Event resource type. LoadResources then has the ResourceManager load, and its callback starts
 * the bundle coroutine. Each bundle's load must call back before the next one begins, so bundles
 * load in array order. Afterwards the persisted loading flag is cleared, Event loads set a flag on
 * AssetBundleManager, and the scene changes to the requested scene or to Title.
 */
using UnityEngine;
using System.Collections;

namespace Obnedor
{
	/// <summary>
	/// AssetBundleを読み込むシーンマネージャー.
	/// </summary>
	public class LoadAssetBundleSceneManager : SceneBase
	{
		[SerializeField]
		private LoadAssetBundleView loadAssetBundleView = null;

		/// <summary>
		/// 通常シーン用のアセットバンドル名
		/// </summary>
		[SerializeField]
		private string[] normalBundleNames = null;

		/// <summary>
		/// イベント用のアセットバンドル
		/// </summary>
		[SerializeField]
		private string[] eventBundleNames = null;

		IEnumerator Start(){
			yield return StartCoroutine(FadeIn());
			CommonManager commonMng = CommonManager.GetInstance();
			ResourceManager resourceMng = ResourceManager.Instance;
			resourceMng.ResourceType = ResourceManager.Type.Normal;
	
			// Only the presence of this key is checked, not its value.
			if(commonMng.nextSceneParm.ContainsKey(NextSceneParamKey.OnLoadBlackholeResource)){
				resourceMng.ResourceType = ResourceManager.Type.Event;
			}

			LoadResources();
		}

		/// <summary>
		/// アセットバンドル自体を読み込む
		/// </summary>
		private void LoadResources(){
			ResourceManager resourceMng = ResourceManager.Instance;
			// The flag is set only when isLoading is true, and LoadAssetBundle clears it after
			// every bundle has loaded. If loading stops partway, the flag stays set.
			resourceMng.Callback = delegate(bool isLoading) {
				if (isLoading){
					//アセットバンドル読み込みフラグを立てる
					PlayerPrefsManager.SetLoadingAssetBundle(true);
				}
				StartCoroutine(LoadAssetBundle());
			};
			resourceMng.Load ();
		}

		/// <summary>
		/// アセットバンドルを読み込む
		/// 読み込みの順番に注意！！
		/// </summary>
		/// <returns>The asset bundle.</returns>
		private IEnumerator LoadAssetBundle(){
			ResourceManager resourceMng = ResourceManager.Instance;
			string[] bundleNames = normalBundleNames;
			if(resourceMng.ResourceType == ResourceManager.Type.Event){
				bundleNames = eventBundleNames;
			}

			// With three names, AllFileCount is 3, and FinishCount rises by one per load callback
			// until it reaches 3.
			loadAssetBundleView.AllFileCount = bundleNames.Length;
			loadAssetBundleView.IsUpdated = true;

			foreach(string name in bundleNames) {
				int bundleVersion = PlayerPrefsManager.GetCurrentBundleVersion(name);
				// For a bundle in the change list with a stored version of 4, version 5 is saved
				// and requested.
				if(resourceMng.IsHitChangeList(name)) {
					bundleVersion++;
					PlayerPrefsManager.SetCurrentBundleVersion(name, bundleVersion);
				}
				bool isFinish = false;
				resourceMng.LoadAssetBundle(resourceMng.ResourceList.LatestResourceRoot, name, bundleVersion, delegate {
					isFinish = true;
					loadAssetBundleView.FinishCount++;
				});
				// The coroutine polls the flag each time it resumes, so the next bundle is not
				// requested until this one's callback has run.
				while(!isFinish) {
					yield return new WaitForSeconds(0.0f);
				}
			}

			//アセットバンドル読み込み中フラグを折る
			PlayerPrefsManager.SetLoadingAssetBundle(false);

			if(resourceMng.ResourceType == ResourceManager.Type.Event){
				AssetBundleManager abMng = AssetBundleManager.Instance;
				abMng.IsLoadingBlackhole = true;
			}

			CommonManager commonMng = CommonManager.GetInstance();
			string nextScene = commonMng.GetNextSceneParam<string>(NextSceneParamKey.NextScene, true);
			if(nextScene == null){
				nextScene = "Title";
			}

			// Before changing to Unlimited_Shanghai, the event-resource key is removed so it is
			// not seen on a later load.
			if(nextScene == "Unlimited_Shanghai"){
				commonMng.RemoveNextSceneParam(NextSceneParamKey.OnLoadBlackholeResource);
			}

			SceneChange(nextScene, true, null);
		}
	}

}
