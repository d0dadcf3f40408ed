/// <summary>
/// ステージのクリアランク. The value is the rank number kept in StageDataColumn.ClearedRank
/// (0 none, 1 B, 2 A, 3 S), so ranks compare by value.
/// </summary>
public enum STAGE_RANK
{
	NON = 0,
	NONE = NON,
	B = 1,
	A = 2,
	S = 3,
}
