/*
 * Caches a string in PlayerPrefs: the getter loads the stored value while the cache is empty, and
 * the setter ignores null and writes and saves only when the value differs from what the getter
 * returns.
 */
using UnityEngine;

namespace Obnedor {
public class ResourceInfo {

		private const string LoadingBlackholeResourceVersionKey = "loading_blackhole_resource_version";

		private static string _LoadingBlackholeResourceVersion = string.Empty;
		public static string LoadingBlackholeResourceVersion {
			get {
				if( _LoadingBlackholeResourceVersion.Equals(string.Empty) && PlayerPrefs.HasKey (LoadingBlackholeResourceVersionKey) ) {
					_LoadingBlackholeResourceVersion = PlayerPrefs.GetString (LoadingBlackholeResourceVersionKey);
				}
				return _LoadingBlackholeResourceVersion;
			}
			set {
				if( value == null ) return;
				// Going through the getter loads the stored value first, so setting the already
				// stored value never triggers a save.
				if( !ResourceInfo.LoadingBlackholeResourceVersion.Equals (value) ) {
						_LoadingBlackholeResourceVersion = value;
					PlayerPrefs.SetString (LoadingBlackholeResourceVersionKey, _LoadingBlackholeResourceVersion);
						PlayerPrefs.Save();
				}
		}
}
}
}
