/*
 * Remembers puzzle seeds separately for normal and hard constellation play. Each SeedData keeps
 * the seed of the last successful stage with its area and stage number, plus a one-shot seed
 * queued for the next play, with -1 and SELECTED_AREA.NON meaning unset. For saving, each SeedData
 * serializes itself to a JSON string, and RandomSeedData places those strings in an outer object,
 * so loading parses the outer object and then each inner string.
 */
using System;
using System.Collections.Generic;
using Obnedor.UniLib;
using ShanghaiLib;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// 迷路シードを保存するクラス
	/// </summary>
	public class RandomSeedData
	{
		public RandomSeedData()
		{
			ConstellationNormal = new SeedData();
			ConstellationHard = new SeedData();
		}

		public SeedData ConstellationNormal { get; private set; }
		public SeedData ConstellationHard { get; private set; }

		/// <summary>
		/// 星座のシードデータを取得
		/// </summary>
		/// <param name="isHard"></param>
		/// <returns></returns>
		public SeedData GetConstellationSeedData(bool isHard)
		{
			if (isHard)
			{
				return ConstellationHard;
			}

			return ConstellationNormal;
		}

		/// <summary>
		/// シードデータをJSON形式にして返す
		/// </summary>
		/// <returns></returns>
		public string GetJson()
		{
			return MiniJSON.Json.Serialize(GetDictionary());
		}
		/// <summary>
		/// ディクショナリに詰めて返す
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, object> GetDictionary()
		{
			// Values are JSON strings rather than nested objects, which is why SetDictionary reads
			// them with ToString and parses each one again.
			var dictionary = new Dictionary<string, object>
			{
				{ "ConstellationNormal", ConstellationNormal.GetJson() },
				{ "ConstellationHard", ConstellationHard.GetJson() }
			};
			return dictionary;
		}

		/// <summary>
		/// JSONをデシリアライズ
		/// </summary>
		/// <param name="json"></param>
		/// <returns></returns>
		public bool SetJson(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return false;
			}

			Debug.Log("<color=yellow>RandomSeedData.SetJson().</color>");
			Debug.Log(json);
			var obj = MiniJSON.Json.Deserialize(json);
			var dic = MiniJSON.Json.Deserialize(json).ToSimpleDictionary();
			// Only a top-level JSON object survives this cast; anything else gives null, which
			// SetDictionary answers with false.
			dic = obj as Dictionary<string, object>;
			return SetDictionary(dic);
		}
		/// <summary>
		/// ディクショナからデシリアライズ
		/// </summary>
		/// <param name="dic"></param>
		/// <returns></returns>
		public bool SetDictionary(Dictionary<string, object> dic)
		{
			// Both keys are required. A missing one throws, is logged and returns false, and by
			// then the normal data may already be replaced.
			if (dic != null && dic.Count > 0)
			{
				Debug.Log("<color=yellow>dic is Not null.</color>");

				var result = true;
				try
				{
					result &= ConstellationNormal.SetJson(dic["ConstellationNormal"].ToString());
					result &= ConstellationHard.SetJson(dic["ConstellationHard"].ToString());
				}
				catch (Exception exception)
				{
					Debug.LogError(exception.Message);
					return false;
				}

				return result;
			}
			return false;
		}

		// ==========================================================

		public class SeedData
		{
			private SELECTED_AREA m_area;
			private int m_last = -1;
			private int m_stage = -1;
			private int m_nextUse = -1;

			public SeedData()
			{
				Clear();
			}

			public void Clear()
			{
				m_last = -1;
				m_area = SELECTED_AREA.NON;
				m_stage = -1;
				m_nextUse = -1;
			}
			/// <summary>
			/// 成功時の迷路シードを登録する
			/// </summary>
			/// <param name="stage"></param>
			/// <param name="seed"></param>
			public void SetSuccessSeed(SELECTED_AREA area, int stage, int seed)
			{
				m_area = area;
				m_stage = stage;
				m_last = seed;
			}
			/// <summary>
			/// 成功時の迷路シードを返す
			/// </summary>
			/// <param name="area"></param>
			/// <param name="stage"></param>
			/// <returns></returns>
			public int GetSuccessSeed(SELECTED_AREA area, int stage)
			{
				// Returns the seed only when the area and stage both match a stored area other
				// than NON and the seed is not negative. After storing area X, stage 3 and seed
				// 42, asking for X and 3 gives 42, while X and 4 gives -1.
				if (m_area != SELECTED_AREA.NON && m_area == area)
				{
					if (m_stage == stage)
					{
						if (m_last >= 0)
						{
							return m_last ;
						}
					}
				}
				return -1;
			}
			/// <summary>
			/// 次回使用する迷路シードを登録する
			/// </summary>
			/// <param name="seed"></param>
			/// <returns></returns>
			public bool SetNextUseSeed(int seed)
			{
				// A negative seed clears any queued seed and returns false, so passing -1 acts as
				// a reset.
				if (0 <= seed)
				{
					m_nextUse = seed;
					return true;
				}
				DeleteNextUseSeed();
				return false;
			}
			/// <summary>
			/// 次回使用する迷路シードが有効か
			/// </summary>
			/// <returns></returns>
			public bool IsValidityNextUseSeed()
			{
				return 0 <= m_nextUse;
			}
			/// <summary>
			/// 次回使用する迷路シードを返す
			/// </summary>
			/// <returns></returns>
			public int GetNextUseSeed(bool delete = true)
			{
				// By default the queued seed is consumed on read; pass false to look at it without
				// removing it.
				if (IsValidityNextUseSeed())
				{
					int seed = m_nextUse;
					if (delete)
					{
						DeleteNextUseSeed();
					}
					return seed;
				}
				return -1;
			}
			/// <summary>
			/// 次回利用迷路シードを削除する
			/// </summary>
			public void DeleteNextUseSeed()
			{
				m_nextUse = -1;
			}

			public string GetJson()
			{
				var dictionary = new Dictionary<string, object>
				{
					{ "last" , m_last },
					{ "area" , (StageDataUtil.GetConstellationIndex(m_area) + 1) },
					{ "stage" , m_stage },
					{ "nextUse" , m_nextUse }
				};
				return MiniJSON.Json.Serialize(dictionary);
			}
			public bool SetJson(string json)
			{
				if (string.IsNullOrEmpty(json))
				{
					return false;
				}

				var dictionary = MiniJSON.Json.Deserialize(json).ToSimpleDictionary();
				if (dictionary != null && dictionary.Count > 0)
				{
					try
					{
						m_last = dictionary["last"].ToInt(0);
						m_area = StageDataUtil.GetSelectedAreaByIndex(dictionary["area"].ToInt(0));
						m_stage = dictionary["stage"].ToInt(0);
						m_nextUse = dictionary["nextUse"].ToInt(0);
					}
					catch(Exception exception)
					{					
						// Any missing key throws above; Clear then resets all four fields so no
						// half-loaded values remain.
						Debug.LogError(exception.Message);
						Clear();
						return false;
					}
					return true;
				}
				return false;
			}
		}
	}
}
