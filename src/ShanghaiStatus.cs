using Obnedor;

/// <summary>
/// プレイヤーの状態: currencies, hearts, level points and progress as the server last sent them
/// (SetMainStatus), the areas being played and the stage last played in each area (kept in
/// PlayerPrefs), and flags that pass events between scenes.
/// </summary>
public class ShanghaiStatus
{
	/// <summary>エリアごとの最後に遊んだステージ</summary>
	private CurrentStageData currentStageData;

	public ShanghaiStatus()
	{
		currentStageData = new CurrentStageData();
	}

	#region サーバの値
	/// <summary>会員番号</summary>
	public int MemberId { get; private set; }
	public string Nickname { get; private set; }
	public string InviteCode { get; private set; }
	/// <summary>招待した人数</summary>
	public int InvitedCount { get; private set; }

	/// <summary>ハート(スタミナ)の数</summary>
	public int StaminaCnt { get; set; }
	/// <summary>次のハートまでの秒数</summary>
	public int StaminaTime { get; set; }
	/// <summary>クリスタル(有料と無料の合計)</summary>
	public int CrystalCnt { get; set; }
	public int CrystalFreeCnt { get; private set; }
	public int CrystalPaidCnt { get; private set; }
	/// <summary>クリスタルのかけら</summary>
	public int CrystalPieceCnt { get; set; }
	/// <summary>サーバへまだ送っていない、かけらになるポイント(このコードでは増えない)</summary>
	public int ShPoint { get; private set; }
	/// <summary>経験値</summary>
	public int LevelPoint { get; set; }

	/// <summary>一番進んだエリア(1から、0は未クリア)とそのエリアで一番進んだステージ</summary>
	public int MaxArea { get; set; }
	public int MaxStage { get; set; }
	public int MaxAreaHard { get; set; }
	public int MaxStageHard { get; set; }

	/// <summary>初回起動(会員登録直後)か</summary>
	public bool InitFlg { get; private set; }
	/// <summary>プレゼントを取り直すか</summary>
	public bool NewList { get; set; }
	/// <summary>今日のログインボーナスを受け取り済みか</summary>
	public bool LoginBonus { get; private set; }
	/// <summary>有料クリスタルの代わりにかけらを使うか</summary>
	public bool UsePiece { get; private set; }
	/// <summary>受け取れずに残っているプレゼントの数</summary>
	public int ChargeListCount { get; private set; }
	#endregion

	#region 端末の値
	/// <summary>遊んでいるエリア</summary>
	public SELECTED_AREA CurrentArea
	{
		get { return PlayerPrefsManager.GetCurrentArea(false); }
		set { PlayerPrefsManager.SetCurrentArea(false, value); }
	}

	public SELECTED_AREA CurrentAreaHard
	{
		get { return PlayerPrefsManager.GetCurrentArea(true); }
		set { PlayerPrefsManager.SetCurrentArea(true, value); }
	}

	/// <summary>遊んでいるエリアのステージ情報をサーバから取得済みか</summary>
	public bool StageDataSync { get; set; }
	/// <summary>エリアを完全クリアした(ステージ選択で演出を出す)</summary>
	public bool AreaClearFlg { get; set; }
	/// <summary>最後のエリアまで完全クリアした</summary>
	public bool AllAreaClearFlg { get; set; }
	/// <summary>最初のステージをクリアした</summary>
	public bool FirstStageClear { get; set; }
	/// <summary>最初のエリアの15ステージ目をクリアした(ブラックホール解放)</summary>
	public bool FirstFiveTeenClear { get; set; }
	#endregion

	/// <summary>
	/// サーバから受け取った状態を反映する
	/// </summary>
	public void SetMainStatus(MainStatus mainStatus)
	{
		MemberId = mainStatus.Member;
		Nickname = mainStatus.Nickname;
		InviteCode = mainStatus.InviteCode;
		InvitedCount = mainStatus.InvitedCount;
		StaminaCnt = mainStatus.Heart;
		StaminaTime = mainStatus.NextHeartRemainingTime;
		CrystalCnt = mainStatus.Crystal;
		CrystalFreeCnt = mainStatus.CrystalFree;
		CrystalPaidCnt = mainStatus.CrystalPaid;
		CrystalPieceCnt = mainStatus.PieceCrystal;
		LevelPoint = mainStatus.ExPoint;
		MaxArea = mainStatus.MaxArea;
		MaxStage = mainStatus.MaxStage;
		MaxAreaHard = mainStatus.MaxAreaHard;
		MaxStageHard = mainStatus.MaxStageHard;
		InitFlg = mainStatus.InitFlg != 0;
		NewList = mainStatus.NewList != 0;
		LoginBonus = mainStatus.Loginbonus != 0;
		UsePiece = mainStatus.UsePiece != 0;
		ChargeListCount = mainStatus.ChargeListCount;
	}

	/// <summary>
	/// 初心者か: the first area not yet played as far as the stage that opens the blackhole modes.
	/// </summary>
	public bool CheckBeginnerUser()
	{
		return MaxArea <= 1 && MaxStage < UserDataUtil.BLACKHOLE_MODE_RELEASE_CONDITION;
	}

	#region 最後に遊んだステージ
	/// <summary>
	/// 遊んでいるエリアで最後に遊んだステージ: the stage number of a cleared stage played again,
	/// -1 after playing the next stage to clear, 0 when none is kept.
	/// </summary>
	public int GetCurrentStage(bool isHard)
	{
		return currentStageData.GetCurrentStage(isHard ? CurrentAreaHard : CurrentArea, isHard);
	}

	public void SetCurrentStage(bool isHard, int stage)
	{
		SetCurrentStage(isHard, isHard ? CurrentAreaHard : CurrentArea, stage);
	}

	public void SetCurrentStage(bool isHard, SELECTED_AREA area, int stage)
	{
		currentStageData.SetCurrentStage(area, isHard, stage);
		currentStageData.Save();
	}

	/// <summary>
	/// 全エリアの最後に遊んだステージを消す
	/// </summary>
	public void ClearCurrentStage()
	{
		currentStageData.Clear();
	}
	#endregion
}
