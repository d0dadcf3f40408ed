/*
 * Reads and writes the savedata.dat layout: 105 stage records of score and clear flag, a total
 * score, bgm and se values, and numbered payment unlock flags. The constructor tries ReadData at
 * once and ignores any exception. GetCurrentStage counts the leading stages whose score is not -1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Obnedor.UniLib;
using MiniJSON;

namespace Obnedor
{
	public class SaveDataVer1 : SaveDataBase
	{
		const int MAX_STAGE_COUNT = 105;
		readonly string SAVE_DATA_PATH = Application.persistentDataPath + "/savedata.dat";

		public SaveDataVer1()
		{
			StageDatas = new List<StageData>();
			Payments = new List<bool>();
			try
			{
				// SetData appends as it goes, so a failure part way through can leave a partial
				// list rather than an empty one.
				ReadData();
			}
			catch(Exception)
			{
			}
		}

		public class StageData
		{
			public int score;
			public bool clear;

			public StageData(){}
		}

		public List<StageData> StageDatas { get; private set; }
		public int TotalScore { get; private set; }
		public int Bgm { get; private set; }
		public int Se { get; private set; }
		public List<bool> Payments { get; private set; }

		public void SetData(Dictionary<string, object> data)
		{
            var dic = data["stage_data"].ToSimpleDictionary();
			for(int t = 1 ; t <= MAX_STAGE_COUNT ; t++)
            {
                // Entries are appended without clearing, so every SetData call adds another 105
                // records.
                StageDatas.Add(new StageData
                {
                    score = dic["stagescore" + t].ToInt(0),
                    clear = dic["stageclear" + t].ToBool(),
                });
			}

            TotalScore = data["total_score"].ToInt(0);
            Bgm = data["bgm"].ToInt(0);
            Se = data["se"].ToInt(0);

            var paydic = ObnedorTools.ToSimpleDictionary(data["payment"]);
			// The loop runs up to the payment entry count and needs keys numbered 1 to that count,
			// with the number padded to three digits, so 7 becomes 007.
			for(int t = 1 ; t <= paydic.Count ; t++)
			{
				string key = string.Format("unlock_jp.co.obtazo.shanghai.stage{0:D3}" , t);
                Payments.Add(paydic[key].ToBool());
			}
		}
		public void ReadData()
		{
			if(File.Exists(SAVE_DATA_PATH) == false)
			{
				// With no file, the object keeps its empty lists and zero values.
				return;
			}

			var text = SaveDataUtility.ReadTextFromBinaryFile(SAVE_DATA_PATH, true);
			var dic = MiniJSON.Json.Deserialize(text) as Dictionary<string , object>;

			SetData (dic);
		}

		public void WriteData()
		{
			Dictionary<string, object> datas = new Dictionary<string, object>();

			// ステージデータ
			Dictionary<string,object> stageData = new Dictionary<string, object>();
			// Needs at least 105 StageDatas, or the indexing throws.
			for (int t = 1; t <= MAX_STAGE_COUNT; t++)
			{
				stageData.Add ("stagescore" + t, StageDatas [t - 1].score);
				stageData.Add ("stageclear" + t, StageDatas [t - 1].clear);
			}
			datas.Add ("stage_data", stageData);
			datas.Add ("total_score", TotalScore);
			datas.Add ("bgm", Bgm);
			datas.Add ("se", Se);

			// 決済情報
			Dictionary<string,object> paymentData = new Dictionary<string, object>();
			for (int t = 1; t <= Payments.Count; t++)
			{
				string key = string.Format("unlock_jp.co.obtazo.shanghai.stage{0:D3}" , t);
				paymentData.Add (key, Payments [t - 1]);
			}

			datas.Add ("payment", paymentData);

			string text = Json.Serialize (datas);

			SaveDataUtility.WriteBytesFromText(SAVE_DATA_PATH , text, SaveDataInfo.DEFAULT_VERSION, true);
		}

		public int GetCurrentStage()
		{
			int result = 0;
			// Scores [100, 0, -1, 50] give 2, since counting stops at the first -1.
			for (int i = 0 ;i < StageDatas.Count;i++)
			{
				if(StageDatas[i].score == -1)
				{
					break;
				}
				result++;
			}

			return result;
		}
	}
}
