/*
 * Static helpers for the stage select screen that map stage numbers and areas to sphere prefabs,
 * boss checks, constellation blocks, colors, names, sprites and boss animations. An area's stages
 * form five blocks of 20 ending at 20, 40, 60, 80 and 100; when the area is MOUSE, every bound
 * moves up by 5, to 25 through 105. Several methods read the current area from the user's status,
 * using the hard-mode area when CommonManager reports hard mode. Area values are handled as single
 * bit flags: an area's position in Constellations is its bit index, and the next area is its value
 * shifted left by one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Obnedor;

public sealed class StageDataUtil
{
    #region 定数
    private const string STAGE_SPHERE_PREFAB_ROOT_PATH = "Prefabs/UI/StageSelect/StageSphere";
	private const string FOCUS_PREFAB_NAME = "StageSphereFocus";
	#endregion

	#region メンバ変数
	/// <summary>
	/// Fetched from CommonManager.GetInstance on first use and reused afterward; ss, by contrast,
	/// is fetched anew on every access.
	/// </summary>
	private static CommonManager _commonManager = null;
	/// <summary>
	/// Localization keys indexed by constellation position 0 to 13, the same bit index that
	/// GetConstellationIndex returns.
	/// </summary>
	private static readonly string[] Constellations = new string[]
	{
		"area_aries",
		"area_taurus",
		"area_gemini",
		"area_cancer",
		"area_leo",
		"area_virgo",
		"area_libra",
		"area_scorpio",
		"area_sagittarius",
		"area_capricorn",
		"area_aquarius",
		"area_pisces",
		"area_argo",
		"area_dragon"
	};

	/// <summary>
	/// One color per 20-stage block, indexed like CalcConstellationIndex; the dragon table holds
	/// the same five colors in a different order.
	/// </summary>
	private static readonly Color[] deactiveSphereColorTable = new Color[]
	{
		new Color(1.0f, 1.0f, 0.09f),
		new Color(1.0f, 0.5f, 1.0f),
		new Color(0.0f, 1.0f, 0.0f),
		new Color(1.0f, 0.3f, 0.4f),
		new Color(0.0f, 1.0f, 0.62f)
	};

	private static readonly Color[] deactiveDragonSphereColorTable = new Color[]
	{
		new Color(0.0f, 1.0f, 0.0f),
		new Color(0.0f, 1.0f, 0.62f),
		new Color(1.0f, 0.5f, 1.0f),
		new Color(1.0f, 1.0f, 0.09f),
		new Color(1.0f, 0.3f, 0.4f)
	};

	/// <summary>
	/// Keyed by rank 0 to 3, with rank 0 mapping to an empty sprite name; any other rank makes
	/// GetClearSphereSpriteName throw KeyNotFoundException.
	/// </summary>
	private static readonly Dictionary<int, string> rankSpriteNameMap = new Dictionary<int, string> 
	{
		{ 0, string.Empty }, 
		{ 3, "stage_select_button_level_s" }, 
		{ 2, "stage_select_button_level_a" }, 
		{ 1, "stage_select_button_on" }
	};
	#endregion

	#region  プロパティ
	/// <summary>
	/// The current CommonManager's status (see UserDataUtil).
	/// </summary>
	private static ShanghaiStatus ss
	{
		get
		{
			return UserDataUtil.GetShanghaiStatus();
		}
	}

	private static CommonManager commonManager
	{
		get
		{
			if (_commonManager == null)
			{
				_commonManager = CommonManager.GetInstance();
			}
			return _commonManager;
		}
	}

	public static int ConstellationsLength
	{
		get
		{
			return Constellations.Length;
		}
	}
	#endregion

	public static StageSphereBase CreateStageSphere(StageDataColumn stageData, GameObject parent)
    {
        // When any flag is set, the priority is locked, then cleared, then boss, then current;
        // with no flag set it is boss or deactive. Every path assigns one of these prefab names.
        bool shouldGetState = stageData.isCurrent ||
            stageData.isCleared ||
            stageData.isLock;

        string prefabName = string.Empty;

        if (shouldGetState)
        {
            if (stageData.isLock)
            {
                prefabName = "WhiteHoleStageSphere";
            }
            else if (stageData.isCleared)
            {
                prefabName = "ClearStageSphere";
            }
            else if (IsBossStage(stageData.StageNum))
            {
                prefabName = "BossStageSphere";
            }
            else if (stageData.isCurrent)
            {
                prefabName = "CurrentStageSphere";
            }
        }
        else
        {
            if (IsBossStage(stageData.StageNum))
            {
                prefabName = "BossStageSphere";
            }
            else
            {
                prefabName = "DeactiveStageSphere";
            }
        }

        var stageSphere = StageDataUtil.CreateStageSphere(prefabName, parent, stageData);

        return stageSphere;
    }

    public static StageSphereBase CreateStageSphere(string prefabName, GameObject parent, StageDataColumn stageData = null)
    {
        StageSphereBase stageSphere = null;
        // Loads Prefabs/UI/StageSelect/StageSphere/<prefabName> under parent; stageData may be
        // null, and the sphere then keeps null StageData.
        stageSphere = ShanghaiTools.CreateFromResourcePrefabInParent<StageSphereBase>
            (STAGE_SPHERE_PREFAB_ROOT_PATH + "/" + prefabName, parent);
        stageSphere.StageData = stageData;
        
        return stageSphere;
    }

    public static bool IsBossStage(int stageNum)
    {
        int areaPlusValue = 0;
        // Boss stages are the last stage of each block: 20, 40, 60, 80 and 100, or 25, 45, 65, 85
        // and 105 when the current area is MOUSE.
        SELECTED_AREA nowArea = commonManager.IsHard ? ss.CurrentAreaHard : ss.CurrentArea;

        if (nowArea == SELECTED_AREA.MOUSE)
        {
            areaPlusValue = 5;
        }

        for (int i = 0; i < 5; i++)
        {
            int num = (20 + 20 * i) + areaPlusValue;
            if (stageNum == num)
            {
                return true;
            }
        }

        return false;
    }
    public static bool IsSemiBossStage(int stageNum)
    {
        int areaPlusValue = 0;
        SELECTED_AREA nowArea = commonManager.IsHard ? ss.CurrentAreaHard : ss.CurrentArea;

        if (nowArea == SELECTED_AREA.MOUSE)
        {
            areaPlusValue = 5;
        }

        // The inner loop covers multiples of 5 up to num - 5, and each outer pass only widens that
        // range. The result is true for every multiple of 5 from 5 to 95, or up to 100 in MOUSE,
        // including block ends such as 40.
        for (int i = 0; i < 5; i++)
        {
            int num = (20 + 20 * i) + areaPlusValue;

            for (int n = num / 5 - 1, j = 0; j < n; j++)
            {
                int tempNum = 5 + 5 * j;

                if (stageNum == tempNum)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static int CalcConstellationIndex(SELECTED_AREA area, int stageNum)
	{
		int areaPlusValue = 0;
		if (area == SELECTED_AREA.MOUSE)
		{
			areaPlusValue = 5;
		}

		// Returns the block of stageNum: stage 41 passes the bounds 20 and 40 and stops at 60,
		// giving 2; in MOUSE, stage 45 gives 1. Stages past the last bound also give 4.
		for (int i = 0; i < 5; i++)
		{
			int num = (20 + 20 * i) + areaPlusValue;
			if (stageNum <= num)
			{
				return i;
			}
		}

		return 4;
	}

    public static int GetMaxStageCount(SELECTED_AREA area)
    {
        // 100 stages, or 105 in MOUSE, matching the last block bound used by the other methods.
        const int MaxCount = 100;

        int addCount = 0;
        if (area == SELECTED_AREA.MOUSE)
        {
            addCount += 5;
        }

        return MaxCount + addCount;
    }

	public static string GetClearSphereSpriteName(int rank)
	{
		return rankSpriteNameMap[rank];
	}

	public static Color CalcConstellationColor(int stageNum)
	{
		int areaPlusValue = 0;
		SELECTED_AREA nowArea = commonManager.IsHard ? ss.CurrentAreaHard : ss.CurrentArea;
		if (nowArea == SELECTED_AREA.MOUSE)
		{
			areaPlusValue = 5;
		}
		// The dragon color order is used when the normal CurrentArea is NEW_DRAGON; otherwise, or
		// when no dragon bound matches, the normal table is searched.
		if (UserDataUtil.GetShanghaiStatus().CurrentArea == SELECTED_AREA.NEW_DRAGON)
		{
			for (int i = 0; i < deactiveDragonSphereColorTable.Length; i++)
			{
				int num2 = (20 + 20 * i) + areaPlusValue;
				if (stageNum <= num2)
				{
					return deactiveDragonSphereColorTable[i];
				}
			}
		}
		for (int j = 0; j < deactiveSphereColorTable.Length; j++)
		{
			int num2 = (20 + 20 * j) + areaPlusValue;
			if (stageNum <= num2)
			{
				return deactiveSphereColorTable[j];
			}
		}

		// Reached only when stageNum is past the last bound, 100 or 105.
		throw new ArgumentOutOfRangeException();
	}

	/// <summary>
	/// 指定された星座の名前を取得します
	/// areaNo には表示する星座番号ではなくenum SELECTED_AREA の値を入れて下さい
	/// </summary>
	/// <returns>星座の名前</returns>
	/// <param name="selectArea">星座</param>
	public static string GetAreaName(SELECTED_AREA selectArea)
	{
		if (selectArea == SELECTED_AREA.NON)
		{
			throw new ArgumentException("Exception : SELECTED_AREA was NON.");
		}

		int index = GetConstellationIndex(selectArea);

		return Localization.Get(Constellations[index]);
	}
	public static string GetAreaName(int areaNo)
	{
		// Only the upper bound is checked; areaNo is a Constellations position, not a
		// SELECTED_AREA value.
		if(areaNo >= Constellations.Length)
		{
			//表示番号じゃないよ！
			throw new ArgumentException("Exception : areaNo is out of range.");
		}
		
		return Localization.Get(Constellations[areaNo]);
	}

	public static string GetConstellationSpriteName(SELECTED_AREA selectArea)
	{
		if (selectArea == SELECTED_AREA.NON)
		{
			throw new ArgumentException("Exception : SELECTED_AREA was NON.");
		}

		int index = GetConstellationIndex(selectArea);
		// The index is zero-padded to three digits, so index 4 gives stage_select_area_004.
		return string.Format("stage_select_area_{0:D3}", index);
	}

	public static int GetConstellationIndex(SELECTED_AREA selectArea)
	{
		int constellationIndex = 0;

		// Finds which of the first 14 bits the area value equals; for example a value of 8 (1 <<
		// 3) gives 3. A value that is none of these bits gives 0.
		for (int i = 0; i < 14; ++i)
		{
			if (selectArea == (SELECTED_AREA)(1 << i))
			{
				constellationIndex = i;
				break;
			}
		}

		return constellationIndex;
	}

	public static int GetConstellationIndex(int stageNum)
    {
        // Negative stages throw; otherwise this works like CalcConstellationIndex on the current
        // area taken from the user's status.
        if (stageNum < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        int areaPlusValue = 0;
        SELECTED_AREA nowArea = commonManager.IsHard ? ss.CurrentAreaHard : ss.CurrentArea;
        if (nowArea == SELECTED_AREA.MOUSE)
        {
            areaPlusValue = 5;
        }

        for (int i = 0; i < 5; i++)
        {
            int num = (20 + 20 * i) + areaPlusValue;
            if (stageNum <= num)
            {
                return i;
            }
        }
        return 4;
    }

    public static string GetRankString(STAGE_RANK stageRank)
    {
        var rankStr = string.Empty;

        switch (stageRank)
        {
            case STAGE_RANK.NON:
                rankStr = "-";
                break;
            case STAGE_RANK.B:
                rankStr = "B";
                break;
            case STAGE_RANK.A:
                rankStr = "A";
                break;
            case STAGE_RANK.S:
                rankStr = "S";
                break;
            default:
                throw new ArgumentException();
        }

        return rankStr;
    }

    public static BossAnimationControl FindBossPrefab(GameObject bosstexture, SELECTED_AREA sel_area, int Stagenum)
    {
#region ボス名テーブル
		var TextureNameTable = new Dictionary<int, string>
		{
			{ 0, "HydraAnimation" }, 
			{ 1, "CraterAnimation" }, 
			{ 2, "CorvusAnimation" }, 
			{ 3, "LynxAnimation" }, 
			{ 4, "AriesAnimation" },
			{ 5, "BootesAnimation" }, 
			{ 6, "CanisVenaticAnimation" }, 
			{ 7, "CoronaBorealisAnimation" }, 
			{ 8, "HerculesAnimation" }, 
			{ 9, "TaurusAnimation" },
			{ 10, "CanisMajorAnimation" }, 
			{ 11, "EridanusAnimation" }, 
			{ 12, "OrionAnimation" }, 
			{ 13, "LepusAnimation" }, 
			{ 14, "GeminiAnimation" },
			{ 15, "SagittaAnimation" }, 
			{ 16, "HydrusAnimation" }, 
			{ 17, "ChamaeleonAnimation" }, 
			{ 18, "PiscisAustrinusAnimation" }, 
			{ 19, "CancerAnimation" },
			{ 20, "LeoMinorAnimation" }, 
			{ 21, "CamelopardalisAnimation" }, 
			{ 22, "UrsaMinorAnimation" }, 
			{ 23, "UrsaMajorAnimation" }, 
			{ 24, "LeoAnimation" },
			{ 25, "PhoenixAnimation" }, 
			{ 26, "ApusAnimation" }, 
			{ 27, "TucanaAnimation" }, 
			{ 28, "ArgoNavisAnimation" }, 
			{ 29, "VirgoAnimation" },
			{ 30, "CassiopeiaAnimation" }, 
			{ 31, "VolansAnimation" }, 
			{ 32, "CygnusAnimation" }, 
			{ 33, "CepheusAnimation" }, 
			{ 34, "LibraAnimation" },
			{ 35, "PavoAnimation" }, 
			{ 36, "CentaurusAnimation" }, 
			{ 37, "LupusAnimation" }, 
			{ 38, "AndromedaAnimation" }, 
			{ 39, "ScorpiusAnimation" },
			{ 40, "CanisMinorAnimation" }, 
			{ 41, "VulpeculaAnimation" }, 
			{ 42, "AurigaAnimation" }, 
			{ 43, "MonocerosAnimation" }, 
			{ 44, "SagittariusAnimation" },
			{ 45, "ScutumAnimation" }, 
			{ 46, "ColumbaAnimation" }, 
			{ 47, "OphiuchusAnimation" }, 
			{ 48, "SerpensAnimation" }, 
			{ 49, "CapricornusAnimation" },
			{ 50, "AquilaAnimation" }, 
			{ 51, "DelphinusAnimation" }, 
			{ 52, "EquuleusAnimation" }, 
			{ 53, "PegasusAnimation" }, 
			{ 54, "AquariusAnimation" }, 
			{ 55, "DoradoAnimation" }, 
			{ 56, "PerseusAnimation" },
			{ 57, "GrusAnimation" }, 
			{ 58, "CetusAnimation" }, 
			{ 59, "PiscesAnimation" }, 
			{ 60, "PyxisAnimation" }, 
			{ 61, "PuppisAnimation" },
			{ 62, "VelaAnimation" }, 
			{ 63, "CarinaAnimation" }, 
			{ 64, "CruxAnimation" }, 
			{ 65, "TyphonAnimation" }, 
			{ 66, "CadmusAnimation" },
			{ 67, "RadonAnimation" }, 
			{ 68, "GoldenAnimation" }, 
			{ 69, "FireAnimation" }
		};
#endregion

        int index = 0;
        int area_index = GetConstellationIndex(sel_area);

        if (sel_area == SELECTED_AREA.MOUSE)
        {
            // TextureNameTable holds five bosses per area, in area order. In MOUSE the stage is
            // first shifted down by 5, so stage 25 gives 0 and 105 gives 4, with no area offset
            // added. In other areas, area index 2 with stage 60 gives 2 + 10 = 12.
            index = (Stagenum - 5) / 20 - 1;
        }
        else
        {
            index = (Stagenum / 20 - 1) + area_index * 5;
        }

        // Area folders are numbered from 1 with two digits, so area index 2 loads from
        // BossArea03/.
        string path = string.Format("BossArea{0:D2}/", (area_index + 1));

        BossAnimationControl lobj_BossAnimationControl 
            = ShanghaiTools.CreateFromResourcePrefabInParent<BossAnimationControl>("Prefabs/Shanghai/BossAnimation/" + path + TextureNameTable[index], bosstexture);
        // The new boss object and its children take bosstexture's layer.
        NGUITools.SetLayer(lobj_BossAnimationControl.gameObject, bosstexture.layer);

        // SetTextures is skipped only for area index 0 at stage 25.
        if (area_index > 0 || Stagenum != 25)
        {
            lobj_BossAnimationControl.SetTextures(area_index, Stagenum);
        }

        return lobj_BossAnimationControl;
    }

	public static bool TryGetNextArea(ref SELECTED_AREA refArea)
	{
		var shanghaiStatus = commonManager.IsHard ? ss.CurrentAreaHard : ss.CurrentArea;

		int selectedAreaValue = (int)shanghaiStatus;
		// The next area is the next higher bit; when that value is not a defined SELECTED_AREA,
		// false is returned and refArea keeps its value.
		selectedAreaValue <<= 1;

		Debug.Log(selectedAreaValue);
		bool isDefined = Enum.IsDefined(typeof (SELECTED_AREA), selectedAreaValue);
		if (isDefined)
		{
			refArea = (SELECTED_AREA)selectedAreaValue;
		}

		return isDefined;
	}

	public static SELECTED_AREA GetLatestArea()
	{
		var selectedAreaValues = (int[])Enum.GetValues(typeof(SELECTED_AREA));
		// Sorted in descending order, so element 0 is the largest defined area value.
		Array.Sort(selectedAreaValues, (a, b) => (b - a));
		return (SELECTED_AREA)selectedAreaValues[0];
	}

	public static SELECTED_AREA GetSelectedAreaByIndex(int index)
	{
		var selectedAreaValues = (int[])Enum.GetValues(typeof(SELECTED_AREA));
		// Sorted in ascending order, so index 0 is the smallest defined value; an index at or past
		// the number of values throws.
		Array.Sort(selectedAreaValues, (a, b) => (a - b));
		return (SELECTED_AREA)selectedAreaValues[index];
	}

	/// <summary>
	/// 引き抜き物を含んだ解放星座数の算出
	/// </summary>
	/// <param name="status"></param>
	/// <returns></returns>
	public static int CalcAreaOpenCounter(ShanghaiStatus status)
	{
		int counter = 0;	// プレイヤーが解放している星座数.
		int plusValue = 0;	// 100ステージ解放している星座にプラスする値
		// Counts MaxArea - 1 opened areas, never below 0, plus one when MaxStage has reached the
		// last stage: 100, or 105 when MaxArea is 1. MaxArea 3 with MaxStage 100 gives 3, and
		// MaxArea 1 with MaxStage 105 gives 1.
		counter = Mathf.Max(status.MaxArea - 1, 0);
		if (status.MaxArea <= 0 && status.MaxStage <= 0)
		{
			counter = 0;
		}
		if (status.MaxArea == 1)
		{
			plusValue = 5;
		}

		if (status.MaxStage == (100 + plusValue))
		{
			// 次の星座が解放できるから＋
			counter += 1;
		}

		return counter;
	}

	/// <summary>
	/// ハードモードの引き抜き物を含んだ解放星座数の算出
	/// </summary>
	/// <param name="status"></param>
	/// <returns></returns>
	public static int CalcHardAreaOpenCounter(ShanghaiStatus status)
	{
		int counter = 0;	// プレイヤーが解放している星座数.
		int plusValue = 0;	// 100ステージ解放している星座にプラスする値
		counter = Mathf.Max(status.MaxAreaHard - 1, 0);
		if (status.MaxAreaHard <= 0 && status.MaxStageHard <= 0)
		{
			counter = 0;
		}
		if (status.MaxAreaHard == 1)
		{
			plusValue = 5;
		}

		if (status.MaxStageHard == (100 + plusValue))
		{
			// 次の星座が解放できるから＋
			counter += 1;
		}

		//ハードでは最大で13個の星座しか開放されないように修正
		int normalCounter = CalcAreaOpenCounter(status);
		// Keeps hard mode one below the normal count: normal 5 and hard 5 give 4, while a normal
		// count of 14 leaves the hard count unchanged.
		if(counter >= normalCounter && 14 > normalCounter)
		{
			counter = normalCounter - 1;
		}

		return counter;
	}

	public static GameObject CreateStageSphereFocus(GameObject parent)
	{
        // Loads the focus prefab from the same folder as the stage spheres.
        return ShanghaiTools.CreateFromResourcePrefabInParent(STAGE_SPHERE_PREFAB_ROOT_PATH + "/" + FOCUS_PREFAB_NAME, parent);
	}
}
