using System;
using System.IO;
using UnityEngine;
using Obnedor;

namespace Shanghai
{
	/// <summary>
	/// Downloadable resources: asset bundles listed by the server's resource list, kept on the
	/// device under persistentDataPath/AssetBundles and loaded from there. A load returns false,
	/// and never calls back, when the bundle can't be had (not on the device and not to be
	/// downloaded); once it returned true, the callback comes on a later frame with the asset,
	/// or with null when the download or the bundle failed.
	/// </summary>
	public static class ResourceManager
	{
		private const string BundleExtension = ".unity3d";
		private const string StoreFolder = "AssetBundles";

		/// <summary>
		/// When set, a listed bundle that is not on the device is downloaded and kept when it is
		/// first loaded; otherwise only bundles already on the device (see DownloadAllFiles) load.
		/// </summary>
		public static bool assetBundleAutoCaching = true;

		private static ResourceList resourceList;
		private static bool isUpdatingList = false;
		private static int downloadCount = 0;
		private static bool isDownloadFailed = false;
		private static Action downloadSuccess;
		private static Action downloadFailure;

		public static bool isValidityList
		{
			get { return resourceList != null; }
		}

		public static bool isDownloading { get; private set; }

		public static ResourceList GetResourceList()
		{
			return resourceList;
		}

		/// <summary>
		/// The file name of a bundle: lower case, as bundle names are, with the ".unity3d"
		/// extension, e.g. "Blackhole_Map" gives "blackhole_map.unity3d".
		/// </summary>
		public static string NormalizeBundleName(string name)
		{
			string normalized = name.ToLowerInvariant();
			if (!normalized.EndsWith(BundleExtension))
			{
				normalized += BundleExtension;
			}
			return normalized;
		}

		public static bool LoadTexture(string bundleName, string assetName, Action<Texture> onLoaded)
		{
			return Load(bundleName, assetName, onLoaded);
		}

		public static bool LoadUIAtlas(string bundleName, string atlasName, Action<UIAtlas> onLoaded)
		{
			return Load(bundleName, atlasName, onLoaded);
		}

		public static bool LoadText(string bundleName, string assetName, Action<TextAsset> onLoaded)
		{
			return Load(bundleName, assetName, onLoaded);
		}

		/// <summary>
		/// Fetches the resource list from the server unless one is held (isForce fetches anyway).
		/// Returns false, without calling back, while a fetch is under way; otherwise onFinished
		/// receives whether a list is held.
		/// </summary>
		public static bool UpdateResourceList(Action<bool> onFinished, bool isForce)
		{
			if (isUpdatingList)
			{
				return false;
			}
			if (isValidityList && !isForce)
			{
				if (onFinished != null)
				{
					onFinished(true);
				}
				return true;
			}
			isUpdatingList = true;
			CommunicationUtil.ResourceList(result =>
			{
				isUpdatingList = false;
				try
				{
					resourceList = new ResourceList(result);
				}
				catch (Exception e)
				{
					DeviceConsole.Log("-SH-:Shanghai.ResourceManager::UpdateResourceList " + e.Message);
				}
				if (onFinished != null)
				{
					onFinished(isValidityList);
				}
			});
			return true;
		}

		/// <summary>
		/// Downloads every listed file, fetching the list first if none is held; files already on
		/// the device are kept unless isOverwrite. onSuccess or onFailure runs when all are done.
		/// </summary>
		public static void DownloadAllFiles(Action onSuccess, Action onFailure, bool isOverwrite)
		{
			if (isDownloading)
			{
				return;
			}
			isDownloading = true;
			downloadSuccess = onSuccess;
			downloadFailure = onFailure;
			bool isStarted = UpdateResourceList(isListed =>
			{
				if (!isDownloading)
				{
					return;
				}
				if (isListed)
				{
					QueueAllFiles(isOverwrite);
				}
				else
				{
					FinishDownload(false);
				}
			}, false);
			if (!isStarted)
			{
				FinishDownload(false);
			}
		}

		/// <summary>
		/// Stops downloading all files; with isSilent neither callback runs, otherwise onFailure
		/// does.
		/// </summary>
		public static void CancelDonwloadAllFiles(bool isSilent)
		{
			if (!isDownloading)
			{
				return;
			}
			FileDownLoader.Cancel();
			if (isSilent)
			{
				downloadSuccess = null;
				downloadFailure = null;
			}
			FinishDownload(false);
		}

		/// <summary>
		/// Deletes every downloaded file. Fails while downloading or when the files can't be
		/// deleted.
		/// </summary>
		public static bool DeleteAllFile()
		{
			if (isDownloading)
			{
				return false;
			}
			try
			{
				string folder = StorePath(string.Empty);
				if (Directory.Exists(folder))
				{
					Directory.Delete(folder, true);
				}
				return true;
			}
			catch (IOException e)
			{
				DeviceConsole.Log("-SH-:Shanghai.ResourceManager::DeleteAllFile " + e.Message);
			}
			catch (UnauthorizedAccessException e)
			{
				DeviceConsole.Log("-SH-:Shanghai.ResourceManager::DeleteAllFile " + e.Message);
			}
			return false;
		}

		private static bool Load<T>(string bundleName, string assetName, Action<T> onLoaded) where T : UnityEngine.Object
		{
			string path = StorePath(bundleName);
			bool isOnDevice = AssetBundleHolder.ContainsAssetBundle(bundleName) || File.Exists(path) || FileDownLoader.IsQueued(path);
			if (!isOnDevice)
			{
				if (!assetBundleAutoCaching || !IsListed(bundleName))
				{
					return false;
				}
				FileDownLoader.Download(Url(bundleName), path, null);
			}
			AssetBundleLoader.Load(bundleName, path, isLoaded =>
			{
				T asset = isLoaded ? AssetBundleHolder.GetAsset<T>(bundleName, assetName) : null;
				if (onLoaded != null)
				{
					onLoaded(asset);
				}
			});
			return true;
		}

		private static void QueueAllFiles(bool isOverwrite)
		{
			downloadCount = 0;
			isDownloadFailed = false;
			foreach (string file in resourceList.LatestResource)
			{
				string path = StorePath(file);
				if (!isOverwrite && File.Exists(path))
				{
					continue;
				}
				downloadCount++;
				FileDownLoader.Download(Url(file), path, isSaved =>
				{
					if (!isSaved)
					{
						isDownloadFailed = true;
					}
					downloadCount--;
					if (downloadCount == 0 && isDownloading)
					{
						FinishDownload(!isDownloadFailed);
					}
				});
			}
			if (downloadCount == 0)
			{
				FinishDownload(true);
			}
		}

		private static void FinishDownload(bool isSuccess)
		{
			isDownloading = false;
			Action callback = isSuccess ? downloadSuccess : downloadFailure;
			downloadSuccess = null;
			downloadFailure = null;
			if (callback != null)
			{
				callback();
			}
		}

		private static bool IsListed(string file)
		{
			return isValidityList && resourceList.LatestResource.Exists(item => string.Equals(item, file, StringComparison.OrdinalIgnoreCase));
		}

		private static string Url(string file)
		{
			return resourceList.LatestResourceRoot.TrimEnd('/') + "/" + file;
		}

		private static string StorePath(string file)
		{
			return Path.Combine(Path.Combine(Application.persistentDataPath, StoreFolder), file);
		}
	}
}
