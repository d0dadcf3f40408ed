/*
 * Detects deadlocks among nodes stacked as StripAAXXBB or StripABXXAB. SetNewMat joins both lists
 * into stripList, so it must run before DeadlockCheck, because the field stays null until then.
 * Each node is judged on its own and the verdicts are folded with GetDeadlockType. Unlike the
 * normal strip checker, nodes are not first filtered through DeadlockCheckAllDead.
 */
using System.Collections.Generic;
using System;

namespace ShanghaiLib
{
    /// <summary>
    /// 制覇デッドロック判定クラス.<br/>
    /// 概要：各牌の配置状態を確認<br/>
    /// 条件：ペア牌が最後の1組のみ残されている場合<br/>
    /// 　状態：[右左左右]<br/>
    /// </summary>
    public class DeadlockCheckerStripLong : DeadlockCheckerBase {

        /// <summary>重なりを持つHaiNodeの確認用リスト</summary>
        private List<SeltaroNode> stripList;

        public DeadlockCheckerStripLong(ShanghaiHintManager hintManager) : base(hintManager) { }

        /// <summary>
        /// 判別用リストを再生成する
        /// </summary>
        public override void SetNewMat() {
            //[左左右右]と[右右左左]重なり判定リストを作成
            stripList = new List<SeltaroNode>(dic[StackingType.StripAAXXBB]);
            // The list was copied from dic first, so AddRange does not grow the list held under
            // StripAAXXBB.
            stripList.AddRange(dic[StackingType.StripABXXAB]);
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
            DeadlockType ret = DeadlockType.None;
            foreach (SeltaroNode node in nodes) {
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
            // Each distinct type among the parents is handled once; checkIds remembers the types
            // already done.
            foreach (SeltaroObject parent in parentList) {
                if (checkIds.Contains(parent.type))
                    continue;
                checkIds.Add(parent.type);

                SeltaroObject wk = parent;
                List<SeltaroObject> PairOfType = parentList.FindAll(x => x.type == wk.type);
                List<SeltaroObject> PairOfPair = FindPairOfType(PairOfType);

                // A type counts when both of its first two parents are alive and both tiles that
                // FindPairOfType returns for them are gone.
                if (PairOfType[0].isAlive && PairOfType[1].isAlive && !PairOfPair[0].isAlive && !PairOfPair[1].isAlive) {
                    // IsNG takes the old IsOK, so it turns true only on the second type that
                    // counts: one such type yields Single, two or more yield Deadlock.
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
