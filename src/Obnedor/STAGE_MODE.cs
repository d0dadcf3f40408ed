namespace Obnedor
{
	/// <summary>
	/// ステージの種類 (StageDataColumn.Mode).
	/// </summary>
	public enum STAGE_MODE
	{
		NORMAL_MODE = 0,
		/// <summary>ボス(ランクアップ)ステージの1ラウンド</summary>
		BOSS_MODE = 2,
	}
}
