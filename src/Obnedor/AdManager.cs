/*
 * Controls rewarded video ads through the TapjoyManager owned by CommonManager. OnInit creates a
 * CountDownTimer, restores the saved AdManagerParam and resumes the cool-down from its stored
 * remaining time; when the timer ends, the cool-down is marked finished and a video is requested
 * if stamina is low. StartAdVideoWatch shows a waiting overlay and plays the video, and
 * chk_success routes the result to the success or failure handler. That handler records the
 * result, restarts the cool-down and runs a one-shot callback. AdManagerParam holds the daily view
 * count and its date, the last ad code and its success flag, and the remaining cool-down;
 * SaveParam persists it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Obnedor{
	public sealed class AdManager : ManagerBase {

		//連打防止時間
		public const float PREPARATION_TIME_OUT_DURATION = 15.0f;

		//アドビデオのフラグ管理に使うコード
		public const int AD_VIDEO_ENABLE_STAMINA_COUNT = 4;

		public const string ADCODE_NORMAL_GAME_FEW_STAMITA = "normalFewStamina";
		public const string ADCODE_NORMAL_GAME_EMPTY_STAMINA = "normalEmptyStamina";
		public const string ADCODE_NORMAL_GAME_DEADLOCK_RETRY = "normalDeadlockRetry";
		public const string ADCODE_NORMAL_GAME_BONUS_RETRY = "normalBonusRetry";
		public const string ADCODE_NORMAL_GAME_EMPTY_RETRY = "normalEmptyRetry";

		public const string ADCODE_TIMEATTACK_EMPTY_STAMINA = "timeAttackEmptyStamina";
		public const string ADCODE_TIMEATTACK_EMPTY_STAMINA_IN_GAME = "timeAttackEmptyStaminaInGame";

		public const string ADCODE_SURVIVAL_EMPTY_STAMINA = "survivalEmptyStamina";
		
		//広告ボタンの種類
		public enum AdVideoStartButtonType
		{
			StaminaRecover,
			DeadlockRetry
		}


		public const string DISPCODE_STAGE_SELECT = "stageSelect";
		public const string DISPCODE_NORMAL_GAME = "normalShanghai";
		public const string DISPCODE_TIMEATTACK_SELECT = "timeAttackSelect";
		public const string DISPCODE_TIMEATTACK_GAME = "timeAttackShanghai";


		private const string AD_VIDEO_BUTTON_PREFABS_PATH = "Prefabs/UI/Ad/AdVideoStartButton";

		public const string AD_VIDEO_PREPARATION_PREFABS_PATH = "Prefabs/UI/Ad/AdVideoPreparation";

		private const string AD_VIDEO_CHECK_BUTTON_PREFABS_PATH = "Prefabs/UI/Ad/AdVideoCheckButton";

		private AdVideoPreparation adVideoPreparation;
		private AdVideoStartButtonType buttonType;

		/// <summary>
		/// Resolved on first use and cached; the managers below follow the same pattern.
		/// </summary>
		private CommonManager _commonManager;
		private CommonManager commonManager{
			get{
				if(_commonManager == null) _commonManager = CommonManager.GetInstance();
				return _commonManager;
			}
		}

		private DataManager _dataManager = null;
		private DataManager dataManager{
			get{
				if(_dataManager == null){
					_dataManager = commonManager.GetOptionManager<DataManager>();
				}
				return _dataManager;
			}
		}

		private OptionManager _optionManager;
		private OptionManager optionManager{
			get{
				return (_optionManager != null) ? _optionManager : _optionManager = OptionManager.Instance;
			}
		}

		/// <summary>
		/// CommonManagerで生成したTapjoyManager
		/// </summary>
		/// <value>The tapjoy manager.</value>
		private TapjoyManager tapjoyManager{
			get{
				return commonManager.tapjoyManager;
			}
		}

		/// <summary>
		/// 接続状況（TapjoyManagerの実装を参照）
		/// </summary>
		/// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
		public bool IsConnected{
			get{
				return tapjoyManager.isConnected;
			}
		}

		/// <summary>
		/// OnInit must run before MainTimer is read, since timer[0] needs the list to hold the
		/// timer it adds.
		/// </summary>
		private List<CountDownTimer> timer = new List<CountDownTimer>();
		public CountDownTimer MainTimer{
			get{
				return timer[0];
			}
		}
		
		public bool FinishAdCoolTime	{
			get;
			private set;
		}

		//1日の最大視聴回数
		public bool isCountMax{
			// The getter also rolls the day over: if the saved date's day is before today's, the
			// count resets to 0 and is saved. Example: last view yesterday at 23:00 with count 3,
			// now today at 08:00, so the count becomes 0 and this returns false; otherwise it is
			// true at 3 or more views.
			get{
				DateTime today = global::DateWatch.ConvertToday(commonManager.watch.Now);
				DateTime master = global::DateWatch.ConvertToday(adManagerParam.date);
				//時間が過ぎていたら
				if(master < today){
					//カウントリセット
					adManagerParam.count = 0;
					//時間登録
					adManagerParam.date = commonManager.watch.Now;
					SaveParam();
				}
				return (adManagerParam.count >= 3);
			}
		}

		public bool isWatchAdVideoStandby{
			get;
			private set;
		}

		public bool isWatchAdVideo{
			get;
			private set;
		}

		private AdManagerParam adManagerParam = new AdManagerParam();

		public bool canRequestVideo{
			// Checked in this order, so the daily reset inside isCountMax runs only when
			// connected.
			get{
				//接続しているか
				if(IsConnected == false) return false;

				//一日回数超えていない
				if(isCountMax == true) return false;

				return FinishAdCoolTime;
			}
		}

		public bool isReadyAdVideo
		{
			get{
				// Returns false before the logging calls below query the placement.
				if(tapjoyManager.VideoPlacement == null){
					DeviceConsole.Log("chkVideoPlacement >>> null");
					return false;
				}
				DeviceConsole.Log("");
				DeviceConsole.Log("ISContentAvailable >>> " + tapjoyManager.VideoPlacement.IsContentAvailable());
				DeviceConsole.Log("IsContentReady >>> " + tapjoyManager.VideoPlacement.IsContentReady());
				return IsConnected && tapjoyManager.VideoPlacement != null && tapjoyManager.VideoPlacement.IsContentAvailable() && tapjoyManager.VideoPlacement.IsContentReady();
			}
		}

		protected override void OnInit()
		{
			// タイマー生成
			if(timer == null) timer = new List<CountDownTimer>();
			if(timer.Count > 0){
				foreach(CountDownTimer t in timer){
					if(t != null) Destroy(t.gameObject);
				}
				timer.Clear();
			}
			CountDownTimer newTimer = NGUITools.AddChild<CountDownTimer>(gameObject);
			timer.Add(newTimer);

			adManagerParam = new AdManagerParam();
			// Restores what SaveParam last stored, including the remaining cool-down that becomes
			// the timer's startTime below.
			adManagerParam.SetJson(PlayerPrefsManager.GetAdManagerParam());
			
			MainTimer.timeMode = CountDownTimer.TimeMode.DeltaTimeWithSuspend;
			MainTimer.onComplete = MainTimerFinishEvent;
			MainTimer.startTime = adManagerParam.mainTimerCount;
			MainTimer.TimerStart();

			// Subscribes on each OnInit; the result is passed on through onConnectTapjoy.
			tapjoyManager.OnTapjoyConnectResult += delegate(bool success) {
				// ボタンを出せるかどうかの確認はここではなく、ボタンを出す場所で確認する
				if(onConnectTapjoy != null) onConnectTapjoy(success);
			};
		}
		public System.Action<bool> onConnectTapjoy = null;

		private void SaveParam(){
			// Copies the live countdown in first, so a later OnInit resumes the cool-down where it
			// left off.
			adManagerParam.mainTimerCount = MainTimer.countDown;
			PlayerPrefsManager.SetAdManagerParam(adManagerParam.GetJson());
		}

		public bool GetFlg(string code){
			// Success is reported only for the code last stored; any other code gives false.
			if(adManagerParam.code.Equals(code)){
				return adManagerParam.success;
			}
			return false;
		}

		/// <summary>
		/// コードと動画視聴成功のフラグ
		/// </summary>
		public void SetFlg(string code, bool flg){
			adManagerParam.code = code;
			adManagerParam.success = flg;
			SaveParam();
		}		

		/// <summary>
		/// 動画視聴成功フラグ
		/// </summary>
		public void SetFlg(bool flg){
			adManagerParam.success = flg;
			SaveParam();
		}

		/// <summary>
		/// Records a new code and clears its success until a result arrives.
		/// </summary>
		public void SetFlg(string code){
			adManagerParam.code = code;
			adManagerParam.success = false;
			SaveParam();
		}

		//スタミナ10分以下の場合3時間、上記は2時間
		public float GetMainTimerStartCount(){
			// Returns 10800 seconds when the status has charge entries, otherwise 7200.
			if(dataManager.ShStatus != null && dataManager.ShStatus.ChargeListCount > 0){
			  return 60f * 60f * 3f;
			}else{
			  return 60f * 60f * 2f;
			}
		}

		private void MainTimerFinishEvent(CountDownTimer timer){
			FinishAdCoolTime = true;
			DeviceConsole.Log("MainTimerFinishEvent");
			//スタミナを取得して押せる広告かどうかの判定
			//スタミナ残量が4を超えるならもうビデオなんか見なくていいのだ。
			var st = UserDataUtil.GetShanghaiStatus();
			// Requests only when stamina is 4 or less; the cool-down counts as finished either
			// way.
			if(st.StaminaCnt <= AD_VIDEO_ENABLE_STAMINA_COUNT){
				//リクエスト
				DeviceConsole.Log("MainTimerFinish VideoRequest");
				RequestAdVideo();
			}
			SaveParam();
		}
		/// <summary>
		/// CountDownTimer 開始
		/// </summary>
		public void ResetMainTimer(){
			// Clearing FinishAdCoolTime blocks RequestAdVideo and canRequestVideo until the new
			// countdown completes.
			FinishAdCoolTime = false;
			MainTimer.startTime = GetMainTimerStartCount();
			MainTimer.TimerStart();
		}

		public void AdVideoWatchingSuccess(){

			// Detaches the result handler, so a later result is not delivered through it again.
			tapjoyManager.OnVideoPlayResult = null;

			SetFlg(true);
			AdVideoWatchCountUp();
			isWatchAdVideo = false;
			// CountDownTimer開始
			ResetMainTimer();
			// Saved again because SetFlg saved before the count was raised and the timer
			// restarted.
			SaveParam();
			// Callbacks run once and are then cleared, so callers set them before each watch.
			if(onWatchAdVideoSuccess != null) onWatchAdVideoSuccess();
			onWatchAdVideoSuccess = null;

			if(adVideoPreparation != null){
				adVideoPreparation.Hide();
			}
		}

		public void AdVideoWatchingFailure(){

			tapjoyManager.OnVideoPlayResult = null;

			// Failure does not raise the daily count, but the cool-down still restarts.
			SetFlg(false);
			isWatchAdVideo = false;
			// CountDownTimer開始
			ResetMainTimer();
			
			if(adVideoPreparation != null){
				adVideoPreparation.Hide();
			}

			// The failure callback waits until the player closes this popup.
			SimplePopup sp = PopupUtil.CreatePopup<SimplePopup>(true, true);
			sp.Title = global::Localization.Get("ad_watch_video_failure_title");
			sp.Body = global::Localization.Get("ad_watch_video_failure");
			sp.OnCloseFinish = delegate() {
				if(onWatchAdVideoFailure != null) onWatchAdVideoFailure();
				onWatchAdVideoFailure = null;
			};
		}

		public System.Action onWatchAdVideoSuccess = null;
		public System.Action onWatchAdVideoFailure = null;

		private void AdVideoWatchCountUp(){
			adManagerParam.count++;
			DeviceConsole.Log("AdVideoWatching:count = " + adManagerParam.count);
		}

		/// <summary>
		/// 動画広告リクエスト
		/// </summary>
		public bool RequestAdVideo(){
			//データがなければ呼べる（最大回数もリセットされている場合がある）
			if(isCountMax == false){
				//タイマー終了後
				if(FinishAdCoolTime == true && IsConnected == true){
					//ビデオリクエスト
					tapjoyManager.RequestVideo();
					return true;
				}
			}
			// Returns false when the daily maximum is reached, the cool-down is unfinished or
			// there is no connection; the isCountMax check may first reset a stale day's count.
			return false;
		}

		/// <summary>
		/// AdVideoを開始させる？
		/// </summary>
		public void StartAdVideoWatch(){
			DeviceConsole.Log("AdManager.OnAdVideoWatch()");

			// The overlay is set up only when no watch is pending; it is created once and reused
			// until chk_success drops it.
			if(isWatchAdVideoStandby == false){
				if(adVideoPreparation == null){
					adVideoPreparation = ShanghaiTools.CreateFromResourcePrefabInParent<AdVideoPreparation>(AD_VIDEO_PREPARATION_PREFABS_PATH, commonManager.popupRoot.gameObject);
				}
				
				// Gives the overlay a 15-second limit, after which its timeout callback reports
				// the watch as failed through chk_success.
				adVideoPreparation.Init(PREPARATION_TIME_OUT_DURATION);
				
				//タイムアウトしたときのシーケンス
				adVideoPreparation.OnTimeOut = delegate() {
					// リザルトを無視する
					tapjoyManager.OnVideoPlayResult = null;
					// 動画を隠す
					tapjoyManager.HideVideo();
					// 失敗
					chk_success(false);
				};
				adVideoPreparation.Show();
			}

			// If no content is available, the video is not shown, and the overlay stays up until
			// its timeout reports failure.
			if(tapjoyManager.VideoPlacement != null && tapjoyManager.VideoPlacement.IsContentAvailable()){
				isWatchAdVideoStandby = true;
				isWatchAdVideo = true;
				tapjoyManager.OnVideoPlayResult = chk_success;
				tapjoyManager.ShowVideo();
			}
		}

		private void chk_success(bool result){
			DeviceConsole.Log("Video View result >>>" + result);
			if(result == true){
				AdVideoWatchingSuccess();
			}else{
				AdVideoWatchingFailure();
			}
			// Runs after either handler, so the next StartAdVideoWatch builds a fresh overlay.
			isWatchAdVideoStandby = false;
			if(adVideoPreparation != null){
				adVideoPreparation.Hide();
			}
			adVideoPreparation = null;
		}

		/// <summary>
		/// Saves on pause and quit so the remaining cool-down survives the app closing.
		/// </summary>
		void OnApplicationPause(bool pause){
			if(pause == true){
				SaveParam();
			}
		}

		void OnApplicationQuit(){
			SaveParam();
		}
		
		/// <summary>
		/// AdVideoを流すためのチェックボタンを作成する
		/// </summary>
		/// <returns>The ad video check button.</returns>
		/// <param name="parent">Parent.</param>
		/// <param name="parameter2">Parameter2.</param>
		public AdVideoCheckButton CreateAdVideoCheckButton(GameObject parent, string parameter2 = null){
			// A parent carrying AdVideoCheckButtonPosition may redirect the button to its anchor
			// object.
			var adVideoCheckButtonPosition = parent.GetComponent<AdVideoCheckButtonPosition>();
			if(adVideoCheckButtonPosition){
				var anchor = adVideoCheckButtonPosition.GetAnchor();
				if(anchor != null){
					parent = anchor;
				}
			}
			
			var adVideoCheckButton = ShanghaiTools.CreateFromResourcePrefabInParent<AdVideoCheckButton>(AD_VIDEO_CHECK_BUTTON_PREFABS_PATH, parent);
			adVideoCheckButton.Init(null);
			adVideoCheckButton.button.onClick = delegate(SimpleButton btn) {
				tapjoyManager.EventTouchedCharacter(parameter2);
			};
			
			// The appeared event is sent as soon as the button is created; the touched event only
			// on click.
			tapjoyManager.EventAppearedCharacter(parameter2);
			
			return adVideoCheckButton;
		}
		
		//1.値取得から！キャラが登場した
		public void EventAppearedCharacter(string parameter2 = null){
			// These wrappers forward directly to the matching TapjoyManager event methods.
			tapjoyManager.EventAppearedCharacter(parameter2);
		}
		//2.値取得！キャラが押された！
		public void EventTouchedCharacter(string parameter2 = null){
			tapjoyManager.EventTouchedCharacter(parameter2);
		}

		//3.画面遷移
		public void EventGotoShanghaiScene(string parameter1 , int value){
			tapjoyManager.EventGotoShanghaiScene(parameter1, value);
		}

		//4.オートプレイ使用の視聴広告回数取得
		public void EventUseAutoPlay(int count){
			tapjoyManager.EventUseAutoPlay(count);
		}

		//4-2.オートプレイ使用のとき、画面遷移視聴広告取得の回数取得
		public void EventUseAutoPlayFrom(string from){
			tapjoyManager.EventUseAutoPlayFrom(from);
		}

#region TAPJOY DEBUG
		public void Debug_SetFinishMainTimer(){
		}

		public void Debug_SetWatchCountZero(){
		}

		public void Debug_SetStaminaEmpty(){
		}
#endregion		
	}

}
