/// <summary>
/// Distinguishes two item kinds, Crystal and CrystalPiece, implicitly numbered zero and one.
/// </summary>
public enum HintNeedItemType
{
    Crystal,
    CrystalPiece
}
