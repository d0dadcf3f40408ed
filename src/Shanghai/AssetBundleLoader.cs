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
	public class AssetBundleLoader : MonoBehaviour
	{
		private class Request
		{
			public string bundleName;
			public string path;
			public Action<bool> onLoaded;
		}

		private static readonly Queue<Request> queue = new Queue<Request>();
		private static AssetBundleLoader instance;
		private static Request current;

		public static int QueueLength
		{
			get { return instance != null ? queue.Count : 0; }
		}

		public static bool isLoading
		{
			get { return instance != null && current != null; }
		}

		public static float currentProgress { get; private set; }

		/// <summary>
		/// Queues the bundle stored at path; onLoaded receives whether it is in the holder.
		/// </summary>
		public static void Load(string bundleName, string path, Action<bool> onLoaded)
		{
			if (instance == null)
			{
				queue.Clear();
				current = null;
				GameObject go = new GameObject("AssetBundleLoader");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AssetBundleLoader>();
			}
			queue.Enqueue(new Request { bundleName = bundleName, path = path, onLoaded = onLoaded });
			if (current == null)
			{
				instance.Next();
			}
		}

		private void Next()
		{
			if (queue.Count == 0)
			{
				return;
			}
			current = queue.Dequeue();
			StartCoroutine(LoadBundle(current));
		}

		private IEnumerator LoadBundle(Request request)
		{
			currentProgress = 0f;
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
			currentProgress = 1f;
			current = null;
			if (request.onLoaded != null)
			{
				request.onLoaded(isLoaded);
			}
			if (current == null)
			{
				Next();
			}
		}
	}
}
