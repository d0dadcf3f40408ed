/*
 * SaveDataBase is an empty base class. SaveDataInfo lists the save files, each as a DataInfo
 * holding the version expected for that file and its path suffix. Load has SaveDataUtility read
 * them one after another, passing DataManager.IsSaveDataJamming with every call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Obnedor.UniLib;
using MiniJSON;

namespace Obnedor
{
	public class SaveDataBase
	{
		public SaveDataBase()
		{
		}
	}

	public class SaveDataInfo
	{
		public const int DEFAULT_VERSION = 0x1000000;
		public SaveDataInfo()
		{
			// The continue files expect twice DEFAULT_VERSION, which is 0x2000000, while the seed
			// and play data files expect DEFAULT_VERSION itself.
			ContinueConstellation = new DataInfo(0x1000000 * 2, "/continue.dat");
			ContinueConstellationHard = new DataInfo(0x1000000 * 2, "/continue_hard.dat");
			ContinueBlackhole = new DataInfo(0x1000000 * 2, "/continue_bh.dat");
            ContinueSpeed = new DataInfo(0x1000000 * 2, "/continue_speed.dat");
			ContinueSurvival = new DataInfo(0x1000000 * 2, "/continue_survival.dat");
			SeedData = new DataInfo(SaveDataInfo.DEFAULT_VERSION, "/seed_data.dat");
			PlayData = new DataInfo(SaveDataInfo.DEFAULT_VERSION, "/play_data.dat");
		}

		public DataInfo ContinueConstellation { get; private set; }
		public DataInfo ContinueConstellationHard { get; private set; }
		public DataInfo ContinueBlackhole { get; private set; }
        public DataInfo ContinueSpeed { get; private set; }
		public DataInfo ContinueSurvival { get; private set; }
		public DataInfo SeedData { get; private set; }
		public DataInfo PlayData { get; private set; }

		public class DataInfo
		{
			/// <summary>
			/// Nothing in this class fills Data, so it stays null until other code assigns it.
			/// </summary>
			public Dictionary<string, object> Data;
			public DataInfo(int current, string path)
			{
				this.CurrentVersion = current;
				this.Path = path;
			}
			public int CurrentVersion { get; private set; }
			/// <summary>
			/// Stays 0 until SetLoadedVersion is called.
			/// </summary>
			public int LoadedVersion { get; private set; }

			/// <summary>
			/// Path is a suffix beginning with a slash, such as /continue.dat, not a full path.
			/// </summary>
			public string Path { get; private set; }

			public void SetLoadedVersion(int version)
			{
				this.LoadedVersion = version;
			}
		}

		public void Load()
		{
			SaveDataUtility.ReadAndSetSaveDataInfo(ContinueConstellation, DataManager.IsSaveDataJamming);
			SaveDataUtility.ReadAndSetSaveDataInfo(ContinueConstellationHard, DataManager.IsSaveDataJamming);
			SaveDataUtility.ReadAndSetSaveDataInfo(ContinueBlackhole, DataManager.IsSaveDataJamming);
			SaveDataUtility.ReadAndSetSaveDataInfo(ContinueSpeed, DataManager.IsSaveDataJamming);
			SaveDataUtility.ReadAndSetSaveDataInfo(ContinueSurvival, DataManager.IsSaveDataJamming);
			SaveDataUtility.ReadAndSetSaveDataInfo(SeedData, DataManager.IsSaveDataJamming);
			SaveDataUtility.ReadAndSetSaveDataInfo(PlayData, DataManager.IsSaveDataJamming);
		}
	}
}
