/*
 * ShLib holds the grade and rank tables, and ShanghaiHintManager holds the hint logic. ShLib maps
 * accumulated points to a grade index through the ascending GRADE_POINT table. It turns that index
 * into a name, a sub-grade, an image name and an overflow level, all serialized as JSON, and it
 * scores a finished stage into a rank from 1 to 3 by tile count. ShanghaiHintManager wraps a
 * ShanghaiManager. SetNewMat must run for each stage to rebuild the type groups, the reserved
 * tiles and the stacking trees and to refresh the DeadlockChecker. After that, GetHintData weighs
 * candidate tile sets against the deadlock verdict.
 */
using System;
using UnityEngine;
using System.Linq;
using MiniJSON;
using ShanghaiLib;
using System.Collections.Generic;

/// <summary>
/// All members are static. The grade logic relies on GRADE_POINT being ascending: it has 76
/// thresholds, and indices 1 to 75 map, three at a time, to a name in GRADE_NAME.
/// </summary>
public class ShLib
{
    /// <summary>
    /// 段位ごとの必要ポイント一覧
    /// </summary>
	public static readonly int[] GRADE_POINT = new int[] { 
		5,   20,   51,  103,  181,  290,  436,  623,  856, 1142,
		1483, 1888, 2359, 2903, 3523, 4226, 5016, 5898, 6877, 7958,
		9146, 10445, 11860, 13397, 15059, 16853, 18782, 20851, 23064, 25426,
		27942, 30616, 33452, 36455, 39628, 42977, 46505, 50217, 54116, 58206,
		62493, 66979, 71667, 76564, 81671, 86992, 92531, 98292, 104277, 110492,
		116938, 123619, 130538, 137697, 145101, 152752, 160653, 168806, 177216, 185883,
		194810, 204001, 213458, 223182, 233176, 243442, 253983, 264801, 275897, 287272,
		298930, 310870, 323097, 335609, 348410, 361500
	};

	/// <summary>
	/// Points needed for each extra level once the last GRADE_POINT threshold has been reached;
	/// LEVEL1_POINT and GetLevel build on it.
	/// </summary>
	public static readonly int LEVELUP_POINT = 13090;
	
    /// <summary>
    /// 26 names, one for every three grade indices: index / 3 runs from 0 to 25 for indices 1 to
    /// 75, so the top index lands exactly on the last name.
    /// </summary>
    public static readonly string[] GRADE_NAME = new string[]{ "十級", "九級", "八級", "七級", "六級", "五級", "四級", "三級", "二級", "一級", "初段", "二段", "三段", "四段", "五段", "六段", "七段", "八段", "九段", "十段", "師範", "家元", "達人", "仙人", "上海ﾏｽﾀｰ", "上海神" };



	/// <summary>
	/// STAGERANKの点数一覧
	/// </summary>
	public static readonly Dictionary<STAGE_RANK, int> Rank2Point = 

		new Dictionary<STAGE_RANK, int>() {
			{  STAGE_RANK.B,	100 },
			{  STAGE_RANK.A,    170 },
			{  STAGE_RANK.S,    302 }
		};

	/// <summary>
	/// The top threshold, 361500 with the current table; reaching it starts the overflow levels.
	/// </summary>
	public static int GRADE_MAX_POINT {
		get { return GRADE_POINT [GRADE_POINT.Length - 1]; }
	}

	/// <summary>
	/// Points at which level 1 begins: 361500 + 13090 = 374590.
	/// </summary>
	public static int LEVEL1_POINT {
		get {
			return GRADE_MAX_POINT + LEVELUP_POINT;
		}
	}

	/// <summary>
	/// 現在のポイントが到達している段位ポイントのインデックスを返す
	/// </summary>
	public static int getCurrentPointIndex(int point) {
		// Scans upward and stops at the first threshold above point, so the table must stay
		// ascending. Example: 100 points passes 51 at index 2 and stops at 103, returning 2.
		// Points below 5 and points from 5 to 19 both return 0.
		int index = 0;
		for (int i = 0; i < GRADE_POINT.Length; i++) {
			if (GRADE_POINT[i] <= point)
				index = i;
			else
				break;
		}
		return index;
	}

	/// <summary>
	/// 段位情報をJSON文字列で返す
	/// </summary>
	public static string getGrade(int point) {
		int index = getCurrentPointIndex(point);
		string gradeName = string.Empty;
		string imgName = string.Empty;

		// Index 0 is shown as the beginner title with the highest sub-grade. Otherwise each name
		// spans three indices: index 4 gives GRADE_NAME[1] and sub-grade 4 % 3 = 1, and the top
		// index 75 gives the last name with the sub-grade forced to 2.
		if (index > 0) {
			gradeName = GRADE_NAME[index / 3 % GRADE_NAME.Length];
			// Image numbers start at 001 for the first name, which leaves 000 for the beginner
			// title. Example: index 4 gives 4 / 3 + 1 = 2, so the image is stage_select_title_002.
			imgName = string.Format("stage_select_title_{0:D3}", index / 3 + 1);
			//最高段位の場合はサブ段位を最大にする
			if (index == GRADE_POINT.Length - 1)
				index = 2;
		}
		else {
			gradeName = "入門";
			imgName = "stage_select_title_000";
			index = 2;
		}

		int level = 0;
		// The level stays 0 below the top threshold; above it, 387680 points gives (387680 -
		// 361500) / 13090 = 2.
		if (point >= GRADE_POINT[GRADE_POINT.Length - 1])
			level = GetLevel(point);

		// MiniJSON serializes the dictionary. SubGrade is always 0 to 2, because index % 3 is
		// taken after the overrides above.
		return Json.Serialize(new Dictionary<string, object>() {
			{ "Grade", gradeName },
			{ "SubGrade", index % 3 },
			{ "imgName", imgName },
			{ "level", level }
		});
	}

	/// <summary>
	/// 最高段位を超えた分のレベルを返す
	/// </summary>
	private static int GetLevel(int point) {
		// Callers use this only at or above the top threshold; integer division floors the level,
		// so 13089 points past the threshold is still level 0.
		return (point - GRADE_POINT[GRADE_POINT.Length - 1]) / LEVELUP_POINT;
	}

	/// <summary>
	/// 牌数ごとのランク判定用スコアを返す(aRank:Aランクの基準)
	/// </summary>
	public static int CheckMaxScore(int SeltaroKazu, bool aRank) {
		// aRank true gives the A-rank floor, and false gives the higher S-rank floor. Tile counts
		// other than 48, 72 and 108 fall to the default pair of 25000 and 30000.
		if (aRank) {
			switch (SeltaroKazu) {
			case 48:  return 3000;
			case 72:  return 7000;
			case 108: return 12000;
			default:  return 25000;
			}
		}

		switch (SeltaroKazu) {
		case 48:  return 4100;
		case 72:  return 8500;
		case 108: return 15000;
		default:  return 30000;
		}
	}

	/// <summary>
	/// 牌数とスコアからランクを返す(3:S, 2:A, 1:B)
	/// </summary>
	public static int CheckRank(int SeltaroKazu, int ScoreTotal) {
		// The S test runs first because its floor is higher. Example: 72 tiles and 8000 points
		// misses 8500 but reaches 7000, so the result is 2.
		if (ScoreTotal >= CheckMaxScore(SeltaroKazu, false))
			return 3;
		if (ScoreTotal >= CheckMaxScore(SeltaroKazu, true))
			return 2;
		return 1;
	}

	/// <summary>
	/// 最高段位を超えた場合の現在レベルの下限と上限のポイントを返す
	/// </summary>
	public static int[] GetBorderExpForOverLevel(int point) {
		int maxPoint = GRADE_MAX_POINT;
		// Below the top threshold, both bounds are the threshold itself.
		if (point < maxPoint)
			return new int[] { maxPoint, maxPoint };

		int level = GetLevel(point);
		// Example: 380000 points is level 18500 / 13090 = 1, which gives the bounds 374590 and
		// 387680.
		return new int[] { maxPoint + level * LEVELUP_POINT, maxPoint + (level + 1) * LEVELUP_POINT };
	}
}

namespace ShanghaiLib
{
    /// <summary>
    /// Result of a hint query: the tiles to highlight, a message, the kind of hint and how useful
    /// the hint is judged to be.
    /// </summary>
    public class ShanghaiHintData
    {
        /// <summary>
        /// 有効か無効か
        /// </summary>
        public HintValidityType validity;
        /// <summary>
        /// ヒントの種類
        /// </summary>
        public HintType type;
        /// <summary>
        /// ヒントの元牌
        /// </summary>
        public SeltaroObject[] seltaro;
        /// <summary>
        /// 説明文字列
        /// </summary>
        public string message = string.Empty;


        public ShanghaiHintData() { }

        /// <summary>
        /// ヒントデータを構築します
        /// </summary>
        /// <param name="type">ヒントの種類</param>
        /// <param name="message">ヒントの説明文</param>
        /// <param name="seltaro">変化を表すHaiObject</param>
        public void SetData(HintType type, string message, SeltaroObject[] seltaro) {
            this.type = type;
            this.message = message;

            // SetData copies the array into a new one, so later changes to the caller's array do
            // not reach the hint; an empty or null array leaves seltaro null. validity is not
            // touched.
            if (seltaro != null && seltaro.Length > 0) {
                this.seltaro = new SeltaroObject[seltaro.Length];
                for (int i = 0; i < seltaro.Length; i++)
                    this.seltaro[i] = seltaro[i];
            }
            else
                this.seltaro = null;
        }

    }

    /// <summary>
    /// ヒント管理クラス
    /// </summary>
    public class ShanghaiHintManager
    {
        public ShanghaiManager sm;
        /// <summary>
        /// Read through sm each time, so it is null whenever sm is null; SetNewMat and
        /// GetNeedCrystalOrCrystalPiece check for that.
        /// </summary>
        public List<SeltaroObject> seltaroList { get { return sm != null ? sm.seltaroList : null; } }
        /// <summary>
        /// Set by SetNewMat; it stays null before the first stage, a case IsReserveSeltaro
        /// tolerates.
        /// </summary>
        public List<SeltaroObject> reserveList;
        /// <summary>
        /// 牌の判別情報
        /// </summary>
        public List<List<SeltaroObject>> typeList = new List<List<SeltaroObject>>();
        /// <summary>
        /// 重なり情報
        /// </summary>
        public Dictionary<StackingType, List<SeltaroNode>> stackingDic = new Dictionary<StackingType, List<SeltaroNode>>();

        //デッドロックチェッカーリスト
        private DeadlockCheckerStripNormal dlcStripNormal;
        private DeadlockCheckerStripLong dlcStripLong;
        private DeadlockCheckerStripLmodel dlcLmodel;
        private DeadlockCheckerOverlap dlcOverlap;

        //デッドロックチェッカー
        private DeadlockChecker dlc;
        /// <summary>
        /// デッドロックメッセージ
        /// </summary>
        public string deadlockMessage { get { return dlc.deadlockMessage; } }

        //メッセージ管理
        private ShanghaiHintMessageManager hintMessageManager;
        /// <summary>
        /// 自動プレイで設定された牌リスト(判定対象に含めないと余計に重なり状態を持っているように判定されてしまう)
        /// </summary>
        private List<SeltaroObject> playList;

        private HintSettingData settingData;
        public bool enabledDebugHint = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ShanghaiHintManager(ShanghaiManager shanghaiManager) {
            // Each checker receives this manager, and all four are registered with the single
            // DeadlockChecker that DeadlockCheck, IsStackingSeltaro and GetHintData query.
            sm = shanghaiManager;
            //デッドロックチェッカーのインスタンスを生成
            this.dlcStripNormal = new DeadlockCheckerStripNormal(this);
            this.dlcStripLong = new DeadlockCheckerStripLong(this);
            this.dlcLmodel = new DeadlockCheckerStripLmodel(this);
            this.dlcOverlap = new DeadlockCheckerOverlap(this);
            //デッドロックチェックのインスタンスを生成
            this.dlc = new DeadlockChecker(this);

            //デッドロックチェッカーをデッドロックに登録
            this.dlc.SetChecker(dlcStripNormal, dlcStripLong, dlcLmodel, dlcOverlap);
            this.hintMessageManager = new ShanghaiHintMessageManager();
        }

        /// <summary>
        /// ステージが変わったとき処理
        /// ステージクリア時など
        /// </summary>
        /// <param name="reserveList">予約牌</param>
        /// <param name="stackingDictionary">重なり牌情報</param>
        public void SetNewMat(List<SeltaroObject> reserveList, Dictionary<StackingType, List<SeltaroNode>> stackingDictionary) {
            // Without a ShanghaiManager nothing is rebuilt, so the previous stage's data stay in
            // place.
            if (seltaroList == null)
                return;

            typeList.Clear();

            //牌の判別情報を作成
            foreach (SeltaroObject seltaro in seltaroList) {
                List<SeltaroObject> list = null;
                foreach (List<SeltaroObject> temp in typeList) {
                    // Tiles are grouped by SeltaroType equality, meaning category and value, so each
                    // type gets one list.
                    if (temp [0].type == seltaro.type) {
                        list = temp;
                        break;
                    }
                }

                if (list == null) {
                    list = new List<SeltaroObject>();
                    typeList.Add (list);
                }
                list.Add (seltaro);
            }

            // Sorting by pairID puts tiles with the same pairID next to each other inside a type
            // group.
            foreach (List<SeltaroObject> list in typeList) {
                list.Sort (delegate(SeltaroObject A, SeltaroObject B) {
                    return A.pairID - B.pairID;
                });
            }

            //予約牌更新
            this.reserveList = new List<SeltaroObject>(reserveList);

            stackingDic.Clear();

            // Each list is copied, so later edits to the caller's lists do not change stackingDic;
            // the SeltaroNode trees themselves are shared.
            foreach(var key in stackingDictionary.Keys)
                stackingDic.Add(key, new List<SeltaroNode>(stackingDictionary[key]));

            foreach (var key in stackingDic.Keys)
                Debug.Log(key.ToString());

            //デッドロックチェッカーの情報を更新
            this.dlc.SetNewMat();

            // The auto-play tile list belongs to the previous stage and is dropped once dlc has
            // been refreshed with the new typeList, reserveList and stackingDic.
            if (playList != null)
                playList.Clear();
            playList = null;
        }
        
        /// <summary>
        /// 重なり状態の牌データ描画(デバッグ用)
        /// </summary>
        /// <param name="list">描画する牌のリスト</param>
        private void DrawDebug(List<SeltaroNode> list)
        {
            // Logs each node and only its direct children, not deeper descendants.
            foreach (SeltaroNode node in list)
            {
                Debug.Log("node:" + node.Data.id + ":" + node.Data.pairID);
                foreach (SeltaroNode child in node.getChildren())
                {
                    Debug.Log(child.Data.id + ":" + child.Data.pairID);
                }
            }
        }



        /// <summary>
        /// ヒント用設定情報の設定
        /// </summary>
        public void SetHintSettingData(HintSettingData settingData) {
            this.settingData = settingData;
        }



        /// <summary>
        /// デッドロックチェック
        /// </summary>
        public DeadlockType DeadlockCheck() {
            return this.dlc.DeadlockCheck();
        }

        /// <summary>
        /// 予約牌判定
        /// </summary>
        public bool IsReserveSeltaro(SeltaroDisplayObject seltaro) {
            // Returns false for a missing tile, or before SetNewMat has set reserveList.
            if (seltaro == null || seltaro.seltaroObject == null)
                return false;
            if (reserveList == null)
                return false;

            return reserveList.Contains(seltaro.seltaroObject);
        }

        /// <summary>
        /// 重なり牌判定
        /// </summary>
        public bool IsStackingSeltaro(SeltaroDisplayObject seltaro) {
            if (seltaro == null || seltaro.seltaroObject == null)
                return false;
            //判定に持ち込む
            return this.dlc.IsStackingSeltaro(seltaro.seltaroObject);
        }



        /// <summary>
        /// ヒント情報取得
        /// (デッドロックの数でヒントを使い分ける)
        /// </summary>
        public ShanghaiHintData GetHintData(SeltaroObject[] lastSelectedSeltaro) {
            // All three candidate sets are computed before the verdict is weighed. The order of
            // priority is Deadlock, then four of one type or the last-selected type, then Single,
            // then a plain pair, and otherwise the fallback from GetHintSeltaroOldVer.
            ShanghaiHintData res = new ShanghaiHintData();

            DeadlockType type = this.dlc.DeadlockCheck();

            SeltaroObject[] seltaroPair4 = GetHintSeltaroOfFourPairs();
            SeltaroObject[] seltaroTypePair = GetHintSeltaroOfLastSelectedSeltaroType(lastSelectedSeltaro);
            SeltaroObject[] seltaroPair = GetHintSeltaro();

            if (type == DeadlockType.Deadlock) {
                res.type = HintType.SeltaroSelect;
                res.message = this.hintMessageManager.GetMessageDeadlock();
                res.validity = HintValidityType.VeryEffective;

                if (seltaroPair != null)
                    res.seltaro = seltaroPair;
                else
                    res.seltaro = GetHintSeltaroOldVer();

            }
            else if (seltaroPair4 != null || seltaroTypePair != null) {
                res.type = HintType.SeltaroSelect;
                res.message = this.hintMessageManager.GetMessageValiditySeltaro();
                // A four-of-a-kind set wins over the last-selected-type pair when both exist.
                res.seltaro = seltaroPair4 != null ? seltaroPair4 : seltaroTypePair;
                res.validity = HintValidityType.VeryEffective;
            }
            else if (type == DeadlockType.Single) {
                res.type = HintType.SeltaroSelect;
                res.message = this.hintMessageManager.GetMessageSingleDeadlock();

                if (seltaroPair != null) {
                    res.validity = HintValidityType.Validity;
                    res.seltaro = seltaroPair;
                }
                else {
                    res.validity = HintValidityType.Invalid;
                    res.seltaro = GetHintSeltaroOldVer();
                }
            }
            else if (seltaroPair != null) {
                res.type = HintType.SeltaroSelect;
                res.message = this.hintMessageManager.GetMessageValiditySeltaro();
                res.seltaro = seltaroPair;
                res.validity = HintValidityType.VeryEffective;
            }
            else {
                res.type = HintType.SeltaroSelect;
                res.message = this.hintMessageManager.GetMessageInvalidSeltaro();
                res.seltaro = GetHintSeltaroOldVer();
                res.validity = HintValidityType.VeryInvalid;
            }


            // A final sm.checkDeadlock test on the chosen tiles can still lower any branch to
            // VeryInvalid.
            if (res.seltaro != null && sm.checkDeadlock(res.seltaro))
            {
                res.validity = HintValidityType.VeryInvalid;
            }

            return res;
        }

        /// <summary>
        /// 以下の用途に使う
        /// 1.自動プレイで選択しそのまま選択可能牌がなくなる場合に選択候補をヒントリストに教える
        /// </summary>
        /// <param name="seltaroObjects">ヒントとして使用する牌(2枚)</param>
        /// <returns></returns>
        public ShanghaiHintData MakeHintDataUseAutoPlayList(SeltaroObject[] seltaroObjects)
        {
            // Wraps the given array as it is, without copying, and always rates it VeryEffective.
            return new ShanghaiHintData()
            {
                type = HintType.SeltaroSelect,
                message = this.hintMessageManager.GetMessageValiditySeltaro(),
                seltaro = seltaroObjects,
                validity = HintValidityType.VeryEffective
            };
        }

        /// <summary>
        /// ヒント情報取得
        /// (重なりの状態に関係なくヒントを返す)
        /// </summary>
        public ShanghaiHintData GetHintDataOldVer() {
            // No deadlock check and no message; the tiles come straight from GetHintSeltaroOldVer.
            return new ShanghaiHintData() {
                type = HintType.SeltaroSelect,
                seltaro = GetHintSeltaroOldVer(),
                validity = HintValidityType.VeryInvalid
            };
        }


        /// <summary>デバッグ用 牌ごとの重なり情報取得</summary>
        public string GetSeltaroDebugInfo(SeltaroObject seltaro) {
            string ret = string.Empty;


            // reserveList must already be set, so this is only usable after SetNewMat.
            if (this.reserveList.Contains(seltaro)) {

                ret += "予約牌：";

                switch (this.GetStackingType(seltaro)) {
                case StackingType.StripABAB:
                case StackingType.StripAABB:
                case StackingType.StripABAO:
                case StackingType.StripABXXAB:
                case StackingType.StripAAXXBB:
                // Prints the pattern name without its Strip prefix; for example, StripAABB prints
                // as AABB.
                ret += GetStackingType(seltaro).ToString().Replace("Strip", string.Empty); ;
                    break;
                case StackingType.Overlap:
                // Finds the overlap tree that holds this tile and prints the z of its second and
                // then its first collected tile; the inner break leaves only the node loop.
                foreach (SeltaroNode node in stackingDic[StackingType.Overlap]) {
                    List<SeltaroObject> pairList = GetReservePairList(node);
                    if (pairList.Contains(seltaro)) {

                        ret += string.Format("Overlap:[{0}:{1}]", pairList[1].z, pairList[0].z);
                        break;
                    }
                }
                    break;
                }

            }
            else {
                ret += "非予約牌";
            }

            return ret;
        }

        /// <summary>
        /// 指定した牌が重なり配置されているタイプ
        /// </summary>
        public StackingType GetStackingType(SeltaroObject seltaro) {
            // Returns the first key, in dictionary order, whose trees hold the tile anywhere.
            foreach (StackingType type in this.stackingDic.Keys)
                if (ContainsSeltaroNode(this.stackingDic[type], seltaro))
                    return type;

            return StackingType.NoStacking;
        }

        /// <summary>ノードが含まれる場合はtrue</summary>
        public bool ContainsSeltaroNode(List<SeltaroNode> list, SeltaroObject seltaro) {
            if (list.Count == 0)
                return false;

            foreach (var node in list)
                if (ContainsSeltaroNode(node, seltaro))
                    return true;

            return false;
        }

        /// <summary>指定したノードに関連するペアノードが含まれる場合はtrue</summary>
        public bool ContainsSeltaroNode(SeltaroNode node, SeltaroObject seltaro) {
            // Compares by reference, so only the same SeltaroObject instance matches.
            List<SeltaroObject> pairList = GetReservePairList(node);

            foreach (SeltaroObject obj in pairList) {
                if (obj == seltaro) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>予約牌のペアノードリストを取得する</summary>
        public List<SeltaroObject> GetReservePairList(SeltaroNode node, List<SeltaroObject> list = null) {
            // The outermost call creates the list and returns it; nested calls add into that
            // shared list and return null. Example: a root A with child B, whose own child is A
            // again, yields [A, B], because duplicates are skipped.
            bool isEntry = false;
            if (list == null) {
                isEntry = true;
                list = new List<SeltaroObject>();
            }

            if (!list.Contains(node.Data))
                list.Add(node.Data);

            foreach (SeltaroNode child in node.getChildren()) {
                this.GetReservePairList(child, list);
            }


            if (isEntry) {
                return list;
            }
            else {
                return null;
            }
        }


        /// <summary>４枚セットある場合に自由度を上げるためにヒントを出す</summary>
        private SeltaroObject[] GetHintSeltaroOfFourPairs() {

            //選択可能な牌を取得
            SeltaroObject[] selectAbleSeltaro_Haiseki = sm.getSelectableSeltaroList(true);

            // Counts the selectable tiles per type ID, then takes the first type, in dictionary
            // order, that has exactly four.
            Dictionary<uint, int> dic = new Dictionary<uint, int>();

            //牌の判別ごとにカウント
            foreach (SeltaroObject obj in selectAbleSeltaro_Haiseki) {
                if (!dic.ContainsKey(obj.type.ID)) {
                    dic.Add(obj.type.ID, 0);
                }
                dic[obj.type.ID]++;
            }

            //4枚セットで見つからなければnull
            uint fourPairId = 0;
            foreach (var pair in dic) {
                if (pair.Value == 4) {
                    fourPairId = pair.Key;
                    break;
                }
            }

            List<SeltaroObject> res = new List<SeltaroObject>();
            // A type whose ID is 0 cannot be told apart from not found here. The result gathers
            // every tile of that type in seltaroList, not only the selectable ones.
            if (fourPairId != 0) {
                foreach (SeltaroObject seltaro in seltaroList)
                    if (seltaro.type.ID == fourPairId)
                        res.Add(seltaro);

                //牌のIDでの為重なり情報無し
                return res.ToArray();
            }

            return null;
        }

        /// <summary>
        /// 最後に選んだ牌のタイプの牌が取得可能でない場合にヒントを出す
        /// </summary>
        private SeltaroObject[] GetHintSeltaroOfLastSelectedSeltaroType(SeltaroObject[] lastSelectedSeltaro) {
            SeltaroObject[] gettables = sm.getGettbleSeltaroList();
            // Sorted by pairID so that the two tiles returned come in pair order.
            Array.Sort(gettables, (A, B) => { return A.pairID - B.pairID; });
            SeltaroObject[] res = null;
            if (lastSelectedSeltaro != null) {
                // Only lastSelectedSeltaro[0] is used; the hint is given only when exactly two
                // pickable tiles of that type remain.
                var test = Array.FindAll(gettables, x => x.type.ID == lastSelectedSeltaro[0].type.ID);
                if (test != null && test.Length == 2)
                    res = new SeltaroObject[] { test[0], test[1] };
            }
            return res;
        }

        /// <summary>
        /// ペアの牌2つのペアIDで返す
        /// ※自分以外の重なり情報は持っていない
        /// </summary>
        private SeltaroObject[] GetHintSeltaro() {
            SeltaroObject[] gettables = sm.getGettbleSeltaroList();
            // ペアIDでソート
            Array.Sort(gettables, (A, B) => { return A.pairID - B.pairID; });
            // Only the two lowest pairIDs are compared. Example: pairIDs 3, 3, 5 return the two
            // 3s, while 3, 5, 5 return null.
            SeltaroObject[] res = null;
            //ペアIDが同じなのでペアの判別が発生するが上のデッドロックチェックによってペアであっているはず（取得可能牌にあるので）
            if (gettables != null && gettables.Length >= 2 && gettables[0].pairID == gettables[1].pairID) {
                res = new SeltaroObject[] { gettables[0], gettables[1] };
            }
            return res;
        }

        /// <summary>
        /// ペアIDが最小の取得可能牌と同じ種類の牌を選択させる
        /// </summary>
        private SeltaroObject[] GetHintSeltaroOldVer() {
            SeltaroObject[] gettables = sm.getGettbleSeltaroList();
            // ペアIDでソート
            Array.Sort(gettables, (x, y) => { return x.pairID - y.pairID; });
            // Where runs lazily and never calls its predicate on an empty array, so having no
            // pickable tiles gives an empty array rather than an index error.
            var res = gettables.Where<SeltaroObject>(seltaro => seltaro.type.ID == gettables[0].type.ID);
            return new List<SeltaroObject>(res).ToArray();
        }






// -------------------------------------
// ヒント発動条件
// -------------------------------------		

        /// <summary>
        /// ヒント時系列対応版ヒント消費処理取得
        /// </summary>
        public HintMode GetActiveHintMode(int retryCount, int getSeltaroCount) {
            HintMode res = HintMode.Simple;


            return res;
        }


        /// <summary>
        /// アイコンの強調アニメーションが必要か判定
        /// </summary>
        public bool IsValidityIconImpactAnimation(int retryCount) {
            // True only on exactly the third retry, not on later ones.
            return retryCount == 3;
        }


        /// <summary>
        /// ヒントの使用に対しどれだけクリスタルを使うかを求める
        /// </summary>
        /// <returns></returns>
        public int[] GetNeedCrystalOrCrystalPiece(int retryCount, int getSeltaroCount, ShanghaiHintData hintData) {
            // Missing data yields the fixed array {0, 1} without consulting settingData.
            if (seltaroList == null || settingData == null || hintData == null)
                return new[] { 0, 1 };


            // The cost depends only on the number of tiles left in seltaroList and on the hint
            // itself.
            int leaveSeltaroKazu = seltaroList.Count;

            return settingData.crystal.GetNeedCount(leaveSeltaroKazu, hintData);

        }



        public string GetMessageHintOver() {
            return this.hintMessageManager.GetMessageHintOver();
        }

        public string GetMessageStartGuidplay() {
            return this.hintMessageManager.GetMessageStartGuidplay();
        }



        public string GetTitleNeedCrystalOrCrystalPiece() {
            return this.hintMessageManager.GetTitleNeedCrystalOrCrystalPiece();
        }

        public string GetMessageNeedCrystal(int needCrystal) {
            return this.hintMessageManager.GetMessageNeedCrystal(needCrystal);
        }

        public string GetMessageNeedCrystal(int needCrystal, int needCrystalPiece) {
            // A positive crystal count takes precedence; otherwise the crystal-piece message is
            // used.
            if (needCrystal > 0)
                return this.hintMessageManager.GetMessageNeedCrystal(needCrystal);
            else
                return this.hintMessageManager.GetMessageNeedCrystalPiece(needCrystalPiece);
        }

        public string GetMessageNeedCrystalPiece(int needCrystalPiece) {
            return this.hintMessageManager.GetMessageNeedCrystalPiece(needCrystalPiece);
        }
    
        public bool ToggleDebugHint(){
            return enabledDebugHint;
        }
    }
}
