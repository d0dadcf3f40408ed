/*
 * Tracks free and bought uses of hint, undo, retry and shuffle, with one CounterData for each.
 * Reset clears purchases, extra free uses and the infinity flag on all four but keeps BaseFree.
 * SetAllInfinity only sets the flag, which RemainingFree then honours.
 */
using System;
using UnityEngine.Serialization;
using UnityEngine;

namespace ShanghaiLib {
    /// <summary>
    /// 使用回数カウンタクラス
    /// </summary>
    [Serializable]
    public class GamePlayCounter {

        /// <summary>ヒントの使用状態</summary>
        public CounterData Hint = new CounterData();

        /// <summary>戻るや１つ戻るの使用状態</summary>
        public CounterData Undo = new CounterData();

        /// <summary>リトライ機能の使用状態</summary>
        public CounterData Retry = new CounterData();

        /// <summary>シャッフル機能の使用状態</summary>
        public CounterData Shuffle = new CounterData();


        /// <summary>
        /// 全状態をリセットする
        /// </summary>
        public void Reset() {
            Hint.Reset();
            Undo.Reset();
            Retry.Reset();
            Shuffle.Reset();
        }

        /// <summary>
        /// すべてのカウンタを無限化する.
        /// </summary>
        public void SetAllInfinity() {
            Hint.IsInfinity = true;
            Undo.IsInfinity = true;
            Retry.IsInfinity = true;
            Shuffle.IsInfinity = true;
        }


        /// <summary>
        /// 個々のカウント状態を管理するクラス.
        /// </summary>
        [Serializable]
        public class CounterData {

            /// <summary>
            /// 基本フリー回数
            /// </summary>
            [FormerlySerializedAs("MaxFree")]
            public int BaseFree = 3;

            /// <summary>上乗せするフリー回数</summary>
            public int AddtionalFree = 0;

            /// <summary>現在の購入数</summary>
            public int Current = 0;

            /// <summary>無限フラグ</summary>
            public bool IsInfinity = false;
                        

            /// <summary>
            /// フリー回数(設定時は上乗せ分を調整する)
            /// </summary>
            public int freeCount {
                get { return BaseFree + AddtionalFree; }
                // Stores the difference from BaseFree, so the getter returns the value that was
                // set. Example: with BaseFree 3, setting 5 makes AddtionalFree 2.
                set { AddtionalFree = value - BaseFree; }
            }

            /// <summary>
            /// 状態をリセットする
            /// </summary>
            public void Reset() {
                // BaseFree is left alone, so the base allowance survives a reset.
                Current = 0;
                AddtionalFree = 0;
                IsInfinity = false;
            }

            /// <summary>
            /// 残りのフリー回数を返す。0未満は0、無限の場合は最低1を返す
            /// </summary>
            public int RemainingFree {
                get {
                    // Example: freeCount 3 and Current 5 gives max(0, -2) = 0. When the flag is
                    // set, Current is ignored and at least 1 is returned, even if freeCount is 0.
                    return IsInfinity ? Mathf.Max(1, freeCount) : Mathf.Max(0, freeCount - Current);
                }
            }

        }
    }
}
