/*
 * Wraps Unity PlayerPrefs in static getters and setters, and each getter and setter pair shares
 * one private key constant, so callers never handle raw key strings. Booleans are stored as 1 or 0
 * and read back by comparing against one value, so an absent key falls back to the getter's
 * default. Some keys get a suffix, such as "Hard", a bundle name or a ranking category, which
 * keeps per-mode and per-item values apart. Only some setters call PlayerPrefs.Save; the others
 * stay in memory until Unity flushes prefs itself. ShowData reads many getters into a text dump,
 * and the two Initialize methods delete chosen keys in one batch.
 */
using UnityEngine;

using System;
using System.Text;

namespace Obnedor
{
	/// <summary>
	/// PlayerPrefsの管理クラス
	/// </summary>
	public sealed class PlayerPrefsManager
	{
		/// <summary>非常用チュートリアルのステップ</summary>
		public enum TutorialType
		{
			/// <summary>
			/// SetFinishTutorial appends each member's name to IS_FINISH_TUTORIAL_KEY, so renaming
			/// a member moves its stored flag to a new key. SetAllFinishTutorial lists all four
			/// members by hand.
			/// </summary>
			Title,					// タイトルシーン
			PlayStage,				// ゲーム中
			Cleared,				// ステージクリア
			Finish,					// 完了報酬画面
		};

		// OBB展開完了しているか
		private const string IS_FINISH_OBB_LOAD = "isFinishOBBLoad";
		// チュートリアル完了しているか
		private const string IS_FINISH_TUTORIAL_KEY = "IsFinishTutorial";
		// 22で実行された引き継ぎコードを覚えておく
		private const string EXECUTE_HANDOVER_CODE = "execute_handover_code";
		// 現在の最新エリア
		private const string CURRENT_AREA = "currentArea";
		// 現在のステージ情報
		private const string CURRENT_STAGE = "currentStage"; 
		// エリアをクリアしたか
		private const string IS_CLEARED_AREA = "isClearedArea";
		// エリア表示回数記録
		private const string AREA_OPEN_COUNTER = "areaOpenCounter";
		// Push通知on / off
		private const string PUSH_HELP_FLG = "pushHelpFlg";
		// AmazonからダウンロードのAbバージョン
		private const string CURRENT_BUNDLE_VERSION = "currentBundleVersion_";
		// Abロード中フラグ
		private const string LOADING_ASSET_BUNDLE = "loadingAssetBundle";
		/// <summary>
		/// 最後に購入したステージ
		/// </summary>
		private const string PURCHASE_STAGE = "PurchaseStage";
		/// <summary>
		/// どのランキングを見ているか
		/// </summary>
		private const string CURRENT_RANKING = "currentRanking";
		/// <summary>
		/// クリスタルのかけらを使った時の注意文を表示しないか
		/// </summary>
		private const string DISABLE_USE_CRYSTAL_PIECE_POPUP = "DisableUseCrystalPiecePopup";
		/// <summary>
		/// ブラックホールのレアを演出を再生したか
		/// </summary>
		private const string IS_PLAYED_BLACKHOLE_ANIMATION = "isPlayedBlackholeAnimation";
		/// <summary>
		/// ランキングの最終取得日時
		/// </summary>
		private const string GET_RANKING_TIME = "getRankingTime_{0}";
		/// <summary>
		/// レビューを表示するか
		/// </summary>
		private const string IS_SHOW_REVIEW = "isShowReview";
		/// <summary>
		/// カテゴリごとのランキングを通信するか
		/// </summary>
		private const string IS_COMMUNICATION_RANKING = "isCommunicationRanking_";
		/// <summary>イベント</summary>
		private const string CONTINUE_EVENT_ROUND           = "continueEventRound";
		/// <summary>サバイバル</summary>
		private const string CONTINUE_SURVIVAL_ROUND           = "continueSurvivalRound";
		/// <summary>マイページのハイスコアを動的画像にするか</summary>
		private const string IS_SHOW_BOOT_SELTARO_SCALE = "isShowBootSeltaroScale";
		/// <summary>ノーマルくん最大エリア</summary>
		private const string MAX_AREA = "maxArea";
		/// <summary>ノーマルくん最大ステージ</summary>
		private const string MAX_STAGE = "maxStage";
		/// <summary>ハードくん最大エリア</summary>
		private const string MAX_HARD_AREA = "maxHardArea";
		/// <summary>ハードくん最大ステージ</summary>
		private const string MAX_HARD_STAGE = "maxHardStage";
		/// <summary>現在のモード</summary>
		private const string IS_HARD_MODE = "isHardMode";
		/// <summary>ハードくん解放フラグ</summary>
		private const string IS_SHOW_HARD_ARROW = "isShowHardArrow";
		/// <summary>AdKeyManagerParam</summary>
		private const string AD_KEY_MANAGER_PARAM = "adManager_param";
		/// <summary>マイページ・プレゼントボックスのアイコンに矢印を表示するか</summary>
		private const string MYPAGE_SELECT_ICON_ARROW = "mypage_selectIconArrow";
		/// <summary>タイトルのメインメニューフォーカス</summary>
		private const string TITLE_MAIN_MENU_FOCUS = "title_mainMenuFocus";
		/// <summary>ハードくんチェック済み</summary>
		private const string IS_HARD_MAX_CHECK = "hardMaxCheck"; 
		/// <summary>v4.0.6アップデートステータス</summary>
		private const string VERSION_UP_406_STATUS = "versionUp406status"; 
		/// <summary>利用規約に同意しているか</summary>
		private const string TERMS_CHECK_KEY = "termsCheck";
		/// <summary>ヒントスキップ時のクリスタルガチャ確認ポップアップを抑止するか</summary>
		private const string DISABLE_CRYSTAL_CONFIRM_FROM_HINT_KEY = "disableCrystalConfirmFromHint";
		
		/// <summary>
		/// オブビ展開されたか
		/// </summary>
		public static bool IsFinishOBBLoad()
		{
			// An unset key reads as 0, so this returns false until SetFinishOBBLoad(true) stores
			// 1.
			return (PlayerPrefs.GetInt( IS_FINISH_OBB_LOAD ) == 1);
		}

		/// <summary>
		/// オブビ展開されたか
		/// </summary>
		public static void SetFinishOBBLoad( bool isFinished )
		{
			PlayerPrefs.SetInt( IS_FINISH_OBB_LOAD, isFinished ? 1 : 0 );
		}

		/// <summary>
		/// 非常用チュートリアルの完了フラグ 常に完了扱い
		/// </summary>
		/// <param name="type">種類</param>
		public static bool IsFinishTutorial( TutorialType type )
		{
			// Returns true for every type without reading storage, so flags written by
			// SetFinishTutorial or SetAllFinishTutorial do not change this result.
			return true;
		}
		
		/// <summary>
		/// 非常用チュートリアルの完了フラグ
		/// </summary>
		/// <param name="type">種類</param>
		/// <param name="isFinished">完了フラグ</param>
		public static void SetFinishTutorial( TutorialType type, bool isFinished )
		{
			// The key is the base name plus the enum member name; for example, Cleared gives
			// "IsFinishTutorialCleared".
			PlayerPrefs.SetInt( IS_FINISH_TUTORIAL_KEY + type.ToString(), isFinished ? 1 : 0);
		}
		
		/// <summary>
		/// 22で実行された引き継ぎコードを取る
		/// </summary>
		public static string GetExecuteHandoverCode()
		{
			// No default is passed, so an unset code comes back as Unity's empty-string default.
			return PlayerPrefs.GetString( EXECUTE_HANDOVER_CODE );
		}
		
		/// <summary>
		/// 22で実行された引き継ぎコードを記録
		/// </summary>
		public static void SetExecuteHandoverCode( string code )
		{
			 PlayerPrefs.SetString( EXECUTE_HANDOVER_CODE, code );
		}
		
		/// <summary>
		/// 最後にプレイしたエリア
		/// </summary>
		/// <param name="isHard">ハードモードか</param>
		public static SELECTED_AREA GetCurrentArea( bool isHard )
		{
			// Normal and hard mode use separate keys, "currentArea" and "currentAreaHard". An
			// unset key yields 1, and the stored int is cast to SELECTED_AREA without checking
			// that it is a defined member.
			return (SELECTED_AREA)PlayerPrefs.GetInt( CURRENT_AREA + (isHard ? "Hard" : string.Empty ), 1 );
		}
		
		/// <summary>
		/// 最後にプレイしたエリア
		/// </summary>
		/// <param name="isHard">ハードモードか</param>
		/// <param name="area">エリア</param>
		public static void SetCurrentArea( bool isHard, SELECTED_AREA area )
		{
			PlayerPrefs.SetInt( CURRENT_AREA + (isHard ? "Hard" : string.Empty ), (int)area );
		}
		
		/// <summary>
		/// ステージ情報を持っているか
		/// </summary>
		public static bool HasCurrentStage()
		{
			// Lets callers tell an unset stage from a stored one before calling GetCurrentStage,
			// which passes null as its default.
			return PlayerPrefs.HasKey( CURRENT_STAGE );
		}
	
		/// <summary>
		/// 最後にプレイしたステージ 1 ~ 15
		/// </summary>
		public static string GetCurrentStage()
		{
			return PlayerPrefs.GetString( CURRENT_STAGE, null );
		}
	
		/// <summary>
		/// 最後にプレイしたステージ 1 ~ 15
		/// </summary>
		/// <param name="data">ステージ情報</param>
		public static void SetCurrentStage( string data )
		{
			PlayerPrefs.SetString( CURRENT_STAGE, data );
			// Saves at once, unlike most setters here, so the stage data reaches disk without
			// waiting for Unity's own flush.
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// エリアをクリアしたか
		/// </summary>
		public static bool IsClearedArea()
		{
			// Unset reads as 0, which means false.
			return (PlayerPrefs.GetInt( IS_CLEARED_AREA ) == 1);
		}
		
		/// <summary>
		/// エリアをクリアしたか
		/// </summary>
		/// <param name="isClearedArea">エリアをクリア</param>
		public static void SetClearedArea( bool isClearedArea )
		{
			 PlayerPrefs.SetInt( IS_CLEARED_AREA, isClearedArea ? 1 : 0 );
		}
		
		/// <summary>
		/// エリア表示起動回数
		/// </summary>
		/// <param name="isHard">ハードモードか</param>
		public static int GetAreaOpenCounter( bool isHard )
		{
			// An unset counter reads as 0, and normal and hard mode counts are kept under separate
			// keys.
			return PlayerPrefs.GetInt( AREA_OPEN_COUNTER + (isHard ? "Hard" : string.Empty) );
		}
		
		/// <summary>
		/// エリア表示起動回数
		/// </summary>
		/// <param name="isHard">ハードモードか</param>
		/// <param name="area">エリア</param>
		public static void SetAreaOpenCounter( bool isHard, int area )
		{
			PlayerPrefs.SetInt( AREA_OPEN_COUNTER + (isHard ? "Hard" : string.Empty), area );
		}
		
		/// <summary>
		/// Push確認ポップアップを通したか
		/// </summary>
		public static bool IsPushHelp()
		{
			return PlayerPrefs.GetInt( PUSH_HELP_FLG ) == 1;
		}

		/// <summary>
		/// Push確認ポップアップを通したか
		/// </summary>
		/// <param name="isOn">on / off</param>
		public static void SetPushHelpFlg( bool isOn )
		{
			PlayerPrefs.SetInt( PUSH_HELP_FLG, isOn ? 1 : 0 );
		}

		/// <summary>
		/// AssetBundleのバージョンを取る
		/// </summary>
		/// <param name="bundleName">バンドル名</param>
		public static int GetCurrentBundleVersion( string bundleName )
		{
			// The key is the prefix plus the bundle name; for example, "stage_bg" gives
			// "currentBundleVersion_stage_bg". A bundle that was never recorded reads as version
			// 0.
			return PlayerPrefs.GetInt( CURRENT_BUNDLE_VERSION + bundleName );
		}

		/// <summary>
		/// AssetBundleのバージョンを記録
		/// </summary>
		/// <param name="bundleName">バンドル名</param>
		/// <param name="version">バージョン</param>
		public static void SetCurrentBundleVersion( string bundleName, int version ) 
		{
			PlayerPrefs.SetInt( CURRENT_BUNDLE_VERSION + bundleName, version );
		}
		
		/// <summary>
		/// ロード中か
		/// 404対策
		/// </summary>
		public static bool IsLoadingAssetBundle()
		{
			// ResourceManager.SendResourceList reads this flag and still requests a download when
			// it is set, even if the resource version has not changed.
			return PlayerPrefs.GetInt( LOADING_ASSET_BUNDLE ) == 1;
		}
		
		/// <summary>
		/// ロード中か
		/// 404対策
		/// </summary>
		public static void SetLoadingAssetBundle( bool isLoading )
		{
			PlayerPrefs.SetInt( LOADING_ASSET_BUNDLE, isLoading ? 1 : 0 );
		}
		/// <summary>
		/// 最後に購入したステージ
		/// </summary>
		public static int GetPurchaseStage()
		{
			// Returns -1 when nothing was stored, so -1 means no recorded purchase unless a caller
			// stores -1 itself.
			return PlayerPrefs.GetInt( PURCHASE_STAGE , -1);
		}
		
		/// <summary>
		/// 最後に購入したステージ
		/// </summary>
		public static void SetPurchaseStage(int stage)
		{
			PlayerPrefs.SetInt( PURCHASE_STAGE, stage);
		}
		/// <summary>
		/// どのランキングを見ているか
		/// </summary>
		public static int GetCurrentRanking()
		{
			// Unset reads as 0.
			return PlayerPrefs.GetInt( CURRENT_RANKING );
		}
		
		/// <summary>
		/// どのランキングを見ているか
		/// </summary>
		public static void SetCurrentRanking(int rank)
		{
			PlayerPrefs.SetInt( CURRENT_RANKING, rank);
		}
		
		/// <summary>
		/// クリスタルのかけらを使った時の注意文を表示しないか
		/// </summary>
		public static bool IsDisableUseCrystalPiecePopup()
		{
			return PlayerPrefs.GetInt( DISABLE_USE_CRYSTAL_PIECE_POPUP ) == 1;
		}
		
		/// <summary>
		/// クリスタルのかけらを使った時の注意文を表示しないか
		/// </summary>
		public static void SetDisableUseCrystalPiecePopupFlg(bool isDisable)
		{
			PlayerPrefs.SetInt( DISABLE_USE_CRYSTAL_PIECE_POPUP, isDisable ? 1 : 0);
		}
		
		/// <summary>
		/// ブラックホールのレアを演出を再生したか
		/// </summary>
		public static bool IsPlayedBlackholeAnimation()
		{
			// Defaults to 1, so an unset key counts as already played; only storing false makes
			// this return false.
			return PlayerPrefs.GetInt( IS_PLAYED_BLACKHOLE_ANIMATION , 1) == 1;
		}
		
		/// <summary>
		/// ブラックホールのレアを演出を再生したか
		/// </summary>
		public static void SetPlayedBlackholeAnimation(bool isPlayed)
		{
			PlayerPrefs.SetInt( IS_PLAYED_BLACKHOLE_ANIMATION, isPlayed ? 1 : 0);
		}
		
		/// <summary>
		/// カテゴリ毎のランキングの最終取得日時
		/// </summary>
		/// <param name="category">カテゴリ、daily weekly total</param>
		public static string GetRankingTime(string category)
		{
			// The category fills the {0} slot; for example, "daily" gives "getRankingTime_daily".
			string key = string.Format(GET_RANKING_TIME, category);
			// With no stored value, this returns the current DateUtil.Now time as a yyyyMMddHHmmss
			// string, so 20:05:09 ends the string with 200509. The default string is built on
			// every call, even when the key exists.
			return PlayerPrefs.GetString( key, DateUtil.Now.ToString("yyyyMMddHHmmss"));
		}
		
		/// <summary>
		/// カテゴリ毎のランキングの最終取得日時
		/// </summary>
		/// <param name="category">カテゴリ、daily weekly total</param>
		/// <param name="time">取得日時</param>
		public static void SetRankingTime(string category, string time)
		{
			string key = string.Format(GET_RANKING_TIME, category);
			PlayerPrefs.SetString( key, time);
		}
		
		/// <summary>
		/// マイページのハイスコアを動的画像にするか
		/// </summary>
		public static bool IsBootSeltaroScale()
		{
			// Defaults to 1, so an unset key reads as true.
			return PlayerPrefs.GetInt( IS_SHOW_BOOT_SELTARO_SCALE , 1) == 1;
		}
		
		/// <summary>
		/// マイページのハイスコアを動的画像にするか
		/// </summary>
		public static void SetBootSeltaroScale(bool isBoot)
		{
			PlayerPrefs.SetInt( IS_SHOW_BOOT_SELTARO_SCALE, isBoot ? 1 : 0);
		}
		
		/// <summary>
		/// レビューを表示するか
		/// </summary>
		public static bool IsShowReview()
		{
			return PlayerPrefs.GetInt( IS_SHOW_REVIEW ) == 1;
		}
		
		/// <summary>
		/// レビューを表示するか
		/// </summary>
		public static void SetShowReview(bool isShow)
		{
			PlayerPrefs.SetInt( IS_SHOW_REVIEW, isShow ? 1 : 0);
		}
		/// <summary>
		/// イベント
		/// </summary>
		public static int GetContinueEventRound()
		{
			// Both continue rounds, event and survival, start at 1 when unset.
			return PlayerPrefs.GetInt( CONTINUE_EVENT_ROUND, 1);
		}
		
		/// <summary>
		/// イベント
		/// </summary>
		public static void SetContinueEventRound(int round)
		{
			PlayerPrefs.SetInt( CONTINUE_EVENT_ROUND, round);
		}
		
		/// <summary>
		/// サバイバル
		/// </summary>
		public static int GetContinueSurvivalRound()
		{
			return PlayerPrefs.GetInt( CONTINUE_SURVIVAL_ROUND, 1);
		}
		/// <summary>
		/// サバイバル
		/// </summary>
		public static void SetContinueSurvivalRound(int round)
		{
			PlayerPrefs.SetInt( CONTINUE_SURVIVAL_ROUND, round);
		}
		/// <summary>
		/// 指定したカテゴリのランキングを通信するか
		/// </summary>
		public static bool IsCommunicationRanking(string category)
		{
			return PlayerPrefs.GetInt( IS_COMMUNICATION_RANKING + category ) == 0;
		}
		
		/// <summary>
		/// 指定したカテゴリのランキングを通信するか
		/// </summary>
		public static void SetCommunicationRankingFlg(string category, bool isCommunication)
		{
			PlayerPrefs.SetInt( IS_COMMUNICATION_RANKING + category, isCommunication ? 1 : 0);
		}
		/// <summary>
		/// ノーマルくん最大エリア
		/// </summary>
		public static int GetMaxArea()
		{
			// The four max area and max stage getters all default to 1, so with nothing stored
			// both modes read as area 1, stage 1.
			return PlayerPrefs.GetInt( MAX_AREA , 1);
		}
		
		/// <summary>
		/// ノーマルくん最大エリア
		/// </summary>
		public static void SetMaxArea(int area)
		{
			PlayerPrefs.SetInt( MAX_AREA, area);
		}
		
		/// <summary>
		/// ノーマルくん最大ステージ
		/// </summary>
		public static int GetMaxStage()
		{
			return PlayerPrefs.GetInt( MAX_STAGE , 1);
		}
		
		/// <summary>
		/// ノーマルくん最大ステージ
		/// </summary>
		public static void SetMaxStage(int stage)
		{
			PlayerPrefs.SetInt( MAX_STAGE, stage);
		}
		
		/// <summary>
		/// ハードくん最大エリア
		/// </summary>
		public static int GetMaxHardArea()
		{
			return PlayerPrefs.GetInt( MAX_HARD_AREA , 1);
		}
		
		/// <summary>
		/// ハードくん最大エリア
		/// </summary>
		public static void SetMaxHardArea(int area)
		{
			PlayerPrefs.SetInt( MAX_HARD_AREA, area);
		}
		
		/// <summary>
		/// ハードくん最大ステージ
		/// </summary>
		public static int GetMaxHardStage()
		{
			return PlayerPrefs.GetInt( MAX_HARD_STAGE , 1);
		}
		
		/// <summary>
		/// ハードくん最大ステージ
		/// </summary>
		public static void SetMaxHardStage(int stage)
		{
			PlayerPrefs.SetInt( MAX_HARD_STAGE, stage);
		}
		
		/// <summary>
		/// ハードモードか
		/// </summary>
		public static bool IsHardMode()
		{
			// Unset reads as 0, so the mode counts as not hard until SetHardMode(true) stores 1.
			return PlayerPrefs.GetInt( IS_HARD_MODE ) == 1;
		}
		
		/// <summary>
		/// ハードモードか
		/// </summary>
		public static void SetHardMode(bool isHard)
		{
			PlayerPrefs.SetInt( IS_HARD_MODE, isHard ? 1 : 0);
		}
		
		/// <summary>
		/// ハードくん解放表示するか
		/// </summary>
		public static bool IsShowHardArrow()
		{
			// The flag is stored inverted, with 0 meaning show. An unset key (0) therefore reads
			// as show until SetShowHardArrow(false) stores 1.
			return PlayerPrefs.GetInt( IS_SHOW_HARD_ARROW ) == 0;
		}
		
		/// <summary>
		/// ハードくん解放表示するか
		/// </summary>
		public static void SetShowHardArrow(bool isShow)
		{
			// Writes 0 for show and 1 for hide, matching the inverted read in IsShowHardArrow.
			PlayerPrefs.SetInt( IS_SHOW_HARD_ARROW, isShow ? 0 : 1 );
		}
		
		/// <summary>
		/// 非常用チュートリアルのフラグをすべて完了かどうかに変更する
		/// </summary>
		/// <param name="isFinish">完了フラグ</param>
		public static void SetAllFinishTutorial( bool isFinish )
		{
			// The members are listed by hand, unlike ShowData, which uses Enum.GetValues, so a new
			// TutorialType member has to be added here as well.
			var baseArray = new TutorialType[]{
				TutorialType.Title, TutorialType.PlayStage, 
				TutorialType.Cleared, TutorialType.Finish
			};
			foreach( TutorialType t in baseArray ){
				// Each call only writes in memory; nothing in this method calls Save.
				SetFinishTutorial( t, isFinish );
			}
		}
		
		/// <summary>
		/// 状態を表示
		/// </summary>
		public static string ShowData()
		{
			// Builds a multi-line dump of many stored values, one "name : value" line each. It
			// only reads and changes no stored value.
			string result = string.Empty;
			result += "isFinishOBBLoad : " + IsFinishOBBLoad() + "\n";
			// Enum.GetValues covers every TutorialType member, and each prints true because
			// IsFinishTutorial ignores storage.
			foreach( TutorialType type in Enum.GetValues(typeof(TutorialType)) ){
				result += IS_FINISH_TUTORIAL_KEY + type + " : " + IsFinishTutorial( type ) + "\n";
			}
			result += "execute_handover_code : " + GetExecuteHandoverCode() + "\n";
			
			result += "currentArea : " + GetCurrentArea( false ) +"\n";
			result += "currentAreaHard : " + GetCurrentArea( true ) +"\n";
			result += "isClearedArea : " + IsClearedArea() +"\n";
			result += "areaOpenCounter : " + GetAreaOpenCounter( false ) +"\n";
			result += "areaOpenCounterHard : " + GetAreaOpenCounter( true ) +"\n";
			result += "pushHelpFlg : " + IsPushHelp() +"\n";
			// Only bundles named in this fixed list are dumped; versions recorded for other
			// bundles do not appear.
			string[] downloadList = new string[]{
				"area_bg_01", "area_bg_02", "area_bg_03", "area_bg_04", "area_bg_05", 
				"area_bg_06", "area_bg_07", "area_bg_08", "area_bg_09", "area_bg_10", 
				"area_bg_11", "area_bg_12", "ns_bg_a", "ns_bg_b", "ns_bg_c", 
				"ns_bg_d", "ns_bg_machupichu", "ns_bg_sakura", "ns_bg_sea", "ns_bg_water_fall", 
				"ns_bg_wall", "stage_bg", "blackhole_clear", "blackhole_dragon", "blackhole_fill",
				"blackhole_frame", "blackhole_map", "blackhole_small", "blackhole_particle"
			};
			foreach( string bundle in downloadList ){
				result += CURRENT_BUNDLE_VERSION + bundle + " : " +  GetCurrentBundleVersion( bundle ) +"\n";
			}
			result += "loadingAssetBundle : " + IsLoadingAssetBundle() +"\n";
			result += "PurchaseStage : " + GetPurchaseStage() +"\n";
			
			result += "currentRanking : " + GetCurrentRanking() +"\n";
			result += "DisableUseCrystalPiecePopup : " + IsDisableUseCrystalPiecePopup() +"\n";
			result += "isPlayedBlackholeAnimation : " + IsPlayedBlackholeAnimation() +"\n";
			// The same three categories feed both the ranking-time lines and the
			// ranking-communication lines.
			string[] categoryList = new string[]{"daily", "weekly", "total"};
			foreach( var category in categoryList ){
				result += GET_RANKING_TIME + category + " : " + GetRankingTime(category) + "\n";
			}
			result += "isShowReview : " + IsShowReview() + "\n";
			foreach( var category in categoryList ){
				result += IS_COMMUNICATION_RANKING + category + " : " + IsCommunicationRanking(category) +"\n";
			}
			result += "isShowBootSeltaroScale : " + IsBootSeltaroScale()  + "\n";
			return result;
		}

		/// <summary>
		/// AdKeyManagerからくる値
		/// </summary>
		public static string GetAdManagerParam()
		{
			// An unset key returns the null passed as the default.
			return PlayerPrefs.GetString( AD_KEY_MANAGER_PARAM , null );
		}
		
		/// <summary>
		/// AdKeyManagerからくる値
		/// </summary>
		public static void SetAdManagerParam( string str )
		{
			PlayerPrefs.SetString( AD_KEY_MANAGER_PARAM, str );
			// Saved at once so the value reaches disk without waiting for a flush.
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// マイページ・プレゼントボックスのアイコンに矢印を表示するか
		/// </summary>
		public static bool GetMypageSelectIconArrow()
		{
			// Unset reads as 1 (true); any stored value other than 1 reads as false.
			return PlayerPrefs.GetInt( MYPAGE_SELECT_ICON_ARROW, 1 ) == 1;
		}
		
		/// <summary>
		/// マイページ・プレゼントボックスのアイコンに矢印を表示するか
		/// </summary>
		public static void SetMypageSelectIconArrow( int flg = 0 )
		{
			// Stores the int as given, so a call with no argument stores 0 and
			// GetMypageSelectIconArrow then returns false. Save writes it immediately.
			PlayerPrefs.SetInt( MYPAGE_SELECT_ICON_ARROW, flg );
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// タイトルのメインメニューフォーカスを取る
		/// </summary>
		public static int GetTitleMainMenuFocus()
		{
			// Unset reads as 0.
			return PlayerPrefs.GetInt( TITLE_MAIN_MENU_FOCUS, 0 );
		}
		
		/// <summary>
		/// タイトルのメインメニューフォーカスを記録
		/// </summary>
		public static void SetTitleMainMenuFocus( int id )
		{
			 PlayerPrefs.SetInt( TITLE_MAIN_MENU_FOCUS, id );
			 PlayerPrefs.Save();
		}
		
		/// <summary>
		/// ハードくんチェック済み
		/// </summary>
		public static bool GetHardMaxCheck()
		{
			// Unset or 0 reads as false; only a stored 1 reads as true.
			return PlayerPrefs.GetInt( IS_HARD_MAX_CHECK, 0 ) == 1;
		}
		
		/// <summary>
		/// ハードくんチェック済み
		/// </summary>
		public static void SetHardMaxCheck( bool flg )
		{
			PlayerPrefs.SetInt( IS_HARD_MAX_CHECK, flg ? 1 : 0 );
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// v4.0.6アップデートステータスを取る
		/// </summary>
		public static int GetVersionUp406Status()
		{
			// An unset status reads as 0, and the setter saves at once so a stored status reaches
			// disk immediately.
			return PlayerPrefs.GetInt( VERSION_UP_406_STATUS, 0 );
		}
		
		/// <summary>
		/// v4.0.6アップデートステータスを記録
		/// </summary>
		public static void SetVersionUp406Status( int status )
		{
			PlayerPrefs.SetInt( VERSION_UP_406_STATUS, status  );
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// 引っ越し时に不要なPlayerPrefsを初期化する
		/// </summary>
		public static void InitializeForHandOver()
		{
			// Deletes three keys and saves once. Afterwards their getters return defaults:
			// GetExecuteHandoverCode gives an empty string, GetTitleMainMenuFocus gives 0 and
			// GetContinueEventRound gives 1.
			PlayerPrefs.DeleteKey(EXECUTE_HANDOVER_CODE);
			PlayerPrefs.DeleteKey(TITLE_MAIN_MENU_FOCUS);
			PlayerPrefs.DeleteKey(CONTINUE_EVENT_ROUND);
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// ステージ決定シーン削除時に不要なPlayerPrefsを初期化する
		/// </summary>
		public static void InitializeForStageInfoDelete()
		{
			// Same as InitializeForHandOver, except the stored handover code is kept.
			PlayerPrefs.DeleteKey(TITLE_MAIN_MENU_FOCUS);
			PlayerPrefs.DeleteKey(CONTINUE_EVENT_ROUND);
			PlayerPrefs.Save();
		}
		/// <summary>
		/// 利用規約に同意しているか
		/// </summary>
		public static bool GetTermsCheck()
		{
			// Reads false until SetTermsCheck(true) stores 1.
			return PlayerPrefs.GetInt( TERMS_CHECK_KEY, 0 ) == 1;
		}
		/// <summary>
		/// 利用規約に同意しているか
		/// </summary>
		public static void SetTermsCheck( bool check )
		{
			PlayerPrefs.SetInt( TERMS_CHECK_KEY, check ? 1 : 0 );
			PlayerPrefs.Save();
		}
		/// <summary>
		/// ヒントスキップ時のクリスタルガチャ確認ポップアップを抑止するか
		/// </summary>
		public static void SetDisableCrystalConfirmFromHint( bool flag)
		{
			PlayerPrefs.SetInt( DISABLE_CRYSTAL_CONFIRM_FROM_HINT_KEY, flag ? 1 : 0 );
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// Reads false until SetDisableCrystalConfirmFromHint(true) stores 1; that setter saves
		/// immediately.
		/// </summary>
		public static bool GetDisableCrystalConfirmFromHint()
		{
			return PlayerPrefs.GetInt( DISABLE_CRYSTAL_CONFIRM_FROM_HINT_KEY, 0 ) == 1;
		}
	}
}
