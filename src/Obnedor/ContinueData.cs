/*
 * Holds the state needed to resume an interrupted stage: stage, seed, timer, score, hints, undo
 * history and flags. WriteData turns the properties into a dictionary with snake_case keys,
 * serializes it with MiniJSON and writes it through SaveDataUtility to continue.dat under the
 * persistent data path. ReadData reads that file, parses it and hands the result to SetData.
 * DeleteFile removes the file so no resume state is left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Obnedor.UniLib;
using MiniJSON;
using System.IO;

namespace Obnedor
{
	public class ContinueData
	{
		public ContinueData()
		{
            this.HintList = new List<int>();
            this.UndoList = new List<List<int>>();
		}

		public int StageNum { get; set; }
		public int BossStageCount { get; set; }
		public int RandomSeed { get; set; }
		public float Timer { get; set; }
		public int Score { get; set; }
		public int SeltaroCombo { get; set; }
		public int RetryNum { get; set; }

		public List<int> HintList { get; set; }
		public int Mode { get; set; }

		public List<List<int>> UndoList { get; set; }
        public int UndoNum { get; set; }
		public string GetScoreHistory { get; set; }
		public string PrevCategory { get; set; }
		public string PrevScoreSeltaroType { get; set; }
		public bool Purchased { get; set; }
		public bool IsDeadlocked { get; set; }

		/// <summary>
		/// Every instance uses this one fixed path, so all of them read and write the same file.
		/// </summary>
		readonly string SAVE_DATA_PATH = Application.persistentDataPath + "/continue.dat";

		/// <summary>
		/// Only keys present in data are applied, and scalar properties whose key is absent keep
		/// their previous values. The hint and undo lists are emptied first and rebuilt from the
		/// data. The data argument must not be null.
		/// </summary>
		public void SetData(Dictionary<string, object> data)
		{
			this.HintList.Clear();
			// Inner undo lists are cleared before the outer list, so any other code still holding
			// one of them sees it emptied.
			foreach (var list in UndoList)
			{
				list.Clear();
			}
			this.UndoList.Clear();

            if (data.ContainsKey("stage_num"))
			{
                this.StageNum = data["stage_num"].ToInt(0);
			}
            if (data.ContainsKey("boss_stage_count"))
			{
                this.BossStageCount = data["boss_stage_count"].ToInt(0);
			}
            if (data.ContainsKey("random_seed"))
            {
                this.RandomSeed = data["random_seed"].ToInt(0);
			}
            if (data.ContainsKey("timer"))
			{
                Timer = data["timer"].ToFloat();
			}
            if (data.ContainsKey("score"))
            {
                Score = data["score"].ToInt(0);
			}
            if (data.ContainsKey("seltaro_combo"))
            {
                SeltaroCombo = data["seltaro_combo"].ToInt(0);
            }
            if (data.ContainsKey("retry_num"))
            {
                RetryNum = data["retry_num"].ToInt(0);
			}
            if (data.ContainsKey("hintList"))
            {
				var hints = ShanghaiTools.ToList<object>(data["hintList"]);
				foreach(var v in hints)
				{
                    this.HintList.Add(v.ToInt(0));
				}
			}
            if (data.ContainsKey("mode"))
            {
                this.Mode = data["mode"].ToInt(0);
            }
            if (data.ContainsKey("undoList"))
			{
				// undoList is an array of int arrays, and each element is converted with ToInt,
				// defaulting to 0.
				var undo = ShanghaiTools.ToList<List<object>>(data["undoList"]);
				foreach(var l in undo)
				{
					var list = new List<int>();
					foreach (var v in l)
					{
                        list.Add(v.ToInt(0));
					}
					UndoList.Add(list);
				}
			}
            if (data.ContainsKey("undo_num"))
            {
                this.UndoNum = data["undo_num"].ToInt(0);
            }
            if (data.ContainsKey("get_score_history"))
			{
                this.GetScoreHistory = data["get_score_history"].ToString();
            }
			if (data.ContainsKey("prev_category"))
			{
                this.PrevCategory = data["prev_category"].ToString();
			}
			if (data.ContainsKey("prev_score_seltaro_type"))
			{
                this.PrevScoreSeltaroType = data["prev_score_seltaro_type"].ToString();
			}
			if (data.ContainsKey("purchased"))
			{
                this.Purchased = data["purchased"].ToBool();
			}
			if (data.ContainsKey("is_deadlocked"))
			{
                IsDeadlocked = data["is_deadlocked"].ToBool();
			}
		}
		public void ReadData()
		{
			// A missing file raises a plain Exception, so callers must catch it to detect that
			// there is nothing to resume.
			if(File.Exists(SAVE_DATA_PATH) == false)
			{
				throw new Exception();
			}

			var text = SaveDataUtility.ReadTextFromBinaryFile(SAVE_DATA_PATH, true);
			var dic = Json.Deserialize(text) as Dictionary<string , object>;
			DeviceConsole.Log("-SH-:DataManager::ReadData json : " + text);

			SetData (dic);
		}
		public void WriteData()
		{
            Dictionary<string, object> data = new Dictionary<string, object>();

			// These keys must match the ones SetData reads, or a round trip silently drops the
			// value.
			data.Add ("stage_num" , this.StageNum);
			data.Add ("boss_stage_count" , this.BossStageCount);
			data.Add ("random_seed" , this.RandomSeed);
			data.Add ("timer" , this.Timer);
			data.Add ("score" , this.Score);
			data.Add ("seltaro_combo" , this.SeltaroCombo);
			data.Add ("retry_num" , this.RetryNum);
			// The lists are stored directly, and MiniJSON writes them as arrays.
			data.Add ("hintList" , this.HintList);
			data.Add ("mode" , this.Mode);
            data.Add ("undoList" , this.UndoList);
			data.Add ("undo_num", this.UndoNum);

			data.Add ("get_score_history" , this.GetScoreHistory);
			data.Add ("prev_category" , this.PrevCategory);
			data.Add ("prev_score_seltaro_type" , this.PrevScoreSeltaroType);
			data.Add ("purchased" , this.Purchased);
			data.Add ("is_deadlocked" , this.IsDeadlocked);

			var text = Json.Serialize (data);
			SaveDataUtility.WriteBytesFromText(SAVE_DATA_PATH , text, SaveDataInfo.DEFAULT_VERSION, true);
			DeviceConsole.Log("-SH-:ContinueData::WriteData json : " + text);
		}

		public void DeleteFile()
		{
			// Deletion is skipped when the file does not exist.
			if(File.Exists(SAVE_DATA_PATH))
			{
				File.Delete(SAVE_DATA_PATH);
			}
		}
	}
}
