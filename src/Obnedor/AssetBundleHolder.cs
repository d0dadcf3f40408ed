/*
 * Caches loaded Unity asset bundles in a static table. The outer key is a bundle name, and each
 * inner dictionary maps asset names to loaded objects; the AssetBundle itself is stored under its
 * own bundle name. Registration loads every asset into the inner dictionary. The lookup methods
 * first check for that self-keyed bundle entry, so nothing can be found until RegistAssetBundle
 * has succeeded for that name. The release methods destroy objects or unload the bundle, then drop
 * their entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor{
    public sealed class AssetBundleHolder {
        public AssetBundleHolder() {}

        /// <summary>
        /// Shared by all callers; every static method reads and writes this one table.
        /// </summary>
        public static Dictionary<string, Dictionary<string, UnityEngine.Object>> list 
            = new Dictionary<string, Dictionary<string, UnityEngine.Object>>();

        /// <summary>
        /// アセットバンドルを登録する
        /// </summary>
        public static bool RegistAssetBundle(AssetBundle bundle, string bundleName
            , System.Action callback) {
            if(bundle == null || string.IsNullOrEmpty(bundleName)) return false;

            Dictionary<string, UnityEngine.Object> assets = null;
            // Registering the same name again reuses its inner dictionary, so new assets merge in
            // and replace those with the same name.
            if(list.ContainsKey(bundleName)) {
                assets = list[bundleName];
            }
            else {
                assets = new Dictionary<string, UnityEngine.Object>();
                list.Add(bundleName, assets);
            }
            
            var loadAssets = bundle.LoadAllAssets();
            // When the bundle yields no assets, the empty inner dictionary added above stays in
            // list, and the callback is not run.
            if(loadAssets == null || loadAssets.Length == 0) return false;
            
            foreach(UnityEngine.Object obj in loadAssets){
                // If two loaded objects share a name, the later one overwrites the earlier.
                assets[obj.name] = obj;
            }
            
            //プレハブ
            assets[bundleName] = bundle;
            
            // Reached only after a successful registration.
            if(callback != null) callback();
            callback = null;
            return true;
        }

        /// <summary>
        /// アセットがあるか確認する
        /// </summary>
        public static bool ContainsAssetBundle(string bundleName){
            if(string.IsNullOrEmpty(bundleName)) return false;
            if(list == null || list.Count == 0) return false;
            // A bundle counts as present only while its self-keyed entry is non-null, even if
            // other assets remain in its dictionary.
            return list.ContainsKey(bundleName)
                && list[bundleName] != null
                && list[bundleName].ContainsKey(bundleName)
                && list[bundleName][bundleName] != null;
        }

        public static bool ContainsAsset(string bundleName, string assetName){
            // An empty asset name means the bundle entry itself, the AssetBundle object.
            if(string.IsNullOrEmpty(assetName)) assetName = bundleName;
            if(ContainsAssetBundle(bundleName) == false) return false;
            if(list[bundleName].ContainsKey(assetName) == false) return false;
            return list[bundleName][assetName] != null;
        }


        /// <summary>
        /// アセットを取得する.
        /// </summary>
        public static UnityEngine.Object GetAsset(string bundleName, string assetName){
            if(string.IsNullOrEmpty(assetName)) assetName = bundleName;
            if(ContainsAsset(bundleName, assetName) == false) return null;
            return list[bundleName][assetName];
        }

        /// <summary>
        /// アセットを取得する(ジェネリック版).
        /// </summary>
        public static T GetAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object{
            UnityEngine.Object obj = GetAsset(bundleName, assetName);
            if(obj == null) return (T)null;

            // A cached object of another type is not returned as-is; the asset is loaded again
            // from the stored bundle with the requested type.
            if(obj is T) {
                return obj as T;
            }
            else {
                obj = GetAsset(bundleName, bundleName);
                if(obj == null) return (T)null;

                AssetBundle bundle = obj as AssetBundle;
                if(bundle == null) return (T)null;

                // A UIAtlas is loaded as a GameObject, and its component is then taken from that
                // object.
                if(typeof(T) == typeof(UIAtlas)) {
                    return bundle.LoadAsset<GameObject>(assetName).GetComponent<T>();
                }
                else {
                    return bundle.LoadAsset(assetName, typeof(T)) as T;
                }
            }
        }

        /// <summary>
        /// アセットバンドルを解放
        /// </summary>
        public static bool ReleaseAsset(string bundleName, string assetName){
            if(string.IsNullOrEmpty(assetName)) assetName = bundleName;
            if(ContainsAsset(bundleName, assetName) == false) return false;
            // Releasing with an empty asset name removes the bundle entry, after which
            // ContainsAssetBundle reports false for this name.
            UnityEngine.Object.Destroy( list[bundleName][assetName] );
            list[bundleName][assetName] = null;
            list[bundleName].Remove(assetName);
            return true;
        }
	
        /// <summary>
        /// アセットバンドルを解放
        /// </summary>
        public static bool ReleaseAssetBundle(string bundleName
                                              ,bool unloadAllLoadedObjects = false
                                             ){
            if(ContainsAssetBundle(bundleName) == false) return false;
			
            UnityEngine.Object obj = GetAsset(bundleName, bundleName);
            if ( obj != null )
            {
                AssetBundle bundle = obj as AssetBundle;
                if(bundle != null) {
                    // With false, objects already loaded from the bundle stay alive; the true
                    // branch below then destroys the cached ones.
                    bundle.Unload(unloadAllLoadedObjects);
                    list[ bundleName ].Remove(bundleName);
                }
            }
            if ( unloadAllLoadedObjects )
            {
                // Iterates over a copy of the keys, because assigning values while enumerating the
                // live Keys collection would invalidate the enumerator.
                foreach(string name in new List<string>(list[bundleName].Keys)){
                    if ( list[ bundleName ][ name ] != null )
                    {
                        UnityEngine.Object.Destroy( list[ bundleName ][ name ] );
                        list[ bundleName ][ name ] = null;
                    }
                }
            }
			
            list[bundleName] = null;
            // Removes the whole bundle name, so a later RegistAssetBundle starts with a fresh
            // inner dictionary.
            list.Remove(bundleName);
            return true;
        }
    }
}
