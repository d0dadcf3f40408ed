/*
 * Tracks, for each constellation, a stage number in normal mode and one in hard mode, kept in two
 * int lists indexed by StageDataUtil.GetConstellationIndex for an area. The constructor loads any
 * saved state from PlayerPrefsManager. Save writes the state back as a JSON object whose two
 * values are comma-joined strings. SetCurrentStage only changes memory, so Save must follow to
 * persist. The same file also holds EventInfo, a ScriptableObject reached through a lazily loaded
 * singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ShanghaiLib;
using Obnedor;
using Obnedor.UniLib;

/// <summary>
/// 星座のステージ数をMapに保持するクラス
/// </summary>
public class CurrentStageData
{
	#region Constant Fields
	private const string NORMAL_KEY = "normal";
	private const string HARD_KEY = "hard";
	private const string SEPARATOR = ",";
	#endregion Constant Fields

	#region Fields
	public List<int> normal;
	public List<int> hard;
	#endregion Fields

	/// <summary>
	/// Both lists start with 14 zeros before loading, so saved values overwrite by position and any
	/// index the save does not reach stays 0.
	/// </summary>
	public CurrentStageData()
	{
		normal = new List<int>(14);
		hard = new List<int>(14);

		for (int index = 0; index < 14; index++)
		{
			normal.Add(0);
			hard.Add(0);
		}

		if (PlayerPrefsManager.HasCurrentStage())
		{
			SetJSON(PlayerPrefsManager.GetCurrentStage());
		}
	}

	#region Methods
	/// <summary>
	/// データを保存する
	/// </summary>
	public void Save()
	{
		PlayerPrefsManager.SetCurrentStage(GetJSON());
	}

	/// <summary>
	/// ステージをすべてクリアされてない状態にする
	/// </summary>
	public void Clear()
	{
		// Zeroes every entry but keeps the list lengths, then saves at once so the reset survives
		// a restart.
		if (normal != null)
		{
			for (int index = 0; index < normal.Count; index++)
			{
				normal[index] = 0;
			}
		}
		if (hard != null)
		{
			for (int index = 0; index < hard.Count; index++)
			{
				hard[index] = 0;
			}
		}

		Save();
	}

	#region 保存用
	/// <summary>
	/// 保存用のJSON形式の文字列を返す
	/// </summary>
	/// <returns></returns>
	private string GetJSON()
	{
		string json;

		var saveData = new Dictionary<string, object>();
		saveData.Add(NORMAL_KEY, SerializeArray(normal));
		saveData.Add(HARD_KEY, SerializeArray(hard));

		json = MiniJSON.Json.Serialize(saveData);

		return json;
	}
	/// <summary>
	/// JSON形式文字列からデータをセットする
	/// </summary>
	/// <param name="json"></param>
	private void SetJSON(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return;
		}

		var map = ShanghaiTools.ToSimpleDictionary(MiniJSON.Json.Deserialize(json));
		// A missing key leaves that list as it is.
		if (map.ContainsKey(NORMAL_KEY))
		{
			DeserializeArray(map[NORMAL_KEY], ref normal);
		}
		if (map.ContainsKey(HARD_KEY))
		{
			DeserializeArray(map[HARD_KEY], ref hard);
		}
	}

	/// <summary>
	/// リストをシリアライズ
	/// </summary>
	/// <param name="list"></param>
	/// <returns></returns>
	private object SerializeArray(List<int> list)
	{
		// Appends each value with a trailing comma and strips the last one: [3,0,5] becomes
		// "3,0,5," and then "3,0,5"; an empty list stays an empty string.
		string result = string.Empty;

		foreach (var item in list)
		{
			result += item.ToString() + SEPARATOR;
		}
		if (result.EndsWith(SEPARATOR))
		{
			result = result.Substring(0, result.Length - SEPARATOR.Length);
		}

		return result;
	}
	/// <summary>
	/// リストをデシリアライズ
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="list"></param>
	private void DeserializeArray(object obj, ref List<int> list)
	{
		// The list only grows here and never shrinks: "4,2" applied to the 14-zero list gives
		// [4,2,0,...] with the remaining entries untouched.
		string str = obj.ToString();
		string[] strs = str.Split(new string[] { SEPARATOR }, StringSplitOptions.None);

		if (list == null)
		{
			list = new List<int>();
		}

		if (strs != null && strs.Length > 0)
		{
			for (int i = 0; i < strs.Length; i++)
			{
				if (list.Count <= i)
				{
					list.Add(0);
				}

				// 変換できないものはデフォルトの0が、変換できたら表示済みのステージ数が設定される
				list[i] = strs[i].ToInt(0);
			}
		}
	}

	#endregion 保存用

	#region 現在の星座のステージ数を取得/保存
	/// <summary>
	/// 現在の星座のステージ数を取得する
	/// </summary>
	/// <param name="area"></param>
	/// <param name="isHard"></param>
	/// <returns></returns>
	public int GetCurrentStage(SELECTED_AREA area, bool isHard)
	{
		int constellationIndex = StageDataUtil.GetConstellationIndex(area);
		var list = normal;
		if (isHard)
		{
			list = hard;
		}

		// An index past the end reads as 0 rather than throwing.
		if (constellationIndex >= list.Count)
		{
			return 0;
		}

		return list[constellationIndex];
	}

	/// <summary>
	/// 現在の星座のステージ数を保存する
	/// </summary>
	/// <param name="area"></param>
	/// <param name="isHard"></param>
	/// <param name="stage"></param>
	public void SetCurrentStage(SELECTED_AREA area, bool isHard, int stage)
	{
		int constellationIndex = StageDataUtil.GetConstellationIndex(area);
		var list = normal;
		if (isHard)
		{
			list = hard;
		}

		// Pads with zeros until the index fits, so index 16 on a 14-entry list adds three zeros
		// before the write.
		while (constellationIndex >= list.Count)
		{
			list.Add(0);
		}

		list[constellationIndex] = stage;
	}
	#endregion 現在の星座のステージ数を取得/保存
	#endregion Methods
}

public class EventInfo : ScriptableObject
{
    private static EventInfo instance = null;

    private const string FILE_PATH = "Data/EventInfo";

    public static EventInfo Instance
    {
        get
        {
            if (instance == null)
            {
                // Loads the asset at Data/EventInfo from Resources on first use and caches it; a
                // null result is retried on the next access.
                instance = Resources.Load<EventInfo>(FILE_PATH);
            }
            return instance;
        }
    }
    public string EventVersion = "1.0.0";
}
