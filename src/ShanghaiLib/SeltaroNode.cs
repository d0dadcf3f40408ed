/*
 * Tree node over a SeltaroObject that records how tiles stack. addChild is the only way to set
 * Parent, and it also sets Depth, so a node never attached stays a root at depth 0.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ShanghaiLib
{
    /// <summary>
    /// 牌の重なり順を表すデータクラス
    /// </summary>
    public class SeltaroNode {

        // 親ノード
        private SeltaroNode _parent;

        // 子ノードのリスト
        private List<SeltaroNode> children = new List<SeltaroNode>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">対象となる牌の情報</param>
        public SeltaroNode(SeltaroObject data) {
            this.Data = data;
            this._parent = null; //Root Node
            this.Depth = 0;
        }


        /// <summary>
        /// 親ノード(ReadOnly)
        /// </summary>
        public SeltaroNode Parent {
            get { return this._parent; }
            private set {
                this._parent = value;
                // Depth is computed once, here. A child added along with its own subtree leaves
                // the Depth of the deeper nodes unchanged.
                this.Depth = this._parent.Depth + 1;
            }
        }

        /// <summary>
        /// 対象となる牌の情報
        /// </summary>
        public SeltaroObject Data { get; set; }

        /// <summary>ルートからの深さ(ルートは0、親の深さ+1)</summary>
        public int Depth { get; private set; }


        /// <summary>
        /// 子の追加
        /// </summary>
        /// <param name="child">子になるノード</param>
        public void addChild(SeltaroNode child) {
            child.Parent = this;
            this.children.Add(child);
        }

        /// <summary>
        /// 子ノードのリストを取得する
        /// </summary>
        public ReadOnlyCollection<SeltaroNode> getChildren() {
            // A read-only view over the live list, so children added later show through it.
            return this.children.AsReadOnly();
        }

        /// <summary>
        /// 子ノードの削除
        /// </summary>
        /// <param name="child">削除するオブジェクト</param>
        public bool remodeChild(SeltaroNode child) {
            // Only this node's list changes; the removed child keeps its Parent and Depth.
            return this.children.Remove(child);
        }
    }
}
