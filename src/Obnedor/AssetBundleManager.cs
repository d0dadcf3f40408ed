/*
 * Keeps loaded asset bundles in one shared dictionary keyed by bundle name and hands out assets
 * from them. Load is a coroutine: it waits for Unity's cache, then downloads the bundle or reads
 * the cached copy for a version, reports progress and stores the bundle. GetAsset reads from the
 * stored bundles and throws ArgumentException when a bundle or asset is missing. Clean unloads
 * every stored bundle, empties the disk cache and resets the loading version strings, so bundles
 * must be loaded again before GetAsset can succeed.
 */
namespace Obnedor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public sealed class AssetBundleManager
    {
        private static AssetBundleManager instance;
        /// <summary>
        /// Entries are added only by Load and removed only by Clean.
        /// </summary>
        private Dictionary<string, AssetBundle> bundle = new Dictionary<string, AssetBundle>();

        public AssetBundleManager()
        {
        }

        public bool IsLoadingBlackhole { get; set; }

        /// <summary>
        /// Created on first access. The constructor is public, so only callers that go through this
        /// property share the same dictionary.
        /// </summary>
        public static AssetBundleManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AssetBundleManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Updated from the download's progress on each frame during Load, and left at its last
        /// value afterwards.
        /// </summary>
        public float Progress { get; private set; }

        public IEnumerator Load(string root, string bundleName, int version, Action successCallback, Action<string> errorCallback)
        {
            DeviceConsole.Log("-SH-:AssetBundleManager::Load Start");
            string url = string.Format("{0}/{1}.unity3d", root, bundleName);
            DeviceConsole.Log("-SH-:AssetBundleManager::Load Url : " + url);
            DeviceConsole.Log("-SH-:AssetBundleManager::Load version : " + version);
            DeviceConsole.Log("-SH-:AssetBundleManager::Load Is version cached : " + Caching.IsVersionCached(url, version));
            // LoadFromCacheOrDownload needs the cache system to be ready, so this yields one frame
            // at a time until it is.
            while (!Caching.ready)
            {
                yield return null;
            }

            using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
            {
                while(!www.isDone)
                {
					Progress = www.progress;
                    yield return null;
                }

				Progress = www.progress;
                // On a download error, the error callback runs and the coroutine ends without
                // storing anything or calling successCallback.
                if (www.error != null)
                {
                    DeviceConsole.Log("-SH-:AssetBundleManager::Load www.error : " + www.error);
                    if (errorCallback != null)
                    {
                        errorCallback(www.error);
                    }

                    yield break;
                }

                // A name that is already stored keeps its first bundle, and a null assetBundle is
                // skipped. In both cases successCallback still runs.
                if (!this.bundle.ContainsKey(bundleName))
                {
                    DeviceConsole.Log("-SH-:AssetBundleManager::Load www.assetBundle : " + www.assetBundle);
                    if (www.assetBundle != null)
                    {
                        this.bundle.Add(bundleName, www.assetBundle);
                    }
                }
            }

            if (successCallback != null)
            {
                successCallback();
            }

            DeviceConsole.Log("-SH-:AssetBundleManager::Load End");
        }

        public T GetAsset<T>(string bundleName, string assetName) where T : class
        {
            DeviceConsole.Log("-SH-:AssetBundleManager::GetAsset bundleName : " + bundleName + ", assetName : " + assetName);
            T returnObject = null;

            if (string.IsNullOrEmpty(bundleName))
            {
                throw new ArgumentException("-SH-:AssetBundleManager::GetAsset Null or empty bundleName.");
            }

            if (!this.bundle.ContainsKey(bundleName) || this.bundle[bundleName] == null)
            {
                throw new ArgumentException("-SH-:AssetBundleManager::GetAsset Bundle not found.");
            }

            // An empty name selects the bundle's main asset; any other name must exist in the
            // bundle. The as-cast yields null instead of throwing when the asset is not a T.
            if (assetName == string.Empty)
            {
                returnObject = this.bundle[bundleName].mainAsset as T;
            }
            else if (this.bundle[bundleName].Contains(assetName))
            {
                returnObject = this.bundle[bundleName].LoadAsset(assetName, typeof(T)) as T;
            }
            else
            {
                throw new ArgumentException("-SH-:AssetBundleManager::GetAsset Not exist asset.");
            }

            DeviceConsole.Log("-SH-:AssetBundleManager::GetAsset result : " + returnObject);
            return returnObject;
        }

        public void Clean()
        {
            if (this.IsExist())
            {
                foreach (AssetBundle asset in this.bundle.Values)
                {
                    // Unload(true) also destroys objects already loaded from the bundle, so assets
                    // handed out by GetAsset are no longer live afterwards.
                    asset.Unload(true);
                }

                this.bundle.Clear();
            }

            Caching.CleanCache();
            ApplicationInfo.LoadingResourceVersion = string.Empty;
            ResourceInfo.LoadingBlackholeResourceVersion = string.Empty;
        }

        public bool IsNeedLoad()
        {
            return false;
        }

        public bool IsExist()
        {
            return this.bundle.Count > 0;
        }
    }

}
