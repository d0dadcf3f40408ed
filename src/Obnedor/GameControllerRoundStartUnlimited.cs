/*
 * Resets the shared per-round state in gameParameter, then either builds a new mat from a seed or
 * clears tile selection for a retry of the same mat. After that it reactivates the board and runs
 * the end step for the current mode. The undo buffer and score history are cleared here, so
 * nothing from the previous round can be stepped back into. RoundStart returns false when the mat
 * cannot be built from the seed.
 */
using ShanghaiLib;
using UnityEngine;

namespace Obnedor
{
    public class GameControllerRoundStartUnlimited : GameControllerRoundStart
    {
        public override bool RoundStart(bool newMat)
        {
            gameParameter.IsDeadlocked = false;
            gameParameter.IsRoundStarted = false;
            gameParameter.IsSeltaroSelectable = false;
            gameParameter.SelectedSeltaroObject = null;
            gameParameter.ScoreSeltaroCount = 0;
            // The combo starts at 1 because CalclateAndPushScore multiplies by it. A capture in a
            // new category sets it back to 1, and a capture in the same category raises it.
            gameParameter.ScoreSeltaroCombo = 1;
            gameParameter.ScoreCategory = 0;    // 変な値リセット必要
            gameParameter.ScoreSeltaroType = 0;     // 同上
            // These stacks are cleared together with ScoreCategory and ScoreSeltaroType. This
            // keeps the values the score code compares against and pushes consistent for the first
            // capture of the round.
            gameParameter.UndoBuffer.Clear();
            gameParameter.PrevCategory.Clear();
            gameParameter.PrevScoreSeltaroType.Clear();
            gameParameter.GetScoreHistory.Clear();
            sceneBase.UpdateButtonLabel();

            // ゲーム終了後に同じマット
            if (newMat)
            {
                // ランダムシードを生成
                SaveRandSeed = Random.Range(0, 20000000);
                RandomSeedData.SeedData data = GetSeedData();
                // A stored seed that is still valid replaces the random one, so the mat can be
                // rebuilt from saved data.
                if (data != null && data.IsValidityNextUseSeed())
                {
                    SaveRandSeed = data.GetNextUseSeed(true);
                }
                Debug.Log(">>>>>>>>>>>>>>>> SaveRandSeed = " + SaveRandSeed);

                // マット構成の生成
                bool isFixSeltaro = sceneBase.CreateSeltaroView(SaveRandSeed);
                // The seed is recorded as successful only after CreateSeltaroView accepts it, so a
                // failing seed is never saved.
                if (!isFixSeltaro)
                {
                    // IsRoundStarted and IsSeltaroSelectable stay false here, and the board is not
                    // reactivated.
                    return false;
                }

                // マット生成成功
                if (data != null)
                {
                    // The seed is stored under the hard-mode area when IsHard is set, and under
                    // the normal area otherwise.
                    SELECTED_AREA SArea = commonManager.IsHard ? ShStatus.CurrentAreaHard : ShStatus.CurrentArea;
                    data.SetSuccessSeed(SArea, gameParameter.CurrentStageData.StageNum, SaveRandSeed);
                    dataManager.WriteSaveDataSeedData();
                }
            }
            else
            {
                // リトライ
                // 牌選択をリセット・牌のSelect属性をリセット
                if (IsSpeedScene)
                {
                    // On a retry in speed mode, the question mark is cleared as well as the
                    // selection.
                    hdoList.ForEach(delegate(SeltaroDisplayObject obj)
                    {
                        obj.SetSelect(false);
                        obj.isQuestion = false;
                    });
                }
                else
                {
                    hdoList.ForEach(delegate(SeltaroDisplayObject obj)
                    {
                        obj.SetSelect(false);
                        // isFuse on the display object is restored from its underlying tile,
                        // undoing changes made during the previous attempt.
                        obj.isFuse = obj.seltaroObject.isFuse;
                    });
                }
            }

            // バウンダリ・アンチャーのアクティベート
            sceneBase.AllActivate();

            sceneBase.SeltaroPanelUpdate();

            // コンス・ブラックホール・スピード固有の処理
            if (IsConstellationScene)
            {
                // At most one of these mode-specific endings runs, checked in the order
                // constellation, blackhole, speed.
                EndConstellation();
            }
            else if (IsBlackholeScene)
            {
                EndBlackhole();
            }
            else if (IsSpeedScene)
            {
                EndSpeed();
            }

            return true;
        }
    }
}
