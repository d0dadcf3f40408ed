/*
 * Scene component that holds the state shared by the game controllers. It contains references to
 * the board panel, atlas, timer and backdrop, flags for the round phases, the running score values
 * and their history stacks, and the undo and autoplay buffers. The stacks are created once and
 * exposed through get-only properties, so callers clear them rather than replace them. Subclasses
 * add mode-specific fields.
 */
using UnityEngine;
using System.Collections.Generic;
using ShanghaiLib;

namespace Obnedor {
	public abstract class GameParameterBase : MonoBehaviour {
		public GameObject 			SeltaroRootPanel = null;		// 牌の親パネル
		public UIAtlas				SeltaroAtlas = null;			// UI牌アトラス
		public GameObject 			ScoreRootPanel = null;		// スコアの親パネル
		public AutoPlayManager 		AutoPlayManager = null;		// オートプレイマネージャ
		[HideInInspector]
		public ModelBgSceneBase 	ModelBg = null;				// クイズ?背景?演出
		[HideInInspector]
		public CountUpTimer2		RoundTimer = null;			// ラウンドタイマー

		/// <summary>
		/// Unlike _autoPlayList, this list has no initializer and stays null until it is assigned.
		/// </summary>
		protected List<ShanghaiLib.SeltaroObject> _autoPlayListSorted;
		// pure
		protected Stack<int>					_getScoreHistory	= new Stack<int>();		// 積まれた牌を獲得したときの得点を積む
		protected Stack<ushort>					_prevCategory		= new Stack<ushort>();	// 積まれた牌を獲得した時のカテゴリーを積む
		protected Stack<uint>					_prevScoreSeltaroType	= new Stack<uint>();	// 積まれた牌を獲得したときの牌のタイプを積む
		protected Stack<SeltaroDisplayObjectPair>	_undoBuffer			= new Stack<SeltaroDisplayObjectPair>();
		protected List<ShanghaiLib.SeltaroObject>	_autoPlayList		= new List<ShanghaiLib.SeltaroObject>();
		/// <summary>
		/// The default tile area is 800 by 600.
		/// </summary>
		public Vector2							SeltaroAreaSize			= new Vector2(800.0f, 600.0f); // 牌表示エリアのサイズ

		//==============
		// allST用共通項目？
		//==============
		public 	AssetBundleDownloadProgress Progress				{get;set;}				// UI画像ダウンロード進度コンポーネント
		public	byte[] StageSeltaroArray								{ get; set; }			// ステージデータ牌配列
		public	StageDataColumn CurrentStageData					{ get; set; }			// 現在のステージデータ
		public	int SeltaroKazu											{ get; set; }			// ボードにおいてある牌の数
		public	bool IsFinishLoadModelBg							{ get; set; }			// 演出・クイズ画像を読み込み完了したら true
		public	bool IsContinue										{ get; set; }			// 回復後コンティニューした場合はtrue
		public	bool IsShowSeltaroSkip									{ get; set; }			// 牌描写演出中にフリック判定になったらtrue
		public	bool IsRoundStarted									{ get; set; }			// true になっていれば牌を移動できる，デッドロック等不要
		public	bool IsSeltaroSelectable								{ get; set; }			// true になっていれば牌を選択できる
		public	bool IsDeadlocked									{ get; set; }			// デッドロック判定が出たらtrue
		public	int	SaveRandSeed									{ get; set; }			// ランダムシード
		public	SeltaroDisplayObject 	SelectedSeltaroObject				{ get; set; }			// 選択中の牌

		//====================
		//	スコアリング用
		//====================
		public	Stack<int> GetScoreHistory							{ get { return _getScoreHistory; } }
		public	Stack<ushort> PrevCategory							{ get { return _prevCategory; } }
		public	Stack<uint> PrevScoreSeltaroType						{ get { return _prevScoreSeltaroType; } }
		/// <summary>
		/// ScoreSeltaroCount counts captures in the round, and the score code uses it as a
		/// multiplier. It is reset to 0 at round start.
		/// </summary>
		public	int ScoreSeltaroCount									{ get; set; }
		public	uint ScoreSeltaroType									{ get; set; }
		/// <summary>
		/// The combo is reset to 1 at round start and raised for each consecutive capture in the
		/// same category.
		/// </summary>
		public	int ScoreSeltaroCombo									{ get; set; }
		public	int ScoreTotal										{ get; set; }
		public	ushort ScoreCategory								{ get; set; }

		//====================
		// 一手戻す、一つ戻す用
		//====================
		public	Stack<SeltaroDisplayObjectPair> UndoBuffer				{ get { return _undoBuffer; } }

		//====================
		// オートプレイ用
		//====================
		public	List<ShanghaiLib.SeltaroObject> AutoPlayList					// 次手を算出し、選んだ次手を積む
		{	get { return _autoPlayList; }
			// Assigning a value replaces the list reference rather than copying it.
			set { _autoPlayList = value;}
		}
		public	List<ShanghaiLib.SeltaroObject> AutoPlayListSorted				// 次手をカテゴリー別ソート、選んだ次手を積む
		{	get { return _autoPlayListSorted; }
			set { _autoPlayListSorted = value;}
		}

		//==============
		// CountUp用かstageコンス用
		//==============
		public	int PureRetryCount				 					{ get; set; }			// 戻り分も含めたRetry数
	}
}
