/*
 * Runs the strip check of DeadlockCheckerStripNormal on nodes stacked as StripABAO. DeadlockCheck
 * points the inherited stripList at that dictionary list before it runs the base check.
 */
namespace ShanghaiLib
{
    /// <summary>
    /// 制覇デッドロック判定Ｌ字型クラス.<br/>
    /// 概要：各牌の配置状態を確認<br/>
    /// 条件：ペア牌が最後の1組のみ残されている場合<br/>
    /// 　状態：[左左右右],[左右左右],[左右右左]<br/>
    /// 　この状態で片側の牌が抜き取れないように設置されている<br/>
    /// </summary>
    public class DeadlockCheckerStripLmodel : DeadlockCheckerStripNormal {

        public DeadlockCheckerStripLmodel(ShanghaiHintManager hintManager) : base(hintManager) { }

        /// <summary>
        /// デッドロックチェック処理
        /// </summary>
        public override DeadlockType DeadlockCheck() {
            //Lモデルの重なり判定を持つ牌のリストを取得
            stripList = dic[StackingType.StripABAO];
            //最後に判定処理を実行
            return base.DeadlockCheck();
        }
    }       

}
