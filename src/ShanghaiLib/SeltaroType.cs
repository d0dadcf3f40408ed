using System;


namespace ShanghaiLib {

    /// <summary>
    ///  牌の判別情報クラス
    /// </summary>
    public class SeltaroType {

        /// <summary>
        /// 牌の値
        /// </summary>
        private ushort val;

        /// <summary>
        /// 牌のカテゴリ
        /// </summary>
        private SeltaroTypeCategory category;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SeltaroType(SeltaroTypeCategory category, ushort val) {
            this.category = category;
            this.val = val;
        }

        /// <summary>
        /// コピーコンストラクタ
        /// </summary>
        /// <param name="type"></param>
        public SeltaroType(SeltaroType type) {
            this.category = type.category;
            this.val = type.val;

        }


        /// <summary>
        /// カテゴリ
        /// </summary>
        public SeltaroTypeCategory Category {
            get { return category; }
        }


        /// <summary>
        /// 値
        /// </summary>
        public ushort Value {
            get { return val; }
        }

        /// <summary>
        /// 判定用のID(上位16bitがカテゴリ、下位16bitが値)
        /// </summary>
        public uint ID {
            get {
                // Category 2 with value 5 gives the ID 0x00020005.
                uint result = (ushort)category;
                result <<= 16;
                result |= Value;
                return result;
            }
        }


        /// <summary>
        /// IDが一致すればtrue
        /// </summary>
        public override bool Equals(object obj) {
            // Any other object type or a null argument is not equal.
            SeltaroType other = obj as SeltaroType;
            if ((object)other == null) return false;
            return this.ID == other.ID;
        }

        public override int GetHashCode() {
            // The hash uses only the category, so equal types always hash the same, though
            // different values in one category collide.
            return (ushort)this.category;
        }

        /// <summary>デバッグ出力用文字列を返す</summary>
        public override string ToString() {
            return String.Format("[SeltaroType: Category={0}, Value={1}]", Category, Value );
        }

        public static bool operator ==(SeltaroType x, SeltaroType y)
        {
            // Null equals only null; otherwise comparison is by the packed ID only.
            if (ReferenceEquals(x, y)) return true;
            if ((object)x == null || (object)y == null) return false;
            return x.ID == y.ID;
        }

        public static bool operator !=(SeltaroType x, SeltaroType y)
        {
            return !(x == y);
        }
    }

}
