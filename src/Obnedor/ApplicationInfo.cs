using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// Versions of the app and of its downloadable resources.
	/// </summary>
	public class ApplicationInfo
	{
		private const string BuildVersion = "4.0.6";

		/// <summary>
		/// The version of this build.
		/// </summary>
		public static string AppVersion
		{
			get { return BuildVersion; }
		}

		private const string LoadingResourceVersionKey = "loading_resource_version";

		private static string _LoadingResourceVersion = string.Empty;

		/// <summary>
		/// The latest resource version the server announced in this run.
		/// </summary>
		public static string ResourceVersion { get; set; }

		/// <summary>
		/// The resource version whose files were last loaded onto the device, kept in
		/// PlayerPrefs; empty when none were.
		/// </summary>
		public static string LoadingResourceVersion
		{
			get
			{
				if (_LoadingResourceVersion.Equals(string.Empty) && PlayerPrefs.HasKey(LoadingResourceVersionKey))
				{
					_LoadingResourceVersion = PlayerPrefs.GetString(LoadingResourceVersionKey);
				}
				return _LoadingResourceVersion;
			}
			set
			{
				if (value == null)
				{
					return;
				}
				if (!LoadingResourceVersion.Equals(value))
				{
					_LoadingResourceVersion = value;
					PlayerPrefs.SetString(LoadingResourceVersionKey, _LoadingResourceVersion);
					PlayerPrefs.Save();
				}
			}
		}
	}
}
