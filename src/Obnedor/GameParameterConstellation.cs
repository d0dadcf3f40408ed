/*
 * Constellation mode parameters. They add a replaceable list of boss stage data for transitions, a
 * boss attempt count and the boss animation reference.
 */
using System.Collections.Generic;

namespace Obnedor {
	public class GameParameterConstellation : GameParameterBase {
		// pure
		protected List<StageDataColumn> _bossDataColumn	= new List<StageDataColumn>();

		// allST用共通項目？
		public	List<StageDataColumn> BossDataColumn	{ get { return _bossDataColumn; } set { _bossDataColumn = value; } }	// 遷移演出用保留ボスステージデータ（複数）
		public	int BossStageCount						{ get; set; }		// ボス挑戦回数

		// 読み込み参照用
		public	BossAnimationControl BossAnimation		{ get; set; }		// Animation [コンス]
	}
}
