/*
 * Linear congruential generator whose whole sequence is fixed by the seed, so equal seeds replay
 * the same numbers.
 */
using System;

namespace ShanghaiLib
{
    /// <summary>
    /// 線形合同法による疑似乱数
    /// </summary>
    public class MyRandom
    {
        /// <summary>
        /// シード値
        /// </summary>
        private int _seed;

        /// <summary>
        /// Working state advanced by Next, while _seed keeps the starting value.
        /// </summary>
        private int srand;

        /// <summary>
        /// 乱数初期化
        /// </summary>
        public MyRandom(){
            // Millisecond runs from 0 to 999, so this picks one of only 1000 sequences.
            this.Seed = DateTime.Now.Millisecond;
        }

        /// <summary>
        /// 乱数初期化(シード値指定)
        /// </summary>
        /// <param name="seed">乱数シード値</param>
        public MyRandom(int seed){
            this.Seed = seed;
        }

        public int Seed
        {
            get{
                return this._seed;
            }
            set{
                // Setting Seed restarts the sequence; Math.Abs throws OverflowException for
                // int.MinValue.
                this._seed = Math.Abs(value);
                this.srand = this._seed;
            }
        }

        public int Next()
        {
            this.srand = (this.srand * 1103515245) + 12345;
            // Int arithmetic wraps unchecked by default. The mask clears the sign bit and the
            // shift leaves a value from 0 to 2^28 - 1.
            this.srand = (this.srand & int.MaxValue) >> 3;
            return Math.Abs(this.srand);
        }
        public int Next(int maxvalue)
        {
            if (maxvalue <= 0) return 0;
            return ((this.Next()) + 1) % (maxvalue);
        }

        public int Next(int minvalue, int maxvalue)
        {
            if (maxvalue - minvalue <= 0) return 0;
            // The result runs from minvalue to maxvalue - 1; Next(5, 8) gives (r + 1) % 3 + 5. An
            // empty range returns 0, not minvalue.
            return ((this.Next()) + 1) % (maxvalue - minvalue) + minvalue;
        }
    }
}
