namespace Obnedor
{
	/// <summary>
	/// ステージ選択の状態 (ShStatus.stage_select).
	/// </summary>
	public enum STAGE_SELECT
	{
		NUM,
	}
}
