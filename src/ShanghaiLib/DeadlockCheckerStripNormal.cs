/*
 * Detects deadlocks among nodes stacked as StripAABB or StripABAB. SetNewMat copies and joins
 * those two lists into stripList, which must happen before DeadlockCheck, because the field stays
 * null until then. DeadlockCheck skips nodes that DeadlockCheckAllDead marks as finished, judges
 * the rest one by one and folds the verdicts with GetDeadlockType. DeadlockCheckerStripLmodel
 * reuses this logic on another list.
 */
using System.Collections.Generic;
using System;

namespace ShanghaiLib
{
    /// <summary>
    /// 制覇デッドロック判定クラス.<br/>
    /// 概要：各牌の配置状態を確認<br/>
    /// 条件：ペア牌が最後の1組のみ残されている場合<br/>
    /// 　状態：[左左右右],[左右左右],[左右右左]
    /// </summary>
    public class DeadlockCheckerStripNormal : DeadlockCheckerBase {

        /// <summary>重なりを持つHaiNodeの確認用リスト</summary>
        protected List<SeltaroNode> stripList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DeadlockCheckerStripNormal(ShanghaiHintManager hintManager) : base(hintManager) { }


        /// <summary>
        /// 判別用リストを再生成する
        /// </summary>
        public override void SetNewMat() {
            //重なり判定を含まない、1ステップで取得できる牌の重なり判定リストを作成
            stripList = new List<SeltaroNode>(dic[StackingType.StripAABB]);
            // Copying first keeps AddRange from growing the list stored in dic under StripAABB.
            stripList.AddRange(dic[StackingType.StripABAB]);
        }

        /// <summary>
        /// デッドロックチェック処理
        /// </summary>
        public override DeadlockType DeadlockCheck() {
            if (stripList.Count == 0)
                return DeadlockType.None;

            return DeadlockCheck(stripList);
        }

        /// <summary>
        /// デッドロックチェック処理
        /// </summary>
        public override DeadlockType DeadlockCheck(List<SeltaroNode> nodes) {
            // ret moves away from None only through GetDeadlockType, so an empty list or one whose
            // nodes are all finished returns None.
            DeadlockType ret = DeadlockType.None;
            foreach (SeltaroNode node in nodes) {
                if(!DeadlockCheckAllDead(node))
                    ret = GetDeadlockType(ret, DeadlockCheck(node));
            }
            return ret;
        }

        /// <summary>
        /// デッドロックチェック処理
        /// </summary>
        /// <param name="node">重なり配置ノード</param>
        private DeadlockType DeadlockCheck(SeltaroNode node) {

            List<SeltaroObject> parentList = FindParents(node);
            List<SeltaroType> checkIds = new List<SeltaroType>();
            bool IsOK = false;
            bool IsNG = false;
            //同じカードがセットになっているか
            foreach (SeltaroObject parent in parentList) {
                if (checkIds.Contains(parent.type))
                    continue;
                checkIds.Add(parent.type);

                SeltaroObject wk = parent;
                List<SeltaroObject> PairOfType = parentList.FindAll(x => x.type == wk.type);
                List<SeltaroObject> PairOfPair = FindPairOfType(PairOfType);

                // Every type found among the parents must occur at least twice, or indexing
                // PairOfType[1] throws.
                if (PairOfType[0].isAlive && PairOfType[1].isAlive && !PairOfPair[0].isAlive && !PairOfPair[1].isAlive) {
                    // Example: if types A and B both match, A sets IsOK, then B copies IsOK into
                    // IsNG, so the node reports Deadlock; with only A matching it reports Single.
                    IsNG = IsOK;
                    IsOK = true;
                }
            }
            if (IsNG) {
                return DeadlockType.Deadlock;
            }
            else if (IsOK) {
                return DeadlockType.Single;
            }
            return DeadlockType.None;
        }
    }       

}
