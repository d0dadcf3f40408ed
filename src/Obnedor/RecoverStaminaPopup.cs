/*
 * Shows a two-button confirmation for spending one crystal to recover stamina, switching between a
 * normal panel and a crystal-shortage panel. Assigning ShanghaiStatus only schedules work: the
 * value is stored and the view redrawn once the open animation finishes, and any stage-select
 * scene found has its popup flag cleared. The left button either opens the shop when crystals run
 * short, closes at once when communication is off in the debug tool, or sends a crystal payment
 * through a MainStatus request and closes when the reply parses. The isPushButton flag is shared
 * by the left button, close and resume handlers so that repeat actions are ignored while one is in
 * progress.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using ShanghaiUserDataMap = System.Collections.Generic.Dictionary<string,object>;
namespace Obnedor
{
    /// <summary>
	/// 回復スタミナ確認ポップアップ
	/// </summary>
    public class RecoverStaminaPopup : SimpleTwoButtonPopup
    {
        [SerializeField]
        private GameObject normalStatusView;

        [SerializeField]
        private GameObject shortageCrystalView;

        [SerializeField]
        private GameObject statusViews;

        [SerializeField]
        private StaminaView staminaView;

        [SerializeField]
        private CrystalView crystalView;

        /** スタミナ管理情報 */
        private ShanghaiStatus shanghaiStatus;
        public System.Action OnAdVideoClick { get; set; }

        public ShanghaiStatus ShanghaiStatus
        {
            get { return this.shanghaiStatus; }
            set
            {
                // The setter replaces OnOpenFinish instead of adding to it, so a handler that Init
                // registered earlier is dropped; setting ShanghaiStatus before calling Init keeps
                // both. The getter returns the old value until the popup finishes opening, because
                // the field is written only inside this callback.
                this.OnOpenFinish = () => {
                    this.shanghaiStatus = value;
                    this.UpdateView();
                    StageSelectVer2SceneManager scene = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();

                    if (scene != null)
                    {
                        scene.isOpenStageSelectPopup = false;
                    }
                };
            }
        }
        private bool isPushButton = false;
        private AdVideoCheckButton adbutton;
        public void Init(bool useAd, string parameter2)
        {
            // The ad button is created only when the caller asks for it and the ad manager reports
            // a video ready with its cool-down finished; otherwise the popup has no ad option and
            // OnAdVideoClick is never raised.
            if( useAd && admanager.isReadyAdVideo && admanager.FinishAdCoolTime )
            {
                adbutton = admanager.CreateAdVideoCheckButton(this.gameObject, parameter2);
                adbutton.button.onClick += (SimpleButton btn) =>
                {
                    OnAdVideoClick?.Invoke();                    
                };
                // Uses += so this runs alongside whatever OnOpenFinish already holds. Unity's
                // string-based Invoke calls ShowAdButton by name 0.25 seconds after opening, so
                // renaming that method breaks the delayed animation.
                OnOpenFinish += () =>
                {
                    this.Invoke("ShowAdButton", 0.25f);
                };
            }
        }
        private void ShowAdButton()
        {
            if (adbutton != null)
            {
                adbutton.anim.Play();
            }
        }
        // サスペンドから復帰時受け取り情報を反映させる
		private void OnApplicationPause(bool pause){
			
			// Only a resume (pause == false) refreshes: the latest main status is fetched and the
			// view redrawn, and isPushButton blocks the left button until the fetch callback
			// clears it.
			if(!pause){
				if(isPushButton){ return; }
				// 多重押し対策
				isPushButton = true;
				
                CommunicationUtil.CallGetMainStatus(() =>
				{
					isPushButton = false;
					UpdateView();
				});
			}	
		}
        /** プレート表示切り替え */
        public void UpdateView()
        {
            Debug.Log("UpdateView");

            this.staminaView.UpdateView();
            // Reads the ShanghaiStatus property, so it depends on the value having been applied by
            // the setter's open callback.
            this.crystalView.CrystalCount = this.ShanghaiStatus.CrystalCnt;
            this.ChangeView();
        }

        /** プレート表示切り替え */
        private void ChangeView()
        {
            // The panel is chosen from whether one crystal is reported as sufficient: if so, the
            // normal panel shows and the status group moves to x = -70; if not, the shortage panel
            // shows at x = 0.
            bool isFill = UserDataUtil.IsSufficientCrystal(1);

            this.normalStatusView.SetActive(isFill);
            this.shortageCrystalView.SetActive(!isFill);

            if (isFill)
            {
                this.SetStatusViewsPositionX(-70);
            }
            else
            {
                this.SetStatusViewsPositionX(0);
            }
            
            // 再レイアウト用
            this.statusViews.SetActive(false);
            this.statusViews.SetActive(true);
        }

        private void SetStatusViewsPositionX(int posX)
        {
            // Transform.localPosition returns a Vector3 copy, so the copy's x is changed and then
            // the whole vector is written back.
            Vector3 newPos = this.statusViews.transform.localPosition;
            newPos.x = posX;
            this.statusViews.transform.localPosition = newPos;
        }

        /** ボタン選択ハンドラー */
        public override void OnClickLeftButton()
        {
            // Ignored while a payment request or a close already holds the flag.
            if(this.isPushButton) {return;}
            if (!UserDataUtil.IsSufficientCrystal(1))
            {
                // 不足してたら即開く
                this.OpenShopPopup();
            }
            else
            {
                // With communication turned off in the debug tool, the popup closes through the
                // base handler and sends no payment request.
                if(false == Renvotor.DebugTool.IS_COMMUNICATION){
                    base.OnClickLeftButton();
                    return;
                }

				// Set before the request so further taps are ignored while it runs; the error path
				// retries through SendMainStatus without clearing it.
				this.isPushButton = true;
                this.SendMainStatus();
            }
        }
        public override void OnClose()
        {
            // Refuses to close while a payment request holds the flag, and sets the flag so a
            // second close is ignored.
            if(this.isPushButton) {return;}
			this.isPushButton = true;
			
			base.OnClose();
        }
		
        /** メインステータス要求 */
        private void SendMainStatus() {
            Indicator.Show();
            // In the scene named Shanghai a timeout opens a popup whose retry resends this same
            // request; in any other scene the timeout popup gets false and no retry action.
            if( SceneManager.GetActiveScene().name == "Shanghai" ) {
                Indicator.SetCallback( ()=>{
                    Indicator.OpenTimeOutPopup( true, ()=>{
                        this.SendMainStatus();
                    } );
                } );
            }
            else {
                Indicator.SetCallback( ()=>{
                    Indicator.OpenTimeOutPopup( false, null );
                } );
            }

            ShanghaiUserDataMap param = new ShanghaiUserDataMap();
            param.Add("crystal_payment", 1);
            // Turns on CommunicationUtil's debug flag only when the common manager's connection
            // type names this request.
            if( CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.RecoverStaminaPopup_SendMainStatus ) {
                CommunicationUtil.isDebug = true;
            }
            // MainStatusを要求
            CommunicationUtil.MainStatus((MFRequestData result)=>{
                // The recovery timer is stopped and the popup closed only after the reply parses
                // into MainStatus and is stored in the shared status. A parse failure leaves the
                // popup open instead, and both catch blocks show a communication error whose retry
                // reissues the request.
                try {
                    MainStatus mainStatus = new MainStatus(result);
                    // 管理UserDataへ格納
                    this.shanghaiStatus.SetMainStatus(mainStatus);

                    // ゲーム内のリカバリースタミナタイマーを止める
                    commonManager.StopRecoverStaminaTimer();
                    
                    base.OnClickLeftButton();
                }
                catch(ArgumentException e)
                {
                    PopupUtil.CommunicationError( result, true, () =>{
                        this.SendMainStatus();
                    });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }
                catch(Exception e)
                {
                    PopupUtil.CommunicationError( result, true, () =>{
                        this.SendMainStatus();
                    });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }
            
                // Runs after either branch, so the indicator stops on success and on failure
                // alike.
                Indicator.Stop();
            }
            , CommunicationUtil.CreateParam(param)
            , true
            );
        }

        /** メインステータス要求 (for HeartRepay)*/
        private void SendMainStatus_HeartRepay() {
            // Same flow as SendMainStatus, except that it sends heart_repay instead of
            // crystal_payment, sets no debug flag and does not stop the recovery timer.
            Indicator.Show();
            if( SceneManager.GetActiveScene().name == "Shanghai" ) {
                Indicator.SetCallback( ()=>{
                    Indicator.OpenTimeOutPopup( true, ()=>{
                        this.SendMainStatus_HeartRepay();
                    } );
                } );
            }
            else {
                Indicator.SetCallback( ()=>{
                    Indicator.OpenTimeOutPopup( false, null );
                } );
            }
            // MainStatusを要求
            CommunicationUtil.MainStatus((MFRequestData result)=>{
                try {
                    MainStatus mainStatus = new MainStatus(result);
                    // 管理UserDataへ格納
                    this.shanghaiStatus.SetMainStatus(mainStatus);

                    base.OnClickLeftButton();
                }
                catch(ArgumentException e)
                {
                    PopupUtil.CommunicationError( result, true, () =>{
                        this.SendMainStatus_HeartRepay();
                    });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }
                catch(Exception e)
                {
                    PopupUtil.CommunicationError( result, true, () =>{
                        this.SendMainStatus_HeartRepay();
                    });
                    DeviceConsole.Log("-SH-:Exception " + e);
                }
            
                Indicator.Stop();
            }
            , CommunicationUtil.CreateParam(new ShanghaiUserDataMap(){{ "heart_repay", 1 }})
            , true
            );
        }

        /** 補充ボタン選択ハンドラー */
        private void OnClickBuyButton()
        {
            this.OpenShopPopup();
        }

        /** ショップ画面を開く */
        private void OpenShopPopup()
        {
            // The shop is set up to redraw this popup when it closes, so after a crystal purchase
            // the shortage panel switches back to the normal one; the stage-select status view is
            // refreshed too.
            ShopPopup popup = PopupUtil.CreatePopup<ShopPopup>();
            popup.IsSameClose = true;
            popup.OnCloseFinish = () => {
                this.UpdateView();
                popup.UpdateStageSelectStatusView();
            };
        }
    }
}
