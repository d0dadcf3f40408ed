/*
 * Checks each node in the inherited dic under StackingType.Overlap for a deadlock. The stripList
 * property reads that list from dic on every access, so it always follows the current data without
 * a SetNewMat override. DeadlockCheck skips nodes that DeadlockCheckAllDead reports as finished
 * and folds each remaining node's verdict into one DeadlockType through GetDeadlockType, starting
 * from None.
 */
using System.Collections.Generic;

namespace ShanghaiLib
{
    /// <summary>
    /// Overlapデッドロック判定クラス.<br/>
    /// 概要：Overlap牌の上2枚の牌が配置されているか確認<br/>
    /// 条件：現在下にいる牌が1枚のみ残されている<br/>
    /// もしくは下に牌がいなくて上に牌が1枚だけいる状態
    /// </summary>
    public class DeadlockCheckerOverlap : DeadlockCheckerBase {

        /// <summary>重なりを持つ牌の確認用リスト</summary>
        private List<SeltaroNode> stripList { get { return dic[StackingType.Overlap]; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DeadlockCheckerOverlap(ShanghaiHintManager hintManager) : base(hintManager) { }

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
                // Skipped nodes add nothing, so a list whose nodes are all finished returns None.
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
            // Both of the first two parents from FindParents being gone means nothing is left to
            // block, so the node gives None; at least two parents are required here.
            if (!parentList[0].isAlive && !parentList[1].isAlive) {
                return DeadlockType.None;
            }

            List<SeltaroObject> pairList = FindPair(parentList);
            // When a parent is still alive but both of the first two tiles from FindPair are gone,
            // the node is reported as Deadlock.
            if (!pairList[0].isAlive && !pairList[1].isAlive) {
                return DeadlockType.Deadlock;
            }
            return DeadlockType.None;
        }
    }
}
