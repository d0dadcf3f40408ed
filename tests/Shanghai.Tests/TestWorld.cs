using System;
using System.IO;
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
			return dir;
		}
	}
}
