/*
 * Enumerations shared by the tile library: tile categories and the scoring categories tied to
 * them, how stacked tiles of one type lie, deadlock results, and hint kinds, modes and ratings.
 */
using System;

namespace ShanghaiLib
{
    /// <summary>
    /// 牌のカテゴリ(SeltaroType.IDの上位16bit)
    /// </summary>
    public enum SeltaroTypeCategory : ushort
    {
        /// <summary>
        /// Members take implicit values from 0, so Manzu is 0 and Undefined is 6.
        /// </summary>
        Manzu,
        Pinzu,
        Souzu,
        Kaze,
        Sangenpai,
        Hanafuda,
        Undefined,
    }

    /// <summary>
    /// 得点計算用のカテゴリ(値はSeltaroTypeCategoryと同じ)
    /// </summary>
    public enum SeltaroCategory : ushort
    {
        /// <summary>
        /// Each value is taken from SeltaroTypeCategory, so reordering that enum shifts these too;
        /// Kaze and Undefined have no counterpart here.
        /// </summary>
        MANZU = SeltaroTypeCategory.Manzu,
        PINZU = SeltaroTypeCategory.Pinzu,
        SOUZU = SeltaroTypeCategory.Souzu,
        DRAGON = SeltaroTypeCategory.Sangenpai,
        LUCK = SeltaroTypeCategory.Hanafuda,
    }

    /// <summary>
    /// 同じ種類の牌の重なり方
    /// </summary>
    public enum StackingType
    {
        NoStacking,
        Overlap,
        StripAABB,
        StripABAB,
        StripAAXXBB,
        StripABXXAB,
        StripABAO,
    }

    /// <summary>
    /// デッドロック判定結果
    /// </summary>
    public enum DeadlockType
    {
        None,
        Single,
        Deadlock,
    }

    /// <summary>
    /// ヒントの種類
    /// </summary>
    [Flags]
    public enum HintType
    {
        /// <summary>
        /// Values are powers of two, so both kinds combine as 3.
        /// </summary>
        Message = 1,
        SeltaroSelect = 2,
    }

    /// <summary>
    /// ヒントの出し方
    /// </summary>
    public enum HintMode
    {
        Simple,
        Detail,
        BEGINNER,
    }

    /// <summary>
    /// ヒントの有効度(HintSettingDataに番号で保存される)
    /// </summary>
    public enum HintValidityType
    {
        /// <summary>
        /// Saved by number, so reordering these members changes what stored settings mean.
        /// </summary>
        Non,
        VeryEffective,
        Validity,
        Invalid,
        VeryInvalid,
    }
}
