/*
 * Confirms retrying a stage and picks one of three panels in Start: Normal when stamina suffices
 * or the stage is unlocked, ShortageStamina otherwise, and UseCrystalPiece when the scene allows
 * pieces and its extra conditions hold. The left button then does one of five things: retries for
 * free on an unlocked stage, pays a heart, pays a crystal plus a heart, opens the shop, or hands
 * the retry to the scene's crystal-piece path. Paid retries go through MainStatus requests and
 * call OnRetry and the base close only after the reply parses. The isPushButton flag, shared by
 * the button, resume and shop handlers, ignores repeat actions.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using Obnedor.UniLib;
using ShanghaiUserDataMap = System.Collections.Generic.Dictionary<string,object>;
namespace Obnedor
{
    /// <summary>
	/// リトライ確認ポップアップ
	/// </summary>
    public class RetryPopup : SimpleTwoButtonPopup
    {
        /// <summary>
		/// リトライ表示タイプ
		/// </summary>
        public enum ViewType
        {
            /** 通常 */
            Normal = 0,
            /** スタミナ不足 */
            ShortageStamina,
            /** クリスタルのカケラ消費 */
            UseCrystalPiece
        }

         [SerializeField]
        private GameObject normalStatusView;

        [SerializeField]
        private GameObject shortageStaminaStatusView;

        [SerializeField]
        private GameObject useCrystalPieceView;

        [SerializeField]
        private CrystalView crystalView;

        [SerializeField]
        private UILabel normalBodyLabel;

        [SerializeField]
        private UILabel useCrystalPieceLabel;

        [SerializeField]
        private UILabel timeLabelJa;
        
        [SerializeField]
        private UILabel timeLabelUs;
        
        [SerializeField]
        private GameObject topLabelJa;

        [SerializeField]
        private GameObject topLabelUs;

        /** リトライ表示タイプ */
        private ViewType viewType;
        private bool isPushButton = false;
        private AdVideoCheckButton adbutton;
        private ShanghaiSceneManager scene;

        public System.Action OnAdVideoClick { get; set; }

        /** 初期化処理 */
        protected override void Start() {
            base.Start();
            // The scene is looked up here, so the view and button handlers below rely on Start
            // having run first.
            this.scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();

            // Added with += so the touch-blocker release runs alongside other open handlers.
            this.OnOpenFinish += () =>{
                this.scene.EnableTouchBlocker( false );
            };

            // リトライ表示タイプ
            if( UserDataUtil.IsSufficientStamina(1) ) {
                // Stamina is checked first; an unlocked stage also gets Normal without stamina,
                // because OnClickLeftButton retries unlocked stages without any payment.
                this.viewType = ViewType.Normal;
            }
            else if(scene.IsUnlockStage) {
                this.viewType = ViewType.Normal;
            }
            else {
                this.viewType = ViewType.ShortageStamina;
            }

            // クリスタルのカケラ消費
            if (scene.UsePiece) {
                // UseCrystalPiece needs b from PlayerPrefsManager, a locked stage, fewer than one
                // free retry left and at least 30 pieces; with 29 pieces the choice made above
                // stands.
                ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
                // ポップ表示OFF?
                bool b = PlayerPrefsManager.IsDisableUseCrystalPiecePopup();
                // ON or OFF or 足りない
                bool isUseCrystalPiece = b && ss.CrystalPieceCnt >= 30;

                // カケラが使用できるか
                if (!this.scene.IsUnlockStage && scene.Counter.Retry.RemainingFree < 1 && isUseCrystalPiece) {
                    this.viewType = ViewType.UseCrystalPiece;
                }

                // 詰みの場合、ポップの後にヘルプ
                if (b && scene.IsDeadlocked) {
                    // This replaces OnCloseFinish; choosing the crystal-piece retry in
                    // OnClickLeftButton or the unlock button later replaces it again.
                    this.OnCloseFinish = () =>{
                        PopupUtil.CreatePopup<NormalDeadlockPopup>();
                    };
                }
            }

            this.UpdateView();
        }

        void Update(){
            // Each frame copies the common manager's recovery time text into the label for the
            // current language.
            UILabel timeLabel = LanguageUtil.ChoseByLanguage( timeLabelJa, timeLabelUs );
            timeLabel.text = commonManager.RecoverStaminaTime;
        }
        // サスペンドから復帰時受け取り情報を反映させる
		private void OnApplicationPause(bool pause){
			
			if(!pause){
				// On resume, the main status is refetched and the view redrawn; the flag blocks
				// the left button until the fetch callback clears it.
				if(isPushButton){ return; }
				// 多重押し対策
				isPushButton = true;
				
				CommunicationUtil.CallGetMainStatus(()=>{
					isPushButton = false;
					UpdateView();
				});
			}	
		}

        /** プレート表示切り替え */
        private void UpdateView()
        {
            // Only the current language's top label is switched on; the other keeps its prefab
            // state.
            GameObject topLabel = LanguageUtil.ChoseByLanguage(topLabelJa, topLabelUs);
            topLabel.SetActive(true);
            this.ChangeView();
            ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
            this.crystalView.CrystalCount = ss.CrystalCnt;
        }

        /** プレート表示切り替え */
        private void ChangeView()
        {
            // Only the panel for viewType is activated; this method deactivates none.
            switch (this.viewType) {
                case ViewType.Normal:
                    this.normalStatusView.SetActive(true);

                    this.normalBodyLabel.text = Localization.Get("popup_retry_body_normal_0");

                    // Locked stages append a second localized line after a newline; unlocked
                    // stages show only the first.
                    if(!this.scene.IsUnlockStage) {
                        this.normalBodyLabel.text = this.normalBodyLabel.text + "\n" + Localization.Get("popup_retry_body_normal_1");
                    }
                    break;
                case ViewType.ShortageStamina:
                    this.shortageStaminaStatusView.SetActive(true);
                    break;
                case ViewType.UseCrystalPiece:
                    this.useCrystalPieceView.SetActive(true);
                    // The 30 formatted here is the same literal as the piece threshold in Start,
                    // so the two must change together.
                    this.useCrystalPieceLabel.text = string.Format(Localization.Get("popup_retry_body_normal_2"), 30);
                    break;
            }
        }

        /** ボタン選択ハンドラー */
        public override void OnClickLeftButton()
        {
            if(this.isPushButton) {return;}

            switch (this.viewType) {
                case ViewType.Normal:
                    // FALLTHROUGH
                case ViewType.ShortageStamina:
                    // 解放済みの場合のみスタミナ
                    if(!this.scene.IsUnlockStage) {
                        // On a locked stage, with stamina one heart is paid; without stamina but
                        // with a crystal, crystal and heart are paid together; short of both, the
                        // shop opens. Payments are sent only when the debug tool's communication
                        // flag is on.
                        if (!UserDataUtil.IsSufficientStamina(1))
                        {
                            if (!UserDataUtil.IsSufficientCrystal(1))
                            {
                                // スタミナ、クリスタル不足なら即開かせる
                                this.OpenShopPopup();
                            }
                            else 
                            {
                                if(Renvotor.DebugTool.IS_COMMUNICATION){
                                    this.SendCrystalPayment();
                                }
                            }
                        }
                        else
                        {
                            if(Renvotor.DebugTool.IS_COMMUNICATION){
                                this.SendHeartPayment();
                            }
                        }
                    }
                    // 未解放ならリトライ
                    else {
                        // Unlocked stages retry at once with no payment.
                        this.OnRetry();
                        base.OnClickLeftButton();
                    }
                    break;
                case ViewType.UseCrystalPiece:
                    // OnCloseFinish is replaced, so closing hands the retry to the scene's
                    // crystal-piece path and drops any deadlock callback set in Start.
                    this.OnCloseFinish = () => {
                        this.scene.UseCrystalPieceRetry();
                    };
                    base.OnClose();
                    break;
            }
            // Set after every branch so that a second tap is ignored; it is cleared only by the
            // shop's close, the resume refresh and the payment requests' error and timeout
            // handlers.
            this.isPushButton = true;
        }
        /** ボタン選択ハンドラー */
        private void OnClickUnlockButton()
        {
            // Does nothing on an unlocked stage; otherwise this popup closes first and
            // UnlimitedItemPopup opens from its close callback.
            if (this.scene.IsUnlockStage) {
                return;
            }
            this.OnCloseFinish = () => {
                this.OpenUnlimitedItemPopup();
            };
            this.OnClose();
        }

        /** リトライ処理 */
        private void OnRetry() {
            ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
            scene.RetryStage(true);
            scene.TimeReplay();
        }

        /** 無制限ポップアップを開く */
        private void OpenUnlimitedItemPopup()
        {
            UnlimitedItemPopup popup = PopupUtil.CreatePopup<UnlimitedItemPopup>();
            // After a left-button close, SendMessage calls RetryStage and TimeReplay by name with
            // no argument. The popup's OnCloseFinish opens a fresh RetryPopup and, if the board is
            // deadlocked, chains the deadlock popup after it.
            popup.OnLeftButtonCloseFinish = () => {
                ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
                scene.SendMessage("RetryStage");
                scene.SendMessage("TimeReplay");
            };
            popup.OnCloseFinish = () => {
                RetryPopup retryPopup = PopupUtil.CreatePopup<RetryPopup>();
                ShanghaiSceneManager scene = ShanghaiTools.FindObject<ShanghaiSceneManager>();
                if(scene.IsDeadlocked) {
                    retryPopup.OnCloseFinish = () =>{
                        PopupUtil.CreatePopup<NormalDeadlockPopup>();
                    };
                }
            };
        }

        /** ショップ画面を開く */
        private void OpenShopPopup()
        {
            ShopPopup popup = PopupUtil.CreatePopup<ShopPopup>();
            popup.IsSameClose = true;
            // Closing the shop redraws this popup and clears isPushButton so the left button works
            // again.
            popup.OnCloseFinish = () => {
                this.UpdateView();
                this.isPushButton = false;
            };
        }

        /** ハート支払いリクエスト */
        private void SendHeartPayment()
        {
            Indicator.Show();
            // The timeout popup only clears isPushButton; no retry is offered.
            Indicator.SetCallback( () => {
                Indicator.OpenTimeOutPopup( false, () => {
                    this.isPushButton = false;
                } );
            } );
            
            ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();

            ShanghaiUserDataMap param = new ShanghaiUserDataMap();
            param.Add("heart_payment", 1);
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.RetryPopup_SendHeartPayment) {
                CommunicationUtil.isDebug = true;
            }
            // スタミナが回復アイテムで回復した場合は、再度ステータスを取得する
            CommunicationUtil.MainStatus(
                    (MFRequestData result) => {
                        // The retry runs only after the reply parses into MainStatus and is
                        // stored. On either exception an error popup is shown and isPushButton is
                        // cleared at once, so the player can tap again.
                        try {
                            // 通信に成功したらデータをマップにセット
                            MainStatus mainStatus = new MainStatus(result);
                            ss.SetMainStatus(mainStatus);
                            this.OnRetry();
                            base.OnClickLeftButton();
                        }catch( ArgumentException e ) {
                            PopupUtil.CommunicationError( result, false);
                            this.isPushButton = false;
                            DeviceConsole.Log( "-SH-:Exception " + e );
                        } catch( Exception e ) {
                            PopupUtil.CommunicationError( result, false );
                            this.isPushButton = false;
                            DeviceConsole.Log( "-SH-:Exception " + e);
                        }

                        Indicator.Stop();
                    },
                    CommunicationUtil.CreateParam(param),
                    true
                );

        }

        /** クリスタル支払いリクエスト */
        private void SendCrystalPayment()
        {
            Indicator.Show();
            Indicator.SetCallback( () => {
                Indicator.OpenTimeOutPopup( false, () => {
                    this.isPushButton = false;
                } );
            } );
            
            ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();

            ShanghaiUserDataMap param = new ShanghaiUserDataMap();
            // Both crystal_payment and heart_payment are sent at 1 in a single request.
            param.Add("crystal_payment", 1);
            param.Add("heart_payment", 1);
            if (CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.RetryPopup_SendCrystalPayment) {
                CommunicationUtil.isDebug = true;
            }
            // クリスタル・スタミナが消費された場合は、再度ステータスを取得する
            CommunicationUtil.MainStatus( 
                (MFRequestData result) => {
                    try {
                        // 通信に成功したらデータをマップにセット
                        MainStatus mainStatus = new MainStatus(result);
                        ss.SetMainStatus(mainStatus);
                        this.OnRetry();
                        base.OnClickLeftButton();
                    }catch( ArgumentException  e) {
                        // Unlike the heart request, this one clears isPushButton from the error
                        // popup's callback instead of immediately.
                        PopupUtil.CommunicationError( result, false, () =>{
                            this.isPushButton = false;
                        });
                        DeviceConsole.Log( "-SH-:Exception " + e);
                    } catch( Exception e) {
                        PopupUtil.CommunicationError( result, false, () =>{
                            this.isPushButton = false;
                        });
                        DeviceConsole.Log( "-SH-:Exception " + e);
                    }

                    // Stops the indicator after either success or error.
                    Indicator.Stop();
                },
                CommunicationUtil.CreateParam(param),
                true
                );
                
        }
    }
}
