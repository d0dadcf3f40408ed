// Stand-in for Unity's Application, Screen, SystemInfo, Handheld and AndroidJNI: what the game
// reads of the player and the device it runs on.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;

		public static bool isPlaying { get { return true; } }

		public static bool isEditor { get { return false; } }

		// What runs is a standalone player on this machine.
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		// Unity's default bundle version.
		public static string version { get { return "1.0"; } }

		public static string persistentDataPath { get { return DataFolder.Path; } }

		// The player's data folder: beside the game assembly.
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "ja": return SystemLanguage.Japanese;
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "ko": return SystemLanguage.Korean;
					case "zh": return SystemLanguage.Chinese;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		// No browser here: the address is recorded in Player.openedURLs.
		public static void OpenURL(string url) { Player.openedURLs.Add(url); }

		// Nothing is drawn, so there is no screen to capture.
		public static void CaptureScreenshot(string filename) { }

		// Sends OnApplicationQuit, saves PlayerPrefs and tells the host to stop (Player.quitRequested).
		public static void Quit()
		{
			if (Player.quitRequested) return;
			Player.quitRequested = true;
			Player.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}

	public enum RuntimePlatform
	{
		Android = 11,
		LinuxPlayer = 13,
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Japanese = 22,
		Korean = 23,
		Unknown = 42,
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static bool fullScreen { get; set; } = true;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	// The device's busy indicator: only its state is kept.
	public static class Handheld
	{
		internal static AndroidActivityIndicatorStyle indicatorStyle = AndroidActivityIndicatorStyle.DontShow;
		internal static bool indicatorShown;

		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { indicatorStyle = style; }
		public static void StartActivityIndicator() { indicatorShown = true; }
		public static void StopActivityIndicator() { indicatorShown = false; }
	}

	// No Java VM here: attaching the thread succeeds at once (JNI_OK).
	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
