/*
 * Shared constants: resource prefab paths, stamina and crystal-piece costs and limits, stage and
 * area counts, event name strings with their lookup arrays, and hint limits per tile layout.
 */
using UnityEngine;

namespace Obnedor
{
	// 定数クラス
	public sealed class Consts
	{
		/** エフェクトの画像のPrefabパス */
		public const string IMAGE_PREFAB_PATH = "Prefabs/Shanghai/BossAnimation";

		/** スタミナの最大値 */
		public const int MAX_STAMINA_CNT = 99;
		/** スタミナ満タン時のボーナス石(スタミナ回りの戦闘報酬で確定) */
		public const int GIVE_BONUS_CRYSTAL_CNT = 5;
		/// <summary>
		/// RECOVER_STAMINA_CNT, NO_EXEC_RECOVER_STAMINA_CNT and GIVE_BONUS_CRYSTAL_CNT all equal 5
		/// but are separate constants, so changing one leaves the others untouched.
		/// </summary>
		public const int RECOVER_STAMINA_CNT = 5;
		/// <summary>
		/// readonly fixes only the array reference; its elements can still be reassigned by any
		/// code, as with the other static arrays here.
		/// </summary>
		public static readonly int[] EXPERIENCE_WITH_RANK_TABLE = {0, 100, 170, 302};
		public const int NO_EXEC_RECOVER_STAMINA_CNT = 5;
		/** 文字色　ラベルが非活性の時に設定する色 */
		public static readonly Color DISABLE_BUTTON_COLOR = Color.gray;
		/** 石のかけらボタン押下時の石交換最大枚数 */
		public const int MAX_CRYSTAL_PIECE_COUNT = 60250;
		/** 石のかけらの交換レート(石1枚の交換に必要な石のかけらの数) */
		public const int NEED_CRYSTAL_PIECE_COUNT = 100;
		/** スタミナ1回復に必要なポイント */
		public const int NEED_POINT_FOR_STAMINA = 20;
		/** ステージボーナスをリトライできる回数の上限 */
		public const int MAX_STAGE_RETRY_COUNT = 3;
		/** ステージボーナスをリトライの回数が無制限である時の値 */
		public const int INFINITE_STAGE_RETRY_COUNT = 4;
		/** スタミナが回復するまでの秒数(30 * 60) */
		public const int RECOVER_STAMINA_SECOND = 1800;
		public const int CHARACTER_LIMIT_HANDOVER_CODE = 8;

		// リソーステーブルのデータ数や該当スプライトの中のインデックスなど
		public const int CHINESE_ZODIAC_COUNT = 14;
		public const int AREA_CONSTELLATION_COUNT = 5;
		public const int CONSTELLATION_STAGE_COUNT = 20;
		public const int EXTRA_MOUSE_AREA_STAGE_COUNT = 5;
		public const int AREA_STAGE_COUNT = 100;

		/// <summary>
		/// Piece costs per action; against the 100-piece rate in NEED_CRYSTAL_PIECE_COUNT, even the
		/// 30-piece retry costs less than one whole crystal.
		/// </summary>
		public const int NEED_HINT_CRYSTAL_PIECE = 1;
		public const int NEED_UNDO_CRYSTAL_PIECE = 8;
		public const int NEED_RETRY_CRYSTAL_PIECE = 30;

		//****** イベント関連定数
		public const string EVENT_NAME_INFINITY = "infinity";
		public const string EVENT_NAME_TIME_ATTACK = "time_attack";
		public const string EVENT_NAME_SURVIVAL = "survival";

		/// <summary>
		/// The three values match the suffixes of the HINT_MAX_72, HINT_MAX_108 and HINT_MAX_144
		/// constants at the end of this class.
		/// </summary>
		public static readonly int[] EVENT_TIME_ATTACK_TILES_NUM = {72, 108, 144};
		public static readonly string[] EVENT_CATEGORY = {"daily", "weekly", "total"};
		public static readonly string[] EVENT_TENSE = {"current", "past"};
		public static readonly string[] EVENT_KIND = {"time", "score"};

		public const string NOW_LOADING_DISPLAY_PATH = "Prefabs/UI/NowLoadingDisplay";
		public const string STAGEDATA_REPAIR_INDICATOR_PATH = "Prefabs/UI/StageDataRepairIndicator";

		/// <summary>
		/// Three entries, the same length as EVENT_CATEGORY and EVENT_TIME_ATTACK_TILES_NUM.
		/// </summary>
		public static readonly int[] EVENT_TIME_ATTACK_TOTALIZATION_LIMIT = { 4, 0, 0}; 

		public const int EVENT_LIST_UPDATE_SPAN = 6;

		public const int NEED_CRYSTAL_FRIEND_SLOT_INCREACE = 3;

		/* バトルのヒント数 */
		public const int HINT_MAX_48 = 12;
		public const int HINT_MAX_72 = 18;
		public const int HINT_MAX_108 = 26;
		public const int HINT_MAX_144 = 36;
	}
}
