using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Shanghai.Tests
{
	/// <summary>
	/// Test helper: starts the game-server stand-in in-process on a free loopback port, points the
	/// client's SHANGHAI_SERVER_URL at it and gives the engine a temporary SHANGHAI_DATA_DIR (one
	/// device, so one player). NewDevice switches to another empty data folder, that is another player.
	/// </summary>
	public sealed class ServerScope : IDisposable
	{
		public readonly GameServer.Server Server;
		public string DataDir { get; private set; }
		readonly List<string> dirs = new List<string>();

		public ServerScope()
		{
			Server = new GameServer.Server(GameServer.Server.FreePort());
			Server.Start();
			Environment.SetEnvironmentVariable("SHANGHAI_SERVER_URL", "http://127.0.0.1:" + Server.Port + "/");
			NewDevice();
		}

		public void NewDevice()
		{
			DataDir = Path.Combine(Path.GetTempPath(), "shanghai-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataDir);
			dirs.Add(DataDir);
			Environment.SetEnvironmentVariable("SHANGHAI_DATA_DIR", DataDir);
			Player.Reset();
			ForgetOptions();
		}

		// The game's options are a plain static singleton that keeps the data folder of its first
		// use: a new device starts without one. The event statuses are static too, and a new
		// device has none.
		internal static void ForgetOptions()
		{
			typeof(Obnedor.OptionManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			Obnedor.Event2Status.infinity = null;
			Obnedor.Event2Status.survival = null;
			Obnedor.Event2Status.timeAttack.Clear();
		}

		// Boots the game's persistent manager from its resources (Lib/CommonManager, the popup,
		// fade and clock roots, the optional managers), as the first scene's first use does, and
		// runs a frame so that their Start has run.
		public CommonManager BootCommonManager()
		{
			CommonManager manager = CommonManager.GetInstance();
			Player.RunFrame(1f / 30f);
			return manager;
		}

		public void Dispose()
		{
			Server.Dispose();
			Environment.SetEnvironmentVariable("SHANGHAI_SERVER_URL", null);
			Environment.SetEnvironmentVariable("SHANGHAI_DATA_DIR", null);
			Player.Reset();
			ForgetOptions();
			foreach (string dir in dirs) Directory.Delete(dir, true);
		}
	}
}
