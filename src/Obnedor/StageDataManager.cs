using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ShanghaiLib;

namespace Obnedor
{
	/// <summary>
	/// ステージデータの管理: the stage tables of every area (normal and hard, stages and boss rounds)
	/// and of time attack, loaded from Resources "Param/", with the player's progress on them taken
	/// from the server's stage_info and from clears.
	/// </summary>
	public class StageDataManager
	{
		private const string HARD_KEY_SUFFIX = "_hard";
		/// <summary>旧版から引き継いだステージ数ごとにもらえるクリスタル(5ステージで1個)</summary>
		private const int MIGRATION_STAGES_PER_CRYSTAL = 5;

		private DataManager dataManager;
		private ShanghaiStatus status;

		private StageDataManager(DataManager dataManager, ShanghaiStatus status)
		{
			this.dataManager = dataManager;
			this.status = status;
		}

		public static StageDataManager MakeManager(DataManager dataManager, ShanghaiStatus status)
		{
			return new StageDataManager(dataManager, status);
		}

		/// <summary>
		/// ステージテーブル: keyed by GetZodiacStageDataKey, and the time attack maps by their names.
		/// </summary>
		public Dictionary<string, StageData> StageDatas { get; private set; }

		/// <summary>遊んでいるエリアで次に挑戦するステージ(-1は全ステージクリア)</summary>
		public int CurrentStage { get; private set; }
		public int CurrentHardStage { get; private set; }

		/// <summary>CommonManager.IsHard reads the same pref.</summary>
		private bool IsHard
		{
			get { return PlayerPrefsManager.IsHardMode(); }
		}

		/// <summary>
		/// 全テーブルを読み込み直す(進行状況はなし)
		/// </summary>
		public void InitStageData()
		{
			StageDatas = new Dictionary<string, StageData>();

			foreach (SELECTED_AREA area in dataManager.dataName.Keys)
			{
				foreach (bool isHard in new bool[] { false, true })
				{
					LoadTable(GetZodiacStageDataKey(isHard, false, area), dataManager.dataName[area]);
					LoadTable(GetZodiacStageDataKey(isHard, true, area), dataManager.dataNameBoss[area]);

					// The row after the area's last stage is the way to the next area.
					StageData stageData;
					if (StageDatas.TryGetValue(GetZodiacStageDataKey(isHard, false, area), out stageData))
					{
						int maxStage = StageDataUtil.GetMaxStageCount(area);
						foreach (var column in stageData.StageList)
						{
							column.isLock = column.StageNum > maxStage;
						}
					}
				}
			}

			foreach (string name in dataManager.dataNameSpeedSH)
			{
				LoadTable(name, name);
			}

			UpdateCurrentStage();
		}

		private void LoadTable(string key, string name)
		{
			TextAsset table = Resources.Load<TextAsset>(DataManager.StageDataScriptableObjectRootPath + name);
			if (table == null)
			{
				Debug.LogError("StageDataManager: no stage table " + name);
				return;
			}
			StageDatas[key] = new StageData(table);
		}

		/// <summary>
		/// ステージ削除後の初期化
		/// </summary>
		public void InitStagaDataForStageDelete()
		{
			InitStageData();
		}

		/// <summary>
		/// 引き継ぎ後の初期化
		/// </summary>
		public void InitStageDataForHandOver()
		{
			InitStageData();
		}

		/// <summary>
		/// ステージデータのキー: the table name of the area ("AreaDataN" or "BossDataN"), with "_hard" for
		/// hard mode. An area without tables gives an empty key.
		/// </summary>
		public string GetZodiacStageDataKey(bool isHard, bool isBoss, SELECTED_AREA area)
		{
			var names = isBoss ? dataManager.dataNameBoss : dataManager.dataName;
			string name;
			if (!names.TryGetValue(area, out name))
			{
				return string.Empty;
			}
			return isHard ? name + HARD_KEY_SUFFIX : name;
		}

		private List<StageDataColumn> GetStageList(bool isHard, bool isBoss, SELECTED_AREA area)
		{
			StageData stageData;
			if (StageDatas.TryGetValue(GetZodiacStageDataKey(isHard, isBoss, area), out stageData))
			{
				return stageData.StageList;
			}
			return new List<StageDataColumn>();
		}

		private SELECTED_AREA GetCurrentArea(bool isHard)
		{
			return isHard ? status.CurrentAreaHard : status.CurrentArea;
		}

		/// <summary>
		/// 遊んでいるエリアのステージ(isBossならボスのラウンド)の一覧
		/// </summary>
		public List<StageDataColumn> GetCurrentZodiacStageDataList(bool isBoss)
		{
			bool isHard = IsHard;
			return GetStageList(isHard, isBoss, GetCurrentArea(isHard));
		}

		/// <summary>
		/// 遊んでいるエリアのボスステージの最初のラウンド(ボスでなければnull)
		/// </summary>
		public StageDataColumn GetCurrentFirstBossStageData(int stage)
		{
			return GetCurrentZodiacStageDataList(true).Find(column => column.StageNum == stage);
		}

		/// <summary>
		/// タイムアタックのステージ
		/// </summary>
		/// <param name="tilesNum">マップ(0～2)、または牌数(72, 108, 144)</param>
		/// <param name="stageIndex">ステージ番号(日付 - 1)</param>
		public StageDataColumn GetSpeedSHStageData(int tilesNum, int stageIndex)
		{
			int map = tilesNum;
			if (map >= dataManager.dataNameSpeedSH.Length)
			{
				map = Array.IndexOf(Consts.EVENT_TIME_ATTACK_TILES_NUM, tilesNum);
			}

			StageData stageData;
			if (map < 0 || !StageDatas.TryGetValue(dataManager.dataNameSpeedSH[map], out stageData))
			{
				return null;
			}
			if (stageIndex < 0 || stageIndex >= stageData.StageList.Count)
			{
				return null;
			}
			return stageData.StageList[stageIndex];
		}

		#region 進行状況
		/// <summary>
		/// 遊んでいるエリアの次に挑戦するステージを CurrentStage に入れ、各ステージの isCurrent に記録する
		/// </summary>
		public void UpdateCurrentStage()
		{
			CurrentStage = UpdateCurrentStage(false, status.CurrentArea);
			CurrentHardStage = UpdateCurrentStage(true, status.CurrentAreaHard);
		}

		private int UpdateCurrentStage(bool isHard, SELECTED_AREA area)
		{
			List<StageDataColumn> list = GetStageList(isHard, false, area);
			if (list.Count == 0)
			{
				return 0;
			}

			// The first stage not cleared; -1 when every stage is.
			int current = -1;
			foreach (var column in list)
			{
				column.isCurrent = false;
				if (current == -1 && !column.isLock && !column.isCleared)
				{
					current = column.StageNum;
					column.isCurrent = true;
				}
			}
			foreach (var column in GetStageList(isHard, true, area))
			{
				column.isCurrent = column.StageNum == current;
			}
			return current;
		}

		/// <summary>
		/// サーバのステージ情報をそのエリアのステージに反映する (normal and hard, stages and boss rounds).
		/// Returns true when a stage's clear, score or purchase changed.
		/// </summary>
		public bool UpdateZodiacStageInfo(StageInfo stageInfo)
		{
			if (stageInfo.Area < 1 || stageInfo.Area > dataManager.dataName.Count)
			{
				return false;
			}

			// The server numbers areas from 1, one above the constellation index.
			SELECTED_AREA area = (SELECTED_AREA)(1 << (stageInfo.Area - 1));
			bool changed = false;

			foreach (bool isHard in new bool[] { false, true })
			{
				foreach (bool isBoss in new bool[] { false, true })
				{
					foreach (var column in GetStageList(isHard, isBoss, area))
					{
						if (column.isLock)
						{
							continue;
						}

						// The server lists stages from 1 up to the last it has a record of.
						int index = column.StageNum - 1;
						StageInfo.StageData info = index < stageInfo.StageDataList.Count ? stageInfo.StageDataList[index] : new StageInfo.StageData();
						int score = isHard ? info.scoreHard : info.score;
						bool isCleared = score > 0;
						int rank = isCleared ? ShLib.CheckRank(ShanghaiManager.getSeltaroNumFromDatFile(column.DatFile.bytes), score) : 0;

						if (column.isCleared != isCleared || column.bestScore != score || column.purchased != info.purchased)
						{
							changed = true;
						}
						column.isCleared = isCleared;
						column.bestScore = score;
						column.ClearedRank = rank;
						column.purchased = info.purchased;
					}
				}
			}

			UpdateCurrentStage();
			return changed;
		}

		/// <summary>
		/// ステージクリアを遊んでいるエリアのステージに記録する. Clearing the area's last stage raises
		/// AreaClearFlg, and in the last area AllAreaClearFlg.
		/// </summary>
		public void WriteStageClear(int stage, int score, int rank)
		{
			bool isHard = IsHard;
			SELECTED_AREA area = GetCurrentArea(isHard);
			UpdateCurrentStage();
			bool wasAreaClear = (isHard ? CurrentHardStage : CurrentStage) == -1;

			foreach (bool isBoss in new bool[] { false, true })
			{
				foreach (var column in GetStageList(isHard, isBoss, area))
				{
					if (column.StageNum == stage)
					{
						column.isCleared = true;
						column.bestScore = Mathf.Max(column.bestScore, score);
						column.ClearedRank = Mathf.Max(column.ClearedRank, rank);
					}
				}
			}

			UpdateCurrentStage();
			UpdateMaxStage();

			if (!wasAreaClear && (isHard ? CurrentHardStage : CurrentStage) == -1)
			{
				status.AreaClearFlg = true;
				if (area == StageDataUtil.GetLatestArea())
				{
					status.AllAreaClearFlg = true;
				}
			}
		}

		/// <summary>
		/// 遊んでいるエリアのクリア状況で最大エリア・ステージを進める (they never go back).
		/// </summary>
		public void UpdateMaxStage()
		{
			int maxArea = status.MaxArea;
			int maxStage = status.MaxStage;
			RaiseMaxStage(false, ref maxArea, ref maxStage);
			status.MaxArea = maxArea;
			status.MaxStage = maxStage;

			maxArea = status.MaxAreaHard;
			maxStage = status.MaxStageHard;
			RaiseMaxStage(true, ref maxArea, ref maxStage);
			status.MaxAreaHard = maxArea;
			status.MaxStageHard = maxStage;
		}

		private void RaiseMaxStage(bool isHard, ref int maxArea, ref int maxStage)
		{
			SELECTED_AREA area = GetCurrentArea(isHard);
			int areaNo = StageDataUtil.GetConstellationIndex(area) + 1;

			int cleared = 0;
			foreach (var column in GetStageList(isHard, false, area))
			{
				if (column.isCleared)
				{
					cleared = Mathf.Max(cleared, column.StageNum);
				}
			}

			if (cleared > 0 && (areaNo > maxArea || (areaNo == maxArea && cleared > maxStage)))
			{
				maxArea = areaNo;
				maxStage = cleared;
			}
		}
		#endregion

		#region 通信
		/// <summary>
		/// エリアのステージ情報をサーバから取得して反映する. When the server lacks records of stages
		/// the player has passed (see FillNormalStage, FillHardStage), they are filled in and
		/// onFill is called instead of onSuccess, for the caller to fetch again.
		/// </summary>
		public void SendGetStageInfo(SELECTED_AREA area, Action onSuccess, Action onFill)
		{
			int areaNo = StageDataUtil.GetConstellationIndex(area) + 1;
			var param = CommunicationUtil.CreateParam(new Dictionary<string, object>
			{
				{ "area", areaNo }
			});

			CommunicationUtil.StageInfo((MFRequestData result) =>
			{
				StageInfo stageInfo = null;
				try
				{
					stageInfo = new StageInfo(result);
				}
				catch (Exception e)
				{
					DeviceConsole.Log("-SH-:Exception " + e);
					PopupUtil.CommunicationError(result, true, () => SendGetStageInfo(area, onSuccess, onFill), string.Empty);
					return;
				}

				UpdateZodiacStageInfo(stageInfo);
				dataManager.StartCoroutine(FillStageInfo(stageInfo, onSuccess, onFill));
			}, "get", param);
		}

		private IEnumerator FillStageInfo(StageInfo stageInfo, Action onSuccess, Action onFill)
		{
			bool isFill = false;

			// Only areas the player has reached can lack records.
			if (stageInfo.Area <= status.MaxArea)
			{
				yield return RunFill(GetFill<FillNormalStage>(), stageInfo, status.MaxArea, isUpdate => isFill |= isUpdate);
			}
			if (stageInfo.Area <= status.MaxAreaHard)
			{
				yield return RunFill(GetFill<FillHardStage>(), stageInfo, status.MaxAreaHard, isUpdate => isFill |= isUpdate);
			}

			if (isFill)
			{
				if (onFill != null) onFill();
			}
			else
			{
				if (onSuccess != null) onSuccess();
			}
		}

		private Coroutine RunFill(FillStageBase fill, StageInfo stageInfo, int maxArea, Action<bool> callback)
		{
			return fill.StartCoroutine(fill.Execute(stageInfo, stageInfo.Area, maxArea, callback));
		}

		private T GetFill<T>() where T : FillStageBase
		{
			T fill = dataManager.GetComponent<T>();
			if (fill == null)
			{
				fill = dataManager.gameObject.AddComponent<T>();
			}
			return fill;
		}

		/// <summary>
		/// 旧版のセーブデータを引き継ぐ: the stages played in the old version (the first area) are sent as
		/// cleared with their old scores, and a crystal for every five of them is added. Then
		/// callback(stages, crystals).
		/// </summary>
		public void ExistingMigrationData(Action<int, int> callback)
		{
			SaveDataVer1 save = new SaveDataVer1();
			int maxStage = Mathf.Min(save.GetCurrentStage(), StageDataUtil.GetMaxStageCount(SELECTED_AREA.MOUSE));
			dataManager.StartCoroutine(MigrateData(save, maxStage, callback));
		}

		private IEnumerator MigrateData(SaveDataVer1 save, int maxStage, Action<int, int> callback)
		{
			Indicator.Show();

			for (int stage = 1; stage <= maxStage; stage++)
			{
				bool isFinish = false;
				SendMigrationStage(stage, Mathf.Max(save.StageDatas[stage - 1].score, 1), () => isFinish = true);
				while (!isFinish)
				{
					yield return null;
				}
			}

			int crystals = maxStage / MIGRATION_STAGES_PER_CRYSTAL;
			if (crystals > 0)
			{
				bool isFinish = false;
				SendMigrationCrystal(status.CrystalCnt + crystals, () => isFinish = true);
				while (!isFinish)
				{
					yield return null;
				}
			}

			// The area's stage info is fetched again before the stage select shows it.
			status.StageDataSync = false;
			Indicator.Stop();

			if (callback != null)
			{
				callback(maxStage, crystals);
			}
		}

		/// <summary>
		/// 最初のエリアのステージをクリア済みとして送る(エラーなら送り直す)
		/// </summary>
		private void SendMigrationStage(int stage, int score, Action onFinish)
		{
			var param = new Dictionary<string, object>
			{
				{ "area", 1 },
				{ "stage", stage },
				{ "score", score },
				{ "freeplay", 0 }
			};
			CommunicationUtil.StageInfo((MFRequestData result) =>
			{
				try
				{
					new StageInfo(result);
					onFinish();
				}
				catch (Exception e)
				{
					DeviceConsole.Log("-SH-:Exception " + e);
					PopupUtil.CommunicationError(result, true, () => SendMigrationStage(stage, score, onFinish), string.Empty);
				}
			}, "set", CommunicationUtil.CreateParam(param));
		}

		/// <summary>
		/// 無料クリスタルを crystalTotal 個にする(エラーなら送り直す)
		/// </summary>
		private void SendMigrationCrystal(int crystalTotal, Action onFinish)
		{
			var param = new Dictionary<string, object>
			{
				{ "crystal_free", crystalTotal }
			};
			CommunicationUtil.MainStatus((MFRequestData result) =>
			{
				try
				{
					status.SetMainStatus(new MainStatus(result));
					onFinish();
				}
				catch (Exception e)
				{
					DeviceConsole.Log("-SH-:Exception " + e);
					PopupUtil.CommunicationError(result, true, () => SendMigrationCrystal(crystalTotal, onFinish), string.Empty);
				}
			}, CommunicationUtil.CreateParam(param));
		}
		#endregion
	}
}
