/*
 * A singleton manager kept across scene loads. GetInstance creates it on demand from a Resources
 * prefab, and OnInit builds the shared services: child managers, popup and fade UI roots, the
 * optional managers listed in OptionalManagerSettings, and several countdown timers. Stamina
 * recovery, two event wait timers and a ranking countdown each run on their own CountDownTimer
 * child, whose update callbacks copy the remaining seconds into public properties and display
 * strings. Scene transitions call FadeOut and then FadeIn around a single fadeVeil, while
 * nextSceneParm carries values keyed by NextSceneParamKey across scenes and can remove them on
 * read. ResetApp destroys the persistent objects and reloads scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using Obnedor;
using Renvotor;
using Obnedor.UniLib;

[Serializable]
[RequireComponent(typeof(AudioListener))]
public class CommonManager : ManagerBase
{
	#region static field

	/// <summary>
	/// OnInit sets this field and ResetApp clears it. While it is null, GetInstance builds a new
	/// manager from the prefab.
	/// </summary>
	private static CommonManager instance = null;

	#endregion

	#region var

	public STAGE_RANK StageRank
	{
		get;
		set;
	}

	public Dictionary<NextSceneParamKey, object> nextSceneParm;

	public bool timeout;

	public DebugTool.ConnectionType type;

	public bool isDebugNull;

	public Obnedor.MFRequestErrorType debugErrorType;

	public string debugStatusCode = "2000";

	public Obnedor.PopupRoot popupRoot
	{
		get;
		private set;
	}
	public Obnedor.CurrentTimeManager CurrentTimeManager
	{
		get;
		private set;
	}

	public BlackHoleManager bhManager
	{
		get;
		private set;
	}

	public TapjoyManager tapjoyManager
	{
		get;
		private set;
	}

	public StageDataColumn SelectStageData
	{
		get;
		set;
	}

	public string UserInquiryCode
	{
		get;
		set;
	}

	/// <summary>
	/// Maps each fade type to the Resources prefab path that FadeOut loads. FadeOut silently
	/// ignores any type that has no entry here.
	/// </summary>
	public Dictionary<FadeType, string> fadeTypePrefabName = new Dictionary<FadeType, string>()
        {
            {FadeType.Normal, "Prefabs/Fade/NormalFade"},
		};

	public Obnedor.FadeVeilBase fadeVeil
	{
		get;
		private set;
	}

	//個人投資シャンハイをアンロックするスコア
	public int UnlockShanghaiPoint
	{
		get;
		private set;
	}

	//現在遊んでいるステージをクリアしているかどうか
	public bool IsCurrentStageCleared
	{
		get;
		set;
	}

	public bool IsCurrentHardStageCleared
	{
		get;
		set;
	}

	/// <summary>
	/// Reads and writes go straight to PlayerPrefsManager, so no value is held on this object.
	/// </summary>
	public bool IsHard
	{
		get
		{
			return Obnedor.PlayerPrefsManager.IsHardMode();
		}
		set
		{
			Obnedor.PlayerPrefsManager.SetHardMode(value);
		}
	}

	/// <summary>
	/// Picks the hard or normal flag, so callers can pass the current mode instead of branching
	/// themselves.
	/// </summary>
	public bool GetCurrentStageCleared(bool isHard)
	{
		if (isHard)
		{
			return IsCurrentHardStageCleared;
		}
		else
		{
			return IsCurrentStageCleared;
		}
	}

	public void SetCurrentStageCleared(bool isHard, bool isCleared)
	{
		if (isHard)
		{
			IsCurrentHardStageCleared = isCleared;
		}
		else
		{
			IsCurrentStageCleared = isCleared;
		}
	}

	private string recoverStaminaTime = string.Empty;
	public string RecoverStaminaTime
	{
		get
		{
			return recoverStaminaTime;
		}
		private set
		{
			recoverStaminaTime = value;
		}
	}

	public int BlackholePlayWaitTimeCount
	{
		get;
		set;
	}

	public int SurvivlaPlayWaitTimeCount
	{
		get;
		set;
	}

	public string BlackholePlayWaitTime
	{
		get;
		set;
	}

	public string SurvivalPlayWaitTime
	{
		get;
		set;
	}

    public Obnedor.CountDownTimer.CountDownTimerEvent OnFinishRecoverStaminaTimer
    {
        get;
        set;
    }

    public Obnedor.CountDownTimer.CountDownTimerEvent OnFinishEventPlayWaitTimer
    {
        get;
        set;
    }

	public bool IsGiveUpMainGame
	{
		get;
		set;
	}
	/// <summary>
	/// True when no ranking timer exists or its countdown is at or below zero. That means before
	/// StartRankingClearCountDown has run, and again once the countdown reaches zero.
	/// </summary>
	public bool isRankingDataDelete
	{
		get
		{
			//少しキモい
			if( rankingDataDeleteTimer == null )
			{
				return true;
			}

			return rankingDataDeleteTimer.countDown <= 0.0f;
		}
	}
    public GameObject fadeInOutRoot
    {
        get;
        private set;
    }
    public TouchEffectManager TouchEffectManager
    {
        get;
        private set;
    }


	public DateWatch watch { get; private set; }

	#endregion

	#region override method

	protected override void OnInit()
	{
		// Order matters here. The instance is published and kept across scenes first, and the
		// optional managers must be created before the BGM and SE managers are looked up further
		// down.
		DebugTool.IS_COMMUNICATION = true;
        Shanghai.ResourceManager.assetBundleAutoCaching = false;

		instance = this;
		DontDestroyOnLoad(this.gameObject);

		Application.targetFrameRate = 30;
		UnlockShanghaiPoint = 100;

        nextSceneParm = new Dictionary<NextSceneParamKey, object>();

        bhManager = NGUITools.AddChild<BlackHoleManager>
            (this.gameObject);
		// Restores the stored flags from PlayerPrefs. GetInt returns 0 for any key that was never
		// saved.
		bhManager.BlackHole = PlayerPrefs.GetInt("BH_ON_FLAG");
		bhManager.saveDate = PlayerPrefs.GetInt("BH_DATE_FLAG");
		bhManager.Counter = PlayerPrefs.GetInt("BH_COUNT_FLAG");
		bhManager.Limited_Flag = PlayerPrefs.GetInt("BH_LIMIT_FLAG");

		tapjoyObj = NGUITools.AddChild (this.gameObject);
		tapjoyObj.name = "TapjoyObject";

		tapjoyManager = NGUITools.AddChild<TapjoyManager> (tapjoyObj);

		//ミュートしているかどうかをユーザー設定から受け取ります
		var BGMMuteFlag = PlayerPrefs.GetInt("BGM_PRONUNCIATION_FLAG") > 0 ? true : false;
		// Any positive stored value counts as muted. Both flags are applied only after the option
		// managers exist.
		var SEMuteFlag = PlayerPrefs.GetInt("SE_PRONUNCIATION_FLAG") > 0 ? true : false;

        TouchEffectManager = NGUITools.AddChild(this.gameObject,
            touchEffectManagerPrefab).GetComponent<TouchEffectManager>();

        popupRoot = CreatePopupRoot()
            .GetComponent<Obnedor.PopupRoot>();
		CurrentTimeManager = CreateCurrentTimeManager ();

        // The fade root is set up once and then hidden. FadeOut re-activates it, and the
        // completion handler added in FadeIn hides it again.
        var fadeInOutRoot =
            ShanghaiTools.CreateFromResourcePrefab<FadeInOutUIRoot>
            ("Lib/FadeInOutUIRoot");
        fadeInOutRoot.Setup();
        fadeInOutRoot.gameObject.SetActive(false);

        this.fadeInOutRoot = fadeInOutRoot.gameObject;

        // Each optional prefab is instantiated under this object, registered by prefab name, and
        // initialized if it carries a ManagerBase. Two prefabs with the same name make
        // Dictionary.Add throw.
        if (OptionalManagerSettings.Prefabs != null)
        {
            foreach (GameObject prefab in OptionalManagerSettings.Prefabs)
            {
                GameObject managerObject =
                    ObnedorTools.AddChild(gameObject, prefab, false);
                optionManagers.Add(prefab.name, managerObject);

                ManagerBase Manager = managerObject.GetComponent<ManagerBase>();
                if (Manager)
                {
                    Manager.Initialize();
                }
            }		
        }

        // GetOptionManager returns null when no registered manager has the component. These lines
        // therefore need BGMManager and SEManager prefabs listed in the settings asset.
        BGMManager bgmManager = GetOptionManager<BGMManager>();
        bgmManager.muteFlag = BGMMuteFlag;

        SEManager seManager = GetOptionManager<SEManager>();
        seManager.muteFlag = SEMuteFlag;

		// The three gameplay timers run in DeltaTimeWithSuspend mode; the ranking timer created
		// below keeps its default mode.
		staminaRecoverTimer = NGUITools.AddChild<
            Obnedor.CountDownTimer> (this.gameObject);
		staminaRecoverTimer.timeMode = Obnedor.CountDownTimer.TimeMode.
            DeltaTimeWithSuspend;

		blackholePlayWaitTimer = NGUITools.AddChild<
            Obnedor.CountDownTimer> (this.gameObject);
		blackholePlayWaitTimer.timeMode =
            Obnedor.CountDownTimer.TimeMode.DeltaTimeWithSuspend;

		survivalPlayWaitTimer = NGUITools.AddChild<
            Obnedor.CountDownTimer> (this.gameObject);
		survivalPlayWaitTimer.timeMode =
            Obnedor.CountDownTimer.TimeMode.DeltaTimeWithSuspend;

		rankingDataDeleteTimer = NGUITools.AddChild<
            Obnedor.CountDownTimer> (this.gameObject);

		watch = NGUITools.AddChild<DateWatch> (this.gameObject);
		watch.SetDate (DateUtil.Now, true);
	}

	#endregion

	#region public method

	public void SetLocalize()
	{
		Localization.language = UnityEngine.SystemLanguage.Japanese.ToString ();
	}

	void Update()
	{
	}

    /// <summary>
    /// Loads the prefab from Resources and keeps the instance across scene loads, so ResetApp has
    /// to destroy it explicitly.
    /// </summary>
    private Obnedor.CurrentTimeManager CreateCurrentTimeManager()
	{
		var obj = Resources.Load ("Lib/CurrentTimeManager")as GameObject;
        var mgr = GameObject.Instantiate(obj)
            .GetComponent<Obnedor.CurrentTimeManager>();
		DontDestroyOnLoad (mgr.gameObject);
		return mgr;
			
	}

    /// <summary>
    /// Reuses an existing PopupRoot whose object is tagged "PopupGUI", keeping the last match
    /// found. If there is none, it instantiates the popup UI prefab and keeps that prefab's top
    /// object across loads. The returned object is the one that holds PopupRoot, which may be a
    /// child of the persistent object.
    /// </summary>
    private GameObject CreatePopupRoot()
    {
        GameObject popupRoot = null;
        var objs = FindObjectsOfType(typeof(Obnedor.PopupRoot));
        if (objs.Length > 0)
        {
            foreach (var obj in objs)
            {
                // FindObjectsOfType returns components, so the owning game object is taken from
                // each element.
                var o = ((Component)obj).gameObject;
                if (o != null)
                {
                    if (o.tag == "PopupGUI")
                    {
                        popupRoot = o;
                    }
                }
            }
        }

        if (popupRoot == null)
        {
            var obj = Resources.Load("Lib/GamePopupUIRoot") as GameObject;
            var go = GameObject.Instantiate(obj);
            popupRoot = go.GetComponentInChildren
                <Obnedor.PopupRoot>().gameObject;
            DontDestroyOnLoad(go);
        }
        return popupRoot;
    }

	/// <summary>
	/// Returns without doing anything if the type has no prefab or a veil already exists, so only
	/// one fade runs at a time. The veil is created under the UIPanel inside the fade root.
	/// </summary>
	public void FadeOut(bool isShowTips,FadeType type = FadeType.Normal)
	{
		if (!fadeTypePrefabName.ContainsKey(type) ||
            this.fadeVeil != null) return;

        fadeInOutRoot.SetActive(true);

        this.fadeVeil = ShanghaiTools.CreateFromResourcePrefabInParent
            <FadeVeilBase>(fadeTypePrefabName[type], fadeInOutRoot.
            GetComponentInChildren<UIPanel>().gameObject);

		this.fadeVeil.FadeOut ();

		// Showing tips requires the veil prefab to carry a NormalFade component.
		if (isShowTips) 
        {
			var normalFade = this.fadeVeil.GetComponent<NormalFade> ();
			normalFade.ShowTips ();
		}
	}

    /// <summary>
    /// Returns false when there is no veil. Otherwise, when the fade-in finishes, the handler
    /// clears fadeVeil and hides the root, which lets FadeOut create a new veil.
    /// </summary>
    public bool FadeIn()
    {
        if (this.fadeVeil != null)
        {
            fadeVeil.FadeIn();
            fadeVeil.onFadeInFinished += () => 
            {
                fadeVeil = null;
                fadeInOutRoot.SetActive(false);
            };
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans the registered managers in dictionary enumeration order and returns the first TClass
    /// component found. Returns null if no manager has one.
    /// </summary>
    public TClass GetOptionManager<TClass>() where TClass : Component
    {
        foreach (var manager in optionManagers)
        {
            if (manager.Value.GetComponent<TClass>() != null)
            {
                return manager.Value.GetComponent<TClass>();
            }
        }
        return null;
    }


    #endregion

    #region static method

    /// <summary>
    /// Creates the manager lazily from the Resources prefab and calls Initialize on it before
    /// returning.
    /// </summary>
    public static CommonManager GetInstance()
	{
		if (instance == null)
		{
			instance = ShanghaiTools.CreateFromResourcePrefab<CommonManager>
                ("Lib/CommonManager");
			instance.Initialize ();
		}
		return instance;
	}

    /// <summary>
    /// Destroys the persistent objects this manager created, clears the singleton and reloads
    /// scene 0. The collected root list is not used.
    /// </summary>
    public static void ResetApp()
	{
		if (instance != null)
		{
			if (instance.popupRoot != null) Destroy(instance.popupRoot.transform.root.gameObject);
			if (instance.CurrentTimeManager != null) Destroy(instance.CurrentTimeManager.gameObject);
			if (instance.fadeInOutRoot != null) Destroy(instance.fadeInOutRoot);
			Destroy(instance.gameObject);
		}
		instance = null;

        var objs = FindObjectsOfType(typeof(Transform));
        var rootObjs = new List<Transform>();

        foreach (var obj in objs)
        {
            var objTransform = obj as Transform;
            if (objTransform.parent == null)
            {
                rootObjs.Add(objTransform);
            }
        }

        // Destroy is deferred to the end of the frame, so the destroyed objects still exist while
        // the root list is built and the collection runs.
        GC.Collect();
        SceneManager.LoadScene(0);
	}


	/// <summary>
	/// Starts WaitTime as a coroutine on this object and returns immediately.
	/// </summary>
	public void AfewTimeWait(float time)
	{
		StartCoroutine (WaitTime(time));
	}

	IEnumerator WaitTime(float time)
	{
		yield return new WaitForSeconds (time); 
	}

	#endregion

	#region staminaTimer

    /// <summary>
    /// Keyed by prefab name. OnInit fills it and GetOptionManager searches it.
    /// </summary>
    private Dictionary<string, GameObject> optionManagers =
        new Dictionary<string, GameObject>();

    private Obnedor.CountDownTimer staminaRecoverTimer;

    private Obnedor.CountDownTimer blackholePlayWaitTimer;

    private Obnedor.CountDownTimer survivalPlayWaitTimer;

    private Obnedor.CountDownTimer rankingDataDeleteTimer;

    [SerializeField]
    GameObject touchEffectManagerPrefab;

    GameObject tapjoyObj;

	/// <summary>
	/// Rebinds both callbacks on every call and resumes the countdown from the StaminaTime stored
	/// in the user data.
	/// </summary>
	public void SetRecoverStaminaTimer()
	{
		if (staminaRecoverTimer == null)
		{
			return;
		}


		var shanghaiData = UserDataUtil.GetShanghaiStatus();

		staminaRecoverTimer.onUpdate = 
            new Obnedor.CountDownTimer.CountDownTimerEvent
            (UpdateStaminaRecoverTimerEvent);
		staminaRecoverTimer.onComplete = 
            new Obnedor.CountDownTimer.CountDownTimerEvent
            (FinishStaminaRecoverTimerEvent);

		var time = shanghaiData.StaminaTime;

		staminaRecoverTimer.startTime = time;
		staminaRecoverTimer.TimerStart ();		
	}

	public void SetBlackholePlayWaitTimer(int time)
	{
		if (blackholePlayWaitTimer == null)
		{
			return;
		}

		blackholePlayWaitTimer.onUpdate = 
            new Obnedor.CountDownTimer.CountDownTimerEvent
            (UpdateBlackholePlayWaitTimerEvent);
		blackholePlayWaitTimer.onComplete = 
            new Obnedor.CountDownTimer.CountDownTimerEvent
            (FinishBlackholePlayWaitTimerEvent);
				 
		blackholePlayWaitTimer.startTime = time;
		blackholePlayWaitTimer.TimerStart ();
	}

	public void SetSurvivalPlayWaitTimer(int time)
	{
		if (survivalPlayWaitTimer == null)
		{
			return;
		}

		survivalPlayWaitTimer.onUpdate = 
            new Obnedor.CountDownTimer.CountDownTimerEvent
            (UpdateSurvivalPlayWaitTimerEvent);
		survivalPlayWaitTimer.onComplete = 
            new Obnedor.CountDownTimer.CountDownTimerEvent
            (FinishSurvivalPlayWaitTimerEvent);

		survivalPlayWaitTimer.startTime = time;
		survivalPlayWaitTimer.TimerStart ();
	}

	public void StopRecoverStaminaTimer()
	{
		if (staminaRecoverTimer == null)
		{
			return;
		}

		staminaRecoverTimer.OnUpdate ();
		staminaRecoverTimer.TimerStop (false);	
	}

	public void StopBlackholePlayWaitTimer()
	{
		// The count is zeroed even when no timer exists, so readers see 0 either way.
		BlackholePlayWaitTimeCount = 0;

		if (blackholePlayWaitTimer == null)
		{
			return;
		}

		blackholePlayWaitTimer.SetCount (0, true);
		blackholePlayWaitTimer.TimerStop (false);	
	}

	public void StopSurvivalPlayWaitTimer()
	{
		SurvivlaPlayWaitTimeCount = 0;

		if (survivalPlayWaitTimer == null)
		{
			return;
		}

		survivalPlayWaitTimer.SetCount (0, true);
		survivalPlayWaitTimer.TimerStop (false);	
	}

	/// <summary>
	/// Writes the remaining seconds back to StaminaTime on each update, which is where
	/// SetRecoverStaminaTimer resumes from. The display string drops the first three characters of
	/// FormatTime's output.
	/// </summary>
	private void UpdateStaminaRecoverTimerEvent(Obnedor.CountDownTimer timer)
	{
		if (!timer.isTimer)
		{
			return;
		}

		var shanghaiData = UserDataUtil.GetShanghaiStatus();

		int recoverTime = (int)timer.countDown;
		shanghaiData.StaminaTime = recoverTime;
		RecoverStaminaTime = ShanghaiTools.FormatTime (recoverTime).Substring(3);
	}

	private void UpdateBlackholePlayWaitTimerEvent(Obnedor.CountDownTimer timer)
	{
		if (!timer.isTimer)
		{
			return;
		}
			
		int waitTime = (int)timer.countDown;
		BlackholePlayWaitTimeCount = waitTime;
		// Only the first character of FormatTime's output is dropped here, while the survival
		// string further down keeps the full output.
		BlackholePlayWaitTime = ShanghaiTools.FormatTime(
            BlackholePlayWaitTimeCount).Substring(1);
	}

	private void UpdateSurvivalPlayWaitTimerEvent(Obnedor.CountDownTimer timer)
	{
		if (!timer.isTimer)
		{
			return;
		}

		int waitTime = (int)timer.countDown;
		SurvivlaPlayWaitTimeCount = waitTime;
		SurvivalPlayWaitTime = ShanghaiTools.FormatTime(
            SurvivlaPlayWaitTimeCount);
	}

	/// <summary>
	/// Each completed countdown adds one stamina point. Below the limit of 5, the next countdown
	/// restarts at 1800 seconds; otherwise the timer stops. For example, stamina 3 becomes 4 and a
	/// new 1800-second countdown starts, while 4 becomes 5 and the timer stops.
	/// </summary>
	private void FinishStaminaRecoverTimerEvent(Obnedor.CountDownTimer timer)
	{
		var shanghaiData = UserDataUtil.GetShanghaiStatus();

		shanghaiData.StaminaCnt ++;

		if (IsLimitOverStamina ()) 
		{			
			timer.TimerStop (false);
		}
		else 
		{
			shanghaiData.StaminaTime = 1800;
			SetRecoverStaminaTimer ();
		}

        if (OnFinishRecoverStaminaTimer != null)
        {
            OnFinishRecoverStaminaTimer(timer);
        }
    }

	/// <summary>
	/// Adds the count directly, without checking the limit of 5 that IsLimitOverStamina applies,
	/// and leaves the timer untouched.
	/// </summary>
	public void RecoverStamina(int recoverCount = 1)
	{
		var shanghaiData = UserDataUtil.GetShanghaiStatus();

		shanghaiData.StaminaCnt += recoverCount;
	}

	private bool IsLimitOverStamina()
	{
		var shanghaiData = UserDataUtil.GetShanghaiStatus();

		return shanghaiData.StaminaCnt >= 5;
	}

	/// <summary>
	/// Both event wait timers report through the same OnFinishEventPlayWaitTimer callback, so a
	/// handler tells them apart by the timer argument.
	/// </summary>
	private void FinishBlackholePlayWaitTimerEvent(Obnedor.CountDownTimer timer)
	{
        if (OnFinishEventPlayWaitTimer != null)
        {
            OnFinishEventPlayWaitTimer(timer);
        }
	}

	private void FinishSurvivalPlayWaitTimerEvent(Obnedor.CountDownTimer timer)
	{
        if (OnFinishEventPlayWaitTimer != null)
        {
            OnFinishEventPlayWaitTimer(timer);
        }
	}

	#endregion

	#region RankingTimer
	/// <summary>
	/// Ignored while the timer is already running, so a countdown in progress is neither restarted
	/// nor extended.
	/// </summary>
	public void StartRankingClearCountDown( int time )
	{
		if( rankingDataDeleteTimer.isTimer == false )
		{
			rankingDataDeleteTimer.startTime = time;
			rankingDataDeleteTimer.TimerStart();
		}
	}
	#endregion

	#region NextScene Param

	/// <summary>
	/// Removing first replaces any existing value for the key, instead of throwing as
	/// Dictionary.Add would on a duplicate key.
	/// </summary>
	public void AddNextSceneParam(NextSceneParamKey key, object o, bool isDeleteKey = true)
	{
		RemoveNextSceneParam (key);
		nextSceneParm.Add (key, o);
	}

	public void RemoveNextSceneParam(NextSceneParamKey key)
	{
		bool result = nextSceneParm.ContainsKey (key);

		if (result) 
		{
			nextSceneParm.Remove (key);
		}
	}

	/// <summary>
	/// 次のシーンへ渡すパラメータを取得/削除を行うメソッド
	/// key = NextSceneParamKeyを使用
	/// isDeleteKey = trueの場合 次のシーンへ渡すパラメータを削除する
	/// </summary>
	public T GetNextSceneParam<T>(NextSceneParamKey key, bool isDeleteKey = true)where T:class
	{
	   // The as cast yields null when the stored value is not a T. When isDeleteKey is true the
	   // entry is removed even in that case.
	   T result = default(T);

		bool check = nextSceneParm.ContainsKey (key);

		if (check) 
		{
			result = nextSceneParm[key] as T;

			if (isDeleteKey) 
			{
				nextSceneParm.Remove (key);
			}
		}

	    return result;
	}

	public object GetNextSceneParam(NextSceneParamKey key, bool isDeleteKey = true)
	{
		object param = null;

		if (nextSceneParm.ContainsKey(key)) 
		{
			param = nextSceneParm[key];

			if (isDeleteKey) 
			{
				nextSceneParm.Remove(key);
			}
		}

		return param;
	}

	//指定したキーが存在してるかどうか
	public bool ContainsNextSceneParam(NextSceneParamKey key)
	{
		bool check = nextSceneParm.ContainsKey (key);
		return check;
	}

	//指定したキーが存在してるかどうか 存在した場合は引数の値にデータを格納 deleteKeyがTrueの場合はデータの削除
	public bool ContainsNextSceneParam<T>(NextSceneParamKey key,bool isDelete,ref T sceneName )
	{
		sceneName = default(T);
		bool check = nextSceneParm.ContainsKey (key);

		if (check) 
		{
			// This is a direct cast, unlike the other getters. A value of another type throws
			// InvalidCastException, and a stored null with a value-type T throws
			// NullReferenceException.
			sceneName = (T)nextSceneParm[key];

			if (isDelete) 
			{
				nextSceneParm.Remove (key);
			}
		}

		return check;
	}
	#endregion
}
