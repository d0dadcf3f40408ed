using System;
using System.IO;
using System.Reflection;
using Obnedor;
using UnityEngine;

namespace Shanghai.Tests
{
	// A fresh engine world with its own empty data folder (PlayerPrefs, persistentDataPath).
	static class TestWorld
	{
		public static string Start()
		{
			var dir = Directory.CreateTempSubdirectory("shanghai-test-").FullName;
			Environment.SetEnvironmentVariable("SHANGHAI_DATA_DIR", dir);
			Player.Reset();
			FreshOptions();
			return dir;
		}

		// The app's options belong to the device: a new data folder reads them afresh.
		public static void FreshOptions()
		{
			typeof(OptionManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
	}
}
