using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Shanghai
{
	/// <summary>
	/// Loads asset bundles from their files on the device one at a time, in the order asked, into
	/// the AssetBundleHolder. A bundle whose file is still being downloaded is waited for.
	/// QueueLength counts the bundles still waiting, not the one loading.
	/// </summary>
	public class AssetBundleLoader : SerialLoader<AssetBundleLoader, AssetBundleLoader.Request>
	{
		public class Request
		{
			public string bundleName;
			public string path;
			public Action<bool> onLoaded;
		}

		/// <summary>
		/// Queues the bundle stored at path; onLoaded receives whether it is in the holder.
		/// </summary>
		public static void Load(string bundleName, string path, Action<bool> onLoaded)
		{
			Enqueue(new Request { bundleName = bundleName, path = path, onLoaded = onLoaded });
		}

		protected override IEnumerator Run(Request request)
		{
			// Answers always come on a later frame, as a load from storage would.
			do
			{
				yield return null;
			}
			while (FileDownLoader.IsQueued(request.path));

			bool isLoaded = Obnedor.AssetBundleHolder.ContainsAssetBundle(request.bundleName);
			if (!isLoaded && File.Exists(request.path))
			{
				using (WWW www = new WWW(new Uri(request.path).AbsoluteUri))
				{
					while (!www.isDone)
					{
						currentProgress = www.progress;
						yield return null;
					}
					if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
					{
						isLoaded = Obnedor.AssetBundleHolder.RegistAssetBundle(www.assetBundle, request.bundleName, null);
					}
				}
			}
			Finish(request.onLoaded, isLoaded);
		}
	}
}
