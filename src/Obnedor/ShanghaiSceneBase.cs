/*
 * Base scene for the tile-matching game. Most game state is exposed as properties that read and
 * write a shared GameParameterBase, and Start hands that same object to each game controller.
 * Drawing, scoring, round start and background loading are forwarded to those controllers. Hints
 * follow a set order: GetPriorHintData caches a hint in priorHintData, then ShowHint either spends
 * a free hint or offers the crystal popup. ShowHintUsedCrystal moves the cached hint into
 * lastHintData and shows it, and CheckSerialHint decides whether a serial-hint run goes on. Many
 * members are virtual no-ops for derived scenes to fill.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ShanghaiLib;
using Debug = UnityEngine.Debug;

#pragma warning disable 0067

namespace Obnedor
{
/// <summary>
/// ゲームに依存するがMBのタイプの異なる脱衣麻雀を扱うのに、
/// MB違いを気にせずに扱いたい変数はこちら。
/// </summary>
public class ShanghaiSceneBase : SceneBase
{
	/// <summary>
	/// Save data version Key
	/// </summary>
	protected const string CONTINUE_DATA_VERSION_KEY = "save_data_version";

	/// <summary>
	/// ポーズ状態.
	/// </summary>
	public bool isShowPopup { get; protected set; }

	/// <summary>
	/// Signature for the tile selection listeners; OnSelectSeltaroBegin and OnSelectSeltaroEnd call
	/// them only when one is attached.
	/// </summary>
	public delegate void OnHDODelegate (SeltaroDisplayObject seltaro);

	/// <summary>
	/// 直前のヒント情報.
	/// </summary>
	protected ShanghaiHintData lastHintData
	{
		get { return _lastHintData; }
		set { _lastHintData = value; }
	}
	protected ShanghaiHintData _lastHintData = null;

	/// <summary>
	/// 直近の牌選択による、ヒント情報
	/// </summary>
	protected ShanghaiHintData priorHintData
	{
		get { return _priorHintData; }
		set { _priorHintData = value; }
	}
	protected ShanghaiHintData _priorHintData = null;

	/// <summary>
	/// 有効なヒント情報の有無.
	/// </summary>
	public bool HasValidityHintData
	{
		// True once ShowHintUsedCrystal has copied a hint from priorHintData into lastHintData.
		get { return this.lastHintData != null; }
	}

	/// <summary>
	/// 連続ヒント中かどうか?
	/// </summary>
	public bool IsSerialHint { get; protected set; }

	/// <summary>
	/// 連続ヒント回数
	/// </summary>
	public PlayCounter<int> SerialHintCount	{ get; protected set; }

	/// <summary>
	/// Shanghai Manager.
	/// </summary>
	public ShanghaiManager	sm;
	/// <summary>
	/// Holds the hint, undo and retry counters; ResetParam resets it and UpdateButtonLabel reads
	/// its hint and undo entries.
	/// </summary>
	[SerializeField]
	public GamePlayCounter Counter		= new GamePlayCounter ();

	/// <summary>
	/// 牌のバッファ
	/// </summary>
	public List<SeltaroDisplayObject>		hdoList;

	/// <summary>
	/// Undoバッファ
	/// </summary>
	protected Stack<SeltaroDisplayObjectPair>	undoBuffer { get { return gameParameter.UndoBuffer; } }
	/// <summary>
	/// 牌配置ファイル置き場
	/// </summary>
	protected byte[] datFile {
		get { return gameParameter.StageSeltaroArray; }
		set { gameParameter.StageSeltaroArray = value; }
	}

	/// <summary>
	/// 現在のステージ情報.
	/// </summary>
	protected StageDataColumn stageData {
		get { return gameParameter.CurrentStageData; }
		set { gameParameter.CurrentStageData = value; }
	}

	public int CurrentStageNum {
		// Returns 0 while no stage data is loaded.
		get { return stageData == null ? 0 : stageData.StageNum; }
	}

	/// <summary>
	/// 牌の数.
	/// </summary>
	protected int SeltaroKazu {
		get { return gameParameter.SeltaroKazu; }
		set { gameParameter.SeltaroKazu = value; }
	}
	
	/// <summary>
	/// 残りの牌の数.
	/// </summary>
	public int RestSeltaroAmount {
		// Counts live tiles through the ShanghaiManager, so sm must be assigned before this is
		// read.
		get { return this.sm.getAliveSeltaroCount (); }
	}

	protected int RankMaxNum {
		get { return ShLib.CheckMaxScore (this.SeltaroKazu, false); }
	}
	
	/// <summary>
	/// The round timer.
	/// </summary>
	protected CountUpTimer2					roundTimer {
		get { return gameParameter.RoundTimer; }
		set { gameParameter.RoundTimer = value; }
	}
	
	/// <summary>
	/// ラウンドが開始したか？
	/// </summary>
	protected bool isRoundStarted {
		get { return gameParameter.IsRoundStarted; }
		set { gameParameter.IsRoundStarted = value; }
	}

	/// <summary>
	/// 牌がクリック可能か
	/// </summary>
	protected bool isSeltaroSelectable {
		get { return gameParameter.IsSeltaroSelectable; }
		set { gameParameter.IsSeltaroSelectable = value; }
	}

	/// <summary>
	/// デッドロックしているか
	/// </summary>
	public bool IsDeadlocked {
		get { return gameParameter.IsDeadlocked; }
		set { gameParameter.IsDeadlocked = value; }
	}
	
	/// <summary>
	/// コンテニューしたかどうか.
	/// </summary>
	protected bool isContinue {
		get { return gameParameter.IsContinue; }
		set { gameParameter.IsContinue = value; }
	}
	
	/// <summary>
	/// 乱数の種を保存しておく変数
	/// </summary>
	protected int SaveRandSeed		{
		get { return gameParameter.SaveRandSeed; }
		set { gameParameter.SaveRandSeed = value; }
	}

	/// <summary>
	/// 選択された牌情報
	/// </summary>
	protected SeltaroDisplayObject selectedSeltaroObject {
		get { return gameParameter.SelectedSeltaroObject; }
		set { gameParameter.SelectedSeltaroObject = value; }
	}
	
	protected Stack<int> getScoreHistory {
		get { return gameParameter.GetScoreHistory; }
	}
	
	protected Stack<UInt16> prevCategory {
		get { return gameParameter.PrevCategory; }
	}
	
	protected Stack<UInt32> prevScoreSeltaroType {
		get { return gameParameter.PrevScoreSeltaroType; }
	}
	
	protected int ScoreSeltaroCount {
		get { return gameParameter.ScoreSeltaroCount; }
		set { gameParameter.ScoreSeltaroCount = value; }
	}
	
	protected UInt32 ScoreSeltaroType {
		get { return gameParameter.ScoreSeltaroType; }
		set { gameParameter.ScoreSeltaroType = value; }
	}
	
	protected int ScoreSeltaroCombo {
		get { return gameParameter.ScoreSeltaroCombo; }
		set { gameParameter.ScoreSeltaroCombo = value; }
	}
	
	/// <summary>
	/// 現在の累積点数
	/// </summary>
	protected int ScoreTotal		{
		get { return gameParameter.ScoreTotal; }
		set { gameParameter.ScoreTotal = value; }
	}
	
	protected UInt16 ScoreCategory {
		get { return gameParameter.ScoreCategory; }
		set { gameParameter.ScoreCategory = value; }
	}

	protected GameObject ScoreActivity {
		get { return gcScore.ScoreActivity; }
	}
	
	/// <summary>
	/// アンドゥーを使わないでやり直した回数.
	/// </summary>
	/// <value>The pure retry count.</value>
	protected int PureRetryCount {
		get { return gameParameter.PureRetryCount; }
		set { gameParameter.PureRetryCount = value; }
	}
	
	/// <summary>
	/// 重要な牌を集めるためのリスト
	/// </summary>
	protected List<ShanghaiLib.SeltaroObject> AutoPlayList {
		get { return gameParameter.AutoPlayList; }
		set { gameParameter.AutoPlayList = value; }
	}
	
	/// <summary>
	/// 重要な牌を強さ順にソートするためのソート済リスト
	/// </summary>
	/// <value>The auto play list sorted.</value>
	protected List<ShanghaiLib.SeltaroObject> AutoPlayListSorted {
		get { return gameParameter.AutoPlayListSorted; }
		set { gameParameter.AutoPlayListSorted = value; }
	}

	/// <summary>
	/// 牌の表示エリア
	/// </summary>
	protected GameObject			targetPanel {
		get { return gameParameter.SeltaroRootPanel; }
	}
	/// <summary>
	/// 牌全体のサイズ
	/// </summary>
	protected Vector2				seltaroAreaSize {
		get { return gameParameter.SeltaroAreaSize; }
	}
	protected GameObject			scoreRoot {
		get { return gameParameter.ScoreRootPanel; }
	}
	
	/// <summary>
	/// フィットモードか否か
	/// </summary>
	protected bool					isFit {
		get
		{
			return OptionManager.Instance.IsSeltaroScale;
		}
	}
	
	protected bool					isEnable3d {
		get { return OptionManager.Instance.Is3dView;  }
	}

	protected AutoPlayManager autoPlayManager {
		get { return gameParameter.AutoPlayManager; }
	}

	protected ModelBgSceneBase modelBg {
		get { return gameParameter.ModelBg;  }
		set { gameParameter.ModelBg = value; }
	}

	protected AssetBundleDownloadProgress progress {
		get { return gameParameter.Progress; }
		set { gameParameter.Progress = value; }
	}

	/// <summary>
	/// Shared state object: the protected properties above read and write it, and Start passes this
	/// same instance to every controller, so state changed through those properties lives in the
	/// object the controllers were given.
	/// </summary>
	[SerializeField] protected GameParameterBase			gameParameter;
	[SerializeField] protected GameControllerShowSeltaroView 	gcShowSeltaroView;
	[SerializeField] protected GameControllerRoundStart  	gcRoundStart;
	[SerializeField] protected GameControllerLoadNewMat  	gcLoadNewMat;
	[SerializeField] protected GameControllerLoadModelBGBase gcLoadModelBGBase;
	[SerializeField] protected GameControllerArrivalScore	gcArrivalScore;
	[SerializeField] protected GameControllerSeltaroDisappearanceEffect gcSeltaroDisappearanceEffect;
	[SerializeField] protected GameControllerScore 			gcScore;

	[SerializeField] protected GameObject					HidenCollider;
	[SerializeField] public UITexture 						GameOverFadeOut;

	public OnHDODelegate	onSelectSeltaroBeginListener;
	public OnHDODelegate	onSelectSeltaroEndListener;

	public delegate void OnUpdateDelegate();
	public OnUpdateDelegate	onRetryStage;
	public delegate void OnNewHDOListDelegate(List<SeltaroDisplayObject> hdoList);
	public OnNewHDOListDelegate	onNewHDOList;
	public OnUpdateDelegate	onAnyUserAction;

	[SerializeField] protected UICustomFontLabel hintButtonLabel;
	[SerializeField] protected UICustomFontLabel undoButtonLabel;

	/// <summary>
	/// 有効なヒントタイプを返す
	/// </summary>
	/// <value>The active hint mode.</value>
	public virtual HintMode ActiveHintMode
	{
		// The base scene uses Simple hints; with Simple, IsShowValidityIcon is false and
		// CheckSerialHint turns serial hints off.
		get { return HintMode.Simple; }
	}

	public virtual bool IsShowValidityIcon
	{
		get { return this.ActiveHintMode == HintMode.Detail; }
	}

	public virtual bool IsUnlockStage
	{
		// A stage counts as unlocked when the retry counter is infinite.
		get { return Counter.Retry.IsInfinity; }
		set { Counter.SetAllInfinity (); }
	}

	public virtual bool IsShowPossibleMenu
	{
		get
		{
			// With no collider assigned the menu is always allowed; otherwise it is allowed only
			// while the collider is inactive, and ReView switches it on.
			if (this.HidenCollider == null) return true;
			return !this.HidenCollider.activeSelf;
		}
	}

	public virtual bool IsPossibleUndo
	{
		get { return true; }
	}
	
	public virtual void ResetParam ()
	{
		// Clears the hint log along with all play counters.
		hintList.Clear ();
		this.Counter.Reset ();
	}
	
	/// <summary>
	/// ボタンのラベルを更新する．
	/// </summary>
	protected string FormatRemainingCount (GamePlayCounter.CounterData data)
	{
		// Example: 3 free uses left shows "3", while an infinite counter shows "i" whatever its
		// count.
		string result = data.RemainingFree.ToString ();
		if (data.IsInfinity)
			result = "i";

		return result;
	}
	
	public virtual void UpdateButtonLabel ()
	{
		this.hintButtonLabel.text = FormatRemainingCount (this.Counter.Hint);
		this.undoButtonLabel.text = FormatRemainingCount (this.Counter.Undo);
	}

	public virtual void ReView ()
	{
		// Hides the game-over fade and activates HidenCollider, so IsShowPossibleMenu turns false
		// afterwards.
		this.GameOverFadeOut.gameObject.SetActive (false);
		this.HidenCollider.SetActive (true);
	}

	protected virtual IEnumerator Start ()
	{
		Debug.Log ("ShanghaiSceneBase.Start()");
		// The timer is set up before the controllers; CreateRoundTimer does nothing if
		// gameParameter already holds one.
		CreateRoundTimer ();
		// Every controller gets this scene and the same gameParameter instance.
		this.gcShowSeltaroView.Init (this, gameParameter);
		this.gcRoundStart.Init (this, gameParameter);
		this.gcLoadNewMat.Init (this, gameParameter);
		this.gcLoadModelBGBase.Init (this, gameParameter);
		this.gcArrivalScore.Init (this, gameParameter);
		this.gcSeltaroDisappearanceEffect.Init (this, gameParameter);
		this.gcScore.Init (this, this.gameParameter);

		FittingSeltaroPanel.SetParam (1.0f, 0.3f, 0.1f, new Vector2 (86f, 108));

		// Retries without undo count from zero each time this scene starts.
		PureRetryCount = 0;

		yield break;
	}

	/// <summary>
	/// ヒント
	/// </summary>
	public void ShowHint ()
	{	
		// No hint UI, tiles not selectable, a popup showing or a deadlock each make the call do
		// nothing.
		if (this.hintUI == null)
		{
			Debug.LogWarning ("hintUI(HintUIManager)がnullです");
			return;
		}
		
		if (this.isSeltaroSelectable == false)
			return;
		
		if (isShowPopup)
			return;
		
		if (this.IsDeadlocked)
			return;
		
		if (lastHintData == null)
		{
			// No hint is shown yet: a free hint, or any hint during guide play, is spent at once;
			// otherwise the crystal popup is offered.
			if (this.Counter.Hint.RemainingFree > 0 || this.autoPlayManager.isGuidePlay)
			{
				// ShowHintUsedCrystal copies priorHintData into lastHintData and calls ShowHint
				// again, so GetPriorHintData must have filled priorHintData first for that second
				// call to reach the display branch below.
				ShowHintUsedCrystal ();
			}
			else
			{
				ShowHintUseCrystal ();
			}
		}
		else
		{
			// type is a flag set, so one hint can show a message and tiles together.
			if ((lastHintData.type & HintType.Message) != 0)
				this.hintUI.ShowHintMessage (lastHintData.message);
			
			if ((lastHintData.type & HintType.SeltaroSelect) != 0)
			{
				this.hintUI.ShowHintSeltaro (lastHintData.seltaro);
				
				foreach (SeltaroObject seltaro in lastHintData.seltaro)
				{
					// Tiles already removed are skipped; live ones are matched to their display
					// object by reference and marked as hinted.
					if (!seltaro.isAlive) continue;
					
					SeltaroDisplayObject hdo = this.hdoList.Find (delegate (SeltaroDisplayObject x) {
						return x.seltaroObject == seltaro;
					});
					
					if (hdo != null)
						hdo.isHint = true;
				}
			}
		}
	}

	protected void ShowHintUseCrystal ()
	{
		// The two amounts from GetNeedCrystalOrCrystalPieceOfHint go to the popup as its first and
		// second values, both for its setup and for the message text.
		int[] crystales = this.GetNeedCrystalOrCrystalPieceOfHint ();
		UseCrystalOrCrystalPiecePopup popup = 
			PopupUtil.CreatePopup<UseCrystalOrCrystalPiecePopup> (true, true);
		popup.Init (crystales[0], crystales[1]);
		popup.Title = this.sm.hint.GetTitleNeedCrystalOrCrystalPiece ();
		popup.Body = this.sm.hint.GetMessageNeedCrystal (crystales[0], crystales[1]);
		// Confirming grants one extra free hint and then spends it through ShowHintUsedCrystal.
		popup.OnLeftButtonCloseFinish = delegate {
			this.Counter.Hint.AddtionalFree++;
			ShowHintUsedCrystal ();
		};
		popup.SetUseCheckbox (true);
		// The checkbox stores the "don't confirm" choice in player prefs; when that choice is
		// already set, HideMain is called on the popup right away.
		popup.onChangeFlag = PlayerPrefsManager.SetDisableCrystalConfirmFromHint;
		if (PlayerPrefsManager.GetDisableCrystalConfirmFromHint ())
			popup.HideMain ();
	}

	protected void ShowHintUsedCrystal ()
	{
		this.lastHintData = this.priorHintData;

		// Records that a hint was used since the last check, which CheckSerialHint reads.
		this.isSerialHintBuf = true;
		// In Detail mode during a serial run, each hint adds 1 to SerialHintCount.Current, or 2
		// when the hint covers four tiles.
		if (this.ActiveHintMode == HintMode.Detail && this.IsSerialHint)
		{
			this.SerialHintCount.Current++;

			if (priorHintData.seltaro != null && priorHintData.seltaro.Length == 4)
			{
				this.SerialHintCount.Current++;
			}
		}

		// Guide play neither logs the hint nor counts it against the hint counter.
		if (!this.autoPlayManager.isGuidePlay)
		{
			this.hintList.Add (0);
			this.Counter.Hint.Current++;
		}

		ShowHint ();
		this.UpdateButtonLabel ();
	}

	/// <summary>
	/// 次のオートプレイで使用されるであろう牌REPLAYを返す．
	/// </summary>
	/// <returns>The next auto play seltaro object.</returns>
	protected SeltaroObject[] GetNextAutoPlaySeltaroObject ()
	{
		// Each undo entry holds two tiles, so sorted entries before index 2 × undo count are
		// skipped; for example, 3 undo entries skip indices 0 to 5.
		int n = this.undoBuffer.Count * 2;
		List <SeltaroObject> buf = new List<SeltaroObject>();
		if (this.AutoPlayListSorted.Count > n)
		{
			for (int i = n; i < this.AutoPlayListSorted.Count; i++)
			{
				// Collects the run of consecutive entries whose type matches the first one
				// collected, stopping at the first different type.
				if (buf.Count > 0)
				if (buf [0].type != this.AutoPlayListSorted [i].type)
					break;
				
				buf.Add (this.AutoPlayListSorted [i]);
			}
		}
		
		// For a full group of four, unselectable tiles are dropped. If one of the four is blocked,
		// the three left are sorted by ascending pairID and the highest is removed, leaving two.
		// Four selectable tiles are returned as four, and groups of other sizes are returned
		// unchanged.
		if (buf.Count == 4)
		{
			foreach (SeltaroObject obj in buf.ToArray ())
			{
				if (!obj.isSelectable) 
					buf.Remove (obj);
			}
			
			if (buf.Count == 3)
			{
				buf.Sort (delegate(SeltaroObject A, SeltaroObject B) {
					return (A.pairID - B.pairID); 
				});
				buf.RemoveAt (2);
			}
		}
		
		return buf.ToArray ();
	}
	
	/// <summary>
	/// 選択された牌を返す．Undo_Buffer.TOP
	/// </summary>
	/// <returns>The seltaro object.</returns>
	public SeltaroObject[] GetLastSelectSeltaro ()
	{
		// Null when the undo buffer is empty; otherwise the two tiles of the newest undo entry.
		if (this.undoBuffer.Count == 0)
			return null;
		
		SeltaroDisplayObjectPair top = this.undoBuffer.Peek ();
		return new SeltaroObject[]{top.seltaro1.seltaroObject, top.seltaro2.seltaroObject};
	}
	
	/// <summary>
	/// 直近に引かれた牌のヒントオブジェクトを返す．
	/// </summary>
	protected void GetPriorHintData ()
	{
		// The hint is computed once and reused until priorHintData is cleared.
		if (this.priorHintData != null)
			return;
		
		switch (this.ActiveHintMode)
		{
		case HintMode.Simple:
			Debug.Log ("<color=yellow>Hint Old Version.</color>");
			this.priorHintData = this.sm.hint.GetHintDataOldVer ();
			break;
			
		case HintMode.Detail:
			Debug.Log ("<color=yellow>Hint New Version.</color>");
			// During a serial run the hint follows the auto-play order; otherwise it is based on
			// the last matched pair.
			if (this.IsSerialHint)
			{
				this.priorHintData = 
					this.sm.hint.MakeHintDataUseAutoPlayList (this.GetNextAutoPlaySeltaroObject ());
			}
			else
			{
				this.priorHintData = this.sm.hint.GetHintData (this.GetLastSelectSeltaro ());
			} 
			break;
		}
	}

	protected void ResetSerialHint ()
	{
		// Starts a new serial run, with the counter set back to its maximum.
		this.IsSerialHint = true;
		this.isSerialHintBuf = true;
		this.SerialHintCount.Current = this.SerialHintCount.Max;
	}

	/// <summary>
	/// ヒントによる牌情報が有効か否か判定
	/// </summary>
	protected void CheckSerialHint ()
	{
		// Simple mode never keeps a serial run.
		if (this.ActiveHintMode == HintMode.Simple)
		{
			this.IsSerialHint = false;
			this.isSerialHintBuf = false;
			return;
		}

		// With no hint shown, the run survives the first check because isSerialHintBuf is still
		// true from ShowHintUsedCrystal or ResetSerialHint. Outside guide play that check clears
		// the flag, so a second check without a new hint ends the run.
		if (this.lastHintData == null)
		{
			// ヒントがなるべく来るときの動作
			if (this.isSerialHintBuf == false)
				this.IsSerialHint = false;
			
			if (!this.autoPlayManager.isGuidePlay)
				this.isSerialHintBuf = false;
		}
		else if (!ShanghaiManager.containsSeltaroObjectInList
				(this.GetLastSelectSeltaro (), this.lastHintData.seltaro))
		{
			// A shown hint ends the run when ShanghaiManager.containsSeltaroObjectInList does not
			// find the last matched pair among the hint's tiles.
			this.isSerialHintBuf = false;
			this.IsSerialHint    = false;
		}
	}

	/// <summary>
	/// ShowHintUsedCrystal adds one 0 for each hint it counts, and ResetParam clears the list.
	/// </summary>
	protected List<int>		hintList = new List<int>();

	/// <summary>
	/// Set true whenever a hint is used or a run is reset; this lets CheckSerialHint tolerate one
	/// check without a hint.
	/// </summary>
	protected bool isSerialHintBuf = true;

	protected virtual int[] GetNeedCrystalOrCrystalPieceOfHint ()
	{
		// The base amounts, read by ShowHintUseCrystal as its first and second values.
		return new int[]{ 0, 5 };
	}

	public void OnAnyUserAction ()
	{
		// Does nothing when no listener is attached.
		if (onAnyUserAction != null)
			onAnyUserAction ();
	}

	[SerializeField] private UILabel tipsLabel;
	[SerializeField] protected HintUIManager hintUI;

	protected void OnSelectSeltaroBegin (SeltaroDisplayObject seltaro)
	{
		if (this.onSelectSeltaroBeginListener != null)
			this.onSelectSeltaroBeginListener (seltaro);
	}

	protected void OnSelectSeltaroEnd (SeltaroDisplayObject seltaro)
	{
		if (onSelectSeltaroEndListener != null)
			onSelectSeltaroEndListener (seltaro);
	}

	public virtual void CreateRoundTimer ()
	{
		// Created once and stored in gameParameter, parented to this scene's object, with its
		// update and completion routed to the virtual handlers below.
		if (this.roundTimer == null) {
			this.roundTimer = NGUITools.AddChild<CountUpTimer2> (this.gameObject);
			this.roundTimer.onUpdate = RoundTimerOnUpdate;
			this.roundTimer.onComplete = RoundTimerOnComplete;
		}
	}

	protected virtual void RoundTimerOnUpdate (CountUpTimer2 timer)
	{
	}

	/// <summary>
	/// ラウンド残り時間が時限を迎えたら起動される
	/// </summary>
	/// <param name="timer">Timer.</param>
	protected virtual void RoundTimerOnComplete (CountUpTimer2 timer)
	{
	}
	
	public IEnumerator	ShowSeltaroView (bool animation)
	{
		Debug.Log ("<color=yellow>ShowSeltaroView()</color>");
		yield return gcShowSeltaroView.Show (animation);
	}
	
	protected bool RoundStart (bool newMat)
	{
		return this.gcRoundStart.RoundStart (newMat);
	}
	
	public virtual bool CreateSeltaroView (int rnd)
	{
		return true;
	}
	
	protected bool LoadNewMat (byte[] ta, float set2_rate, int stack_num, bool easy)
	{
		return gcLoadNewMat.LoadNewMat (ta, set2_rate, stack_num, easy);
	}
	
	public virtual bool OnSelectSeltaro (SeltaroDisplayObject seltaro)
	{
		return true;
	}
	
	public virtual void AllActivate ()
	{
	}

	public virtual void SeltaroPanelUpdate ()
	{
		// Refits the tile panel only when a manager and tile list exist, fit mode is on and live
		// tiles remain.
		if (this.sm == null || this.sm.seltaroList == null)
			return;

		if (!isFit)
			return;

		if (this.sm.getAliveSeltaroCount () > 0)
		{
			// The last argument is false here, since isFit was checked above.
			FittingSeltaroPanel.Fitting (targetPanel, seltaroAreaSize, true, !isFit);			
		}		
	}

	public virtual void PlayBGM (bool checkPlaying = false) {}
	
	public virtual IEnumerator NewStage (System.Action callback = null)
	{
		yield break;
	}

	protected virtual IEnumerator LoadModelBG ()
	{
		// Runs the controller's loader as a coroutine and waits for it to finish.
		yield return StartCoroutine (this.gcLoadModelBGBase.LoadModelBG ());
	}

	protected AssetBundleDownloadProgress CreateDownloadProgress ()
	{
		return this.gcLoadModelBGBase.CreateDownloadProgress ();
	}

	public virtual void UpdateCurrentScore (int score)
	{
		this.gcScore.DrawAndUpdateScore (score);
	}
	
	public virtual void ArrivalScore (GameObject[] parents, int score)
	{
		// Score pop-ups are placed under the shared score root panel.
		gcArrivalScore.Show (gameParameter.ScoreRootPanel, parents, score, null);
	}
	
	public virtual void SaveContinueData ()
	{
	}

	public virtual void ResumeContinueData ()
	{
	}

	/// <summary>
	/// 「今日の一口メモ」の表示処理
	/// </summary>
	/// <param name="tips">Tips.</param>
	protected void ShowShanghaiTips (GameObject tips)
	{
		ShowTips ();
	}

	/// <summary>
	/// TIPSを表示
	/// </summary>
	void ShowTips ()
	{
		// When the scene parameter holds no tips text, the label keeps its current text.
		string tipsText = commonManager.GetNextSceneParam<string> (NextSceneParamKey.Tips, true);
		if (tipsText != null)
		{
			this.tipsLabel.text = tipsText;
		}
	}
	
	protected virtual void OnApplicationPause (bool pause)
	{
	}

	protected virtual void OnDestroy ()
	{
	}

	/// <summary>
	/// デバッグ用パネル
	/// </summary>
	public DebugUIManager debugUI;
}
}
