/*
 * Result record for a cleared round that adds a round number, the previous and new total scores
 * and a total-record flag to the base ClearResultData fields; every value is fixed in the
 * constructor and read-only from outside.
 */
namespace Obnedor
{
public sealed class BlackholeClearResultData : ClearResultData
{
  /// <summary>
  /// The first five arguments go straight to the base class.
  /// </summary>
  public BlackholeClearResultData(
    bool isNewRecored, int currentScore, int prevBestScore, STAGE_RANK beforeRank, STAGE_RANK afterRank,
    int round, int prevTotalScore, int totalScore, bool isNewTotalRecord)
    : base(isNewRecored, currentScore, prevBestScore, beforeRank, afterRank)
  {
    Round = round;
    PrevTotalScore = prevTotalScore;
    TotalScore = totalScore;
    IsNewTotalRecord = isNewTotalRecord;
  }

  /// <summary>
  /// ラウンド
  /// </summary>
  public int Round { get; private set; }
  
  /// <summary>
  /// 前回のトータルスコア
  /// </summary>
  public int PrevTotalScore { get; private set; }
  
  /// <summary>
  /// 今回のトータルスコア
  /// </summary>
  public int TotalScore { get; private set; }

  /// <summary>
  /// 新しいトータルスコアの記録が更新されたか
  /// </summary>
  public bool IsNewTotalRecord { get; private set; }
}
}
