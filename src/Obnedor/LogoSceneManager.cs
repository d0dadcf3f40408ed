/*
 * Runs the boot sequence, with its network calls, behind the logo. It checks the storage
 * permission and the terms agreement, then requests the main status. From there it may restore the
 * purchase stage, fetches stage info, re-requests the status and stage info again while a stage
 * request reports through its second callback, and then requests news. FinishCommunication then
 * refreshes the resource list, sets the 3D view option if it has no file yet, runs FirstBoot when
 * the status says so, and starts the logo animation. Taps are ignored until the animation has
 * started. After that, the first tap ends the logo and shows the trademark, and the next tap goes
 * to Title.
 */
using UnityEngine;
using System.Collections;
using FyberPlugin;
using static Renvotor.DebugTool;

namespace Obnedor { 
	/// <summary>
	/// 表示シーンマネージャ.
	/// </summary>
	[RequireComponent(typeof(FirstBoot))]
	public class LogoSceneManager : SceneBase
	{
		/// <summary>
		/// ロゴのイベント経由アニメーション.
		/// </summary>
		[SerializeField]
		private UITweener logoTween = null;
	
		/// <summary>
		/// 商標表示オブジェクト
		/// </summary>
		[SerializeField]
		private GameObject trademark = null;

		[SerializeField]
		private GameObject skipLabel = null;

		/// <summary>
		/// ロゴアニメーションの終了フラグ.
		/// </summary>
		private bool isFinishLogoAnimation = false;

		/// <summary>
		/// Gates OnClick. PlayAnimation sets it to true, and it is set back to false while
		/// FirstBoot.Boot runs.
		/// </summary>
		private bool isFinishCommunication = false;

		// Use this for initialization
		void Start () {
			// Makes this object receive clicks that hit no UI widget, which is how OnClick gets
			// screen taps.
			UICamera.fallThrough = gameObject;

			Screen.fullScreen = false;

			//シーン変更時に変更されているので、このタイミングで多言語化
			commonManager.SetLocalize();


			//パーミッションの許可が出ているかを確認
			DeviceConsole.Log("PermissionCheckStart");
			// If the permission is missing, only the error popup is shown and the boot sequence
			// does not start from here.
			bool isEnabled = CheckPermission.CheckPermissions(new string[]{"WRITE_EXTERNAL_STORAGE"});

			if(!isEnabled){
				//所得出来ていなかった場合はここで終了
				PopupUtil.CreatePopup<PermissionErrorPopup>(true, true);
				return;
			}
			DeviceConsole.Log("PermissionCheckEnd");
			//利用に関する同意が確認出来たら初期化処理へ進む
			if(!PlayerPrefsManager.GetTermsCheck()){
				// Closing the terms popup starts the status request.
				TermsCheckPopup popup = PopupUtil.CreatePopup<TermsCheckPopup>(true, true);
				
				popup.OnCloseFinish = delegate {
					SendMainStatus();
				};
				
				return;
			}
			
			SendMainStatus();

		}

		/// <summary>
		/// ロゴのアニメーション開始
		/// </summary>
		private void PlayAnimation(){

			skipLabel.SetActive(true);

			//  Tween開始
			logoTween.enabled = true;

			isFinishCommunication = true;
		}

		
		/// <summary>
		/// 通信終了後に呼ばれる
		/// </summary>
		private void FinishCommunication(){
			Indicator.Stop();

			// The downloadable files' list is held from the boot on, so a download of all files
			// queues them at once (MyPage reads the count right after).
			Shanghai.ResourceManager.UpdateResourceList(null, true);

			//３D方式（独自の立体視）が不明な端末用 2017/5/8 ver1.1.8 追加
			if(!OptionManager.Instance.IsExistFile_3DView()){
				//ローカルデータを生成
				OptionManager.Instance.Once_Write_3DView();
				//データをセット
				OptionManager.Instance.Is3dView = SystemUtil.Is3DView();
			}

			this.CheckPrevVersion();
		}

		/// <summary>
		/// Forwards straight to FinishCommunication2.
		/// </summary>
		private void CheckPrevVersion(){
				FinishCommunication2();
		}


		private void FinishCommunication2(){
			ShanghaiStatus shStatus = UserDataUtil.GetShanghaiStatus();
			// When InitFlg is set, taps stay disabled until FirstBoot.Boot calls back. Otherwise
			// every tutorial is marked finished and the animation starts at once.
			if(shStatus.InitFlg){
				FirstBoot boot = GetComponent<FirstBoot>();

				isFinishCommunication = false;

				boot.Boot(delegate {
					PlayAnimation();
				});
			}else{
				PlayerPrefsManager.SetAllFinishTutorial(true);	
				PlayAnimation();
			}
		}

		/// <summary>
		/// ロゴアニメーション終了時に呼ばれるコールバック.
		/// </summary>
		public void OnFinishLogoAnimation()	{
			// After this, the next tap goes to OnFinishTrademarkAnimation.
			isFinishLogoAnimation = true;
			Destroy(logoTween.gameObject);
			trademark.SetActive(true);	
		}
			
		/// <summary>
		/// 商標アニメーション終了時に呼ばれるコールバック
		/// </summary>
		public void OnFinishTrademarkAnimation()
		{
			SceneChange ("Title", false, null);
		}


		/// <summary>
		/// タップが行われた事を検知する
		/// </summary>
		void OnClick()
		{

			// With communication finished, the first tap ends the logo and the second changes to
			// Title.
			if(!isFinishCommunication){
				return;
			}

			if (isFinishLogoAnimation)
			{
				OnFinishTrademarkAnimation ();
			}
			else
			{
				OnFinishLogoAnimation ();
			}
		}


		/// <summary>
		/// メインのステータスをサーバーに送信します
		/// メンテ中かどうかを確認
		/// </summary>
		private void SendMainStatus(){
			DeviceConsole.Log("SendMainStatus");
			Indicator.Show();
			// A time-out during this first request offers only quitting the application.
			Indicator.SetCallback (delegate() {
				Indicator.OpenTimeOutPopup(false, delegate() {
					Application.Quit();
				});
			});

			if (CommonManager.GetInstance ().type == ConnectionType.LogoSceneManager_SendMainStatus)
				CommunicationUtil.isDebug = true;
			
			CommunicationUtil.MainStatus (
				delegate(MFRequestData result) {
				DeviceConsole.Log (result != null ? result.errorType.ToString() : "null");
				try {
					if (result != null) {
						// There are three early exits: maintenance, a valid response with no data,
						// and an "ng" app-version result. Each stops the indicator and shows a
						// popup that either quits or opens the store update.
						if (result.errorType == MFRequestErrorType.Maintenance) {
							PopupUtil.CommunicationError(result, false, delegate () {
									Application.Quit();
							}, string.Empty);
							Indicator.Stop();
							return;
						}else if(result.errorType == MFRequestErrorType.Valid && result.data == null){
							var popup = PopupUtil.CommunicationError(result, false, delegate () {
								Application.Quit();
							}, Localization.Get("popup_error_regist_member_body"));
							if(popup is SimpleQueryPopup){
								(popup as SimpleQueryPopup).queryButtonActive = true;
							}
							Indicator.Stop();
							return;
						}else if(MFRequest.LastAppVersionResult == "ng"){
							//アプリバージョンアップチェックでNG判定だった場合。
							result.errorType |= MFRequestErrorType.AppVersion;
							PopupUtil.CommunicationError(result, false, delegate() {
								// アップデート
								// "obb_load"を"wait"にする
								PlayerPrefsManager.SetFinishOBBLoad(false);
								// ストアに飛ばす
								OpenWebPage.UpdateApp();
							}, string.Empty);
							Indicator.Stop();
							return;
						}
					}

					// A null result also reaches this line, and any exception from here on leads
					// to the quit popup.
					MainStatus status = new MainStatus(result);

					ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
					shanghaiStatus.SetMainStatus(status);
					dataManager.SetPrevAppVer(status.PrevAppVer);

					//課金復元を行う為の設定を行う 2017/4/21追加
					int p_stage = PlayerPrefsManager.GetPurchaseStage();

					// A stored purchase stage of -1 makes FirstBoot restore the stage before stage
					// info is fetched.
					if(p_stage == -1){
						FirstBoot boot = GetComponent<FirstBoot>();
						
						boot.StageRestore(delegate {
							GetStageInfo();
						});
					}else{
						//ステージ情報を取得する
						GetStageInfo();
					}

				} catch (System.ArgumentException exception) {	
					PopupUtil.CommunicationError(result, false, delegate() {
						Application.Quit();
					}, Localization.Get("popup_communication_error_body"));	

					DeviceConsole.Log("-SH-:Exception " + exception);
				} catch (System.Exception exception) {
					
					PopupUtil.CommunicationError(result, false, delegate() {
						Application.Quit();
					}, Localization.Get("popup_communication_error_body"));	
					
					DeviceConsole.Log("-SH-:Exception " + exception);
				}
				Indicator.Stop();
			}, null, false);

		}

		/// <summary>
		/// ステージ情報を取得し、ステータス情報とともに保存する.
		/// </summary>
		private void GetStageInfo(){
			StartCoroutine (_GetStageInfo ());
		}

		/// <summary>
		/// ステージ情報を取得し、ステータス情報とともに保存する.
		/// </summary>
		private IEnumerator _GetStageInfo(){
			Indicator.Show ();

			bool finish = false;
			bool isFill = false;

			ShanghaiStatus ss = dataManager.ShStatus;

			// The normal area is fetched only when MaxArea > 0. The hard area is fetched only when
			// it is unlocked and differs from the normal area, so CurrentArea 3 with
			// CurrentAreaHard 3 sends one request.
			if(ss.MaxArea > 0){	
				dataManager.stageDataManager.SendGetStageInfo(ss.CurrentArea, delegate() {
					finish = true;
				},delegate() {
					finish = true;
					isFill = true;
				});
				while(!finish)
					yield return null;
			}

			if(ss.MaxAreaHard > 0 && ss.CurrentArea != ss.CurrentAreaHard){
				finish = false;
				dataManager.stageDataManager.SendGetStageInfo(ss.CurrentAreaHard,delegate() {
					finish = true;
				},delegate() {
					finish = true;
					isFill = true;
				});

				while(!finish)
					yield return null;
			}
			
			// This is set even when isFill is true.
			ss.StageDataSync = true;

			Indicator.Stop();

			dataManager.stageDataManager.UpdateMaxStage();

			//ステージ情報の取得をしたので、ステータスの情報も更新する
			if(isFill){
				// The status request and stage fetch repeat for as long as a stage request keeps
				// reporting through its second callback. News is requested only after a pass in
				// which neither did.
				SendMainStatus2 (delegate {
					GetStageInfo();
				});
			}else{
				SendMainNews ();
			}

			yield break;
		}

		private void SendMainStatus2(System.Action callback){
			Debug.Log("<color=green>SendMainStatus2()</color>");

			// On time-out, the retry reruns this method with the same callback.
			Indicator.SetCallback (delegate() {
				Indicator.OpenTimeOutPopup(true, delegate() {
					SendMainStatus2(callback);
				});
			});
			
			CommunicationUtil.MainStatus (
				delegate(MFRequestData result) {
				// A null result or a parse exception gives a popup whose retry reruns this request
				// with the same callback.
				if(result != null){
					try {
						MainStatus status = new MainStatus(result);
						
						ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();

						shanghaiStatus.SetMainStatus(status);

						if(callback != null)
							callback();
						
					} catch (System.ArgumentException) {	
						PopupUtil.CommunicationError(result, true, delegate() {
							SendMainStatus2(callback);
						}, string.Empty);
						
					} catch (System.Exception) {
						PopupUtil.CommunicationError(result, true, delegate() {
							SendMainStatus2(callback);
						}, string.Empty);
						
					}
				}else{
					PopupUtil.CommunicationError(result, true, delegate() {
						SendMainStatus2(callback);
					}, string.Empty);
				}
			},null,false);
		}

		/// <summary>
		/// お知らせ
		/// </summary>
		private void SendMainNews(){		
			Indicator.Show();

			// On time-out, news is skipped and the boot continues straight to FinishCommunication.
			Indicator.SetCallback(delegate {
				FinishCommunication();
			});

			Indicator.ResetTimeOut();

			if (CommonManager.GetInstance ().type == ConnectionType.LogoSceneManager_SendMainNews)
				CommunicationUtil.isDebug = true;
			
			CommunicationUtil.MainNews (delegate(MFRequestData result) {
				// Parse exceptions are swallowed, so a bad news response leaves MainNews unset and
				// the boot continues.
				try {
					MainNews news = new MainNews(result);

					DataManager dataManager = UserDataUtil.GetDataManager();
					dataManager.MainNews = news;
				} catch (System.ArgumentException) {				
				} catch (System.Exception) {				
				} 
				Indicator.Stop();
				FinishCommunication();
			}, false);
		}		
	}
}
