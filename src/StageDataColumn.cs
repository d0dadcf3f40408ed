using System;
using UnityEngine;

/// <summary>
/// ステージ1件のデータ: a row of a stage table (stage number, difficulty, seed, layout, set rates)
/// plus the player's progress on it.
/// </summary>
public class StageDataColumn : ICloneable
{
	/// <summary>配置ファイルのResourcesパス</summary>
	public const string LAYOUT_PATH = "Param/Layout/";

	private string layoutName;
	private TextAsset datFile;

	public StageDataColumn(int stageNum, int stageLevel, int randomNum, string layoutName, float set24Rate, int stackingCount, int mode)
	{
		StageNum = stageNum;
		StageLevel = stageLevel;
		RandomNum = randomNum;
		this.layoutName = layoutName;
		Set24Rate = set24Rate;
		StackingCount = stackingCount;
		Mode = mode;
		// A boss round is a rank-up stage.
		isRankUp = IsBoss;
	}

	#region テーブルの値
	/// <summary>ステージ番号(1から)</summary>
	public int StageNum { get; private set; }
	/// <summary>難易度(1～5)</summary>
	public int StageLevel { get; private set; }
	/// <summary>配牌に失敗し続けたときに使う乱数シード</summary>
	public int RandomNum { get; private set; }
	/// <summary>4枚組にする組の割合</summary>
	public float Set24Rate { get; set; }
	/// <summary>重ねる組の数</summary>
	public int StackingCount { get; set; }
	/// <summary>STAGE_MODE の値</summary>
	public int Mode { get; set; }

	/// <summary>
	/// 牌の配置 (TextAsset "Param/Layout/&lt;layout&gt;"), loaded on first use.
	/// </summary>
	public TextAsset DatFile
	{
		get
		{
			if (datFile == null)
			{
				datFile = Resources.Load<TextAsset>(LAYOUT_PATH + layoutName);
			}
			return datFile;
		}
	}

	public bool IsBoss
	{
		get { return Mode == (int)Obnedor.STAGE_MODE.BOSS_MODE; }
	}

	public bool IsBossAndNotClear
	{
		get { return IsBoss && !isCleared; }
	}
	#endregion

	#region 進行状況
	public bool isRankUp;
	public bool isCleared;
	/// <summary>次に挑戦するステージか</summary>
	public bool isCurrent;
	/// <summary>次のエリアへの入口(ホワイトホール)か</summary>
	public bool isLock;
	/// <summary>STAGE_RANK の値(0はランク無し)</summary>
	public int ClearedRank;
	public int bestScore;
	/// <summary>1なら購入済み</summary>
	public int purchased;
	#endregion

	public object Clone()
	{
		return MemberwiseClone();
	}
}
