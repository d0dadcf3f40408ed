/*
 * Runs a purchase-restore check as a component built from a prefab under a given parent, and
 * reports through status and isFinish to a caller that polls it. Awake resets the result and takes
 * the PaymentManager on the same object. Start then checks the connection, asks for the number of
 * restorable items and waits while the state is GettingRestoreNum. A positive count runs
 * StartRestoreBody, which waits out Restoreing and, on Restored, fetches the main status before
 * finishing. The Create flags decide whether popups appear (bSilent), whether the check runs with
 * no pre-restore notice (bDispAtExist) and whether errors return to the Logo scene (bForce).
 */
using UnityEngine;
using System.Collections;
using Obnedor.UniLib;

// 課金の復元をサポートするポップアップ
namespace Obnedor
{
public class RestorePopup : MonoBehaviour{
    private const string PrefabPath = "Prefabs/UI/Popup/RestorePopup";
    
    static public RestorePopup Create(GameObject top,bool _bDispAtExist, bool _bForce, bool _bSilent){
		RestorePopup obj = ShanghaiTools.CreateFromResourcePrefabInParent<RestorePopup>(PrefabPath, top);
		// Awake has already run during instantiation, but Start has not, so these flags are in
		// place before Start reads them.
		obj.setInitParam(_bDispAtExist, _bForce, _bSilent);
    	return obj;
	}
    
    // *********************************************************************
    //  結果情報
    // *********************************************************************  
    public enum Status{
        Non,                // 結果未定

        NetworkError,       // 通信エラー

        GetNumberError,     // 復元数のチェック時にエラーが発生

        NotNeedRestore,     //  復元なしにて終了

        RestoreSuccess,     //  復元成功 次のShopRequestProcDataまで到達

        RestoreError        // 復元処理でエラー発生
    }
    /// <summary>
    /// Holds the result of the last step reached; callers should read it once isFinish returns
    /// true, because FinishOperation can still change it before finishing.
    /// </summary>
    public Status status;
    
    // *********************************************************************
    //  StartRestorePopupが終わったかを調べるためのメンバー変数群
    //  public
    // *********************************************************************
    public void DestroyObject(){
        // Destroys the whole prefab instance, not only this component.
        Destroy(this.gameObject);
    }

    public bool isFinish(){
        return this.bFinish;

    }
    // *********************************************************************
	//  メンバー変数
	// *********************************************************************
	private SceneBase sceneBase;
    
    private bool bFinish;           // 完了フラグ
    private bool bDispAtExist;
    private bool bSilent;
    /// <summary>
    /// Defaults to true, but setInitParam overwrites it with the value given to Create.
    /// </summary>
    private bool bForce = true;

    private PaymentManager paymentManager;
    // *********************************************************************

    // *********************************************************************
	//  メンバー関数
	// *********************************************************************
    // 初期化パラメータの設定
    private void setInitParam(bool _bDispAtExist, bool _bForce, bool _bSilent){
        bDispAtExist = _bDispAtExist;
        bForce = _bForce;
        bSilent = _bSilent;
    }
    
    // 初回アップデート前の初期化
    void Awake(){
        bFinish = false;
        status = Status.Non;

        // The payment manager comes from this same object, and sceneBase from the SceneBase found
        // in the scene.
        paymentManager = this.gameObject.GetComponent<PaymentManager>();

        this.sceneBase = ShanghaiTools.FindObject<SceneBase>();
    }
    
    // 通常節初回アップデート前
	IEnumerator Start(){
        
        // 1. 通信チェック
        if( !MFRequest.isConnected && bForce){
            // With bForce set, a lost connection ends here. A silent run finishes with
            // NetworkError; a visible run shows a message and moves to the Logo scene when it
            // closes, without ever setting bFinish.
            status = Status.NetworkError;
            if( bSilent ){
                Finished();
            } else{
                SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
                popup.Title = Localization.Get("popup_info_title");
                popup.Body = Localization.Get("payment_network_connection_error");
                popup.OnCloseFinish = () => {
                    //ボタンを押したらタイトルに戻る(ロゴ画面に遷移）
                    this.sceneBase.SceneChange("Logo");
                };
            }
            yield break;
        }

        Indicator.Show();
        yield return new WaitForSeconds(0.5f);

        paymentManager.GetRestoreItemNum();

        // GettingRestoreNum で 試しにiCloudにログインしない状態で
        // restoreマークをクリックして再現できた。ただし、OSのバージョンが低いと
        // 再現できなかった。再現できた時は、何も表示されずにIndicatorから戻ってこず。
        // 場前が取得できていても、次の処理に入れない状態。
		while(PaymentManager.State.GettingRestoreNum == paymentManager.state){
			yield return null;
		}

        Indicator.Stop();

        // Only GetRestoreNumSuccess counts as success; any other state gives GetNumberError and
        // finishes with no popup.
        if( paymentManager.state == PaymentManager.State.GetRestoreNumSuccess){

            // actionMessage carries the count as text and is converted with a fallback of 0: "3"
            // starts a restore, while "0" ends with NotNeedRestore.
            DeviceConsole.Log("-oz- restore num = " + paymentManager.actionMessage);
        
            // 取得できた
            if( ObnedorTools.ToInt( paymentManager.actionMessage, 0 ) > 0 ){

                // Silent and bDispAtExist runs start the restore immediately; otherwise a notice
                // popup is shown first and the restore begins when it closes.
                if( bSilent ){
                    StartRestore();
                    
                } else if(bDispAtExist){
                    // 存在する時びっくりボックスには何も言わ無い
                    StartRestore();

                } else{
                    SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
                    popup.Title = Localization.Get("popup_info_title");
                    popup.Body = Localization.Get("payment_need_restore");
                    popup.OnCloseFinish = () => {
                        StartRestore();
                    };
                }
            } else{
                // Same three-way choice as above, but it only finishes, leaving status at
                // NotNeedRestore.
                status = Status.NotNeedRestore;

                if( bSilent ){
                    Finished();

                } else if(bDispAtExist){
                    // 存在する時びっくりボックスには何も言わ無い
                    Finished();

                } else{
                SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
                popup.Title = Localization.Get("popup_info_title");
                popup.Body = Localization.Get("payment_not_need_restore");
                    popup.OnCloseFinish = () => {
                        Finished();
                    };
                }
            }
        } else{
            status = Status.GetNumberError;
            Finished();
        }
	}

    // 復元に入る
    void StartRestore(){
        StartCoroutine(StartRestoreBody());
    }

    IEnumerator StartRestoreBody (){

        Indicator.Show();

        // The error callback is set before Restore_StoreKit, so a failure reported during the
        // restore reaches Error while this coroutine is still waiting.
        paymentManager.Error = Error;
        paymentManager.Restore_StoreKit();

        yield return null;

        DeviceConsole.Log("-oz- StartRestoreBody start= " + paymentManager.state);

        // Any state other than Restoreing ends the wait.
        while(PaymentManager.State.Restoreing == paymentManager.state){
            yield return null;
        }

        DeviceConsole.Log("-oz- StartRestoreBody NoError= " + paymentManager.state);

        // 復元できたらPopup出して読み込み直し
        // PurchaseClient.Paymentは、Restoreが完了すると、Restoredを設定する。
        if(PaymentManager.State.Restored == paymentManager.state){
            // 1 課金処理終了待ち

            if( bSilent ){
                // Only Restored leads to the main-status refresh, directly when silent or after
                // the completion popup closes.
                FinishedAndMainstatus();

            } else{
                // 2. 復元終了Popup表示
                SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
                popup.Title = Localization.Get("popup_info_title");
                popup.Body = Localization.Get("payment_on_restored");
                popup.OnCloseFinish = () =>{
                    // 3. mainstatus
                    FinishedAndMainstatus();
                };
            }

            DeviceConsole.Log("-oz- StartRestoreBody Finish= " + paymentManager.state);

        } else{
            // Status is not changed here, so it stays RestoreError if Error ran and Non otherwise.
            Finished();
        }

        // The indicator stops right after the popup is created, not when it closes, because the
        // popup callback runs later.
        Indicator.Stop();

        DeviceConsole.Log("-oz- StartRestoreBody End= " + paymentManager.state);
    }

    /// <summary>
    /// Called by the payment manager on failure: records RestoreError and, unless silent, shows
    /// actionMessage as the warning text before GotoTop.
    /// </summary>
    void Error(){
        status = Status.RestoreError;

        string error = paymentManager.actionMessage;

        if(bSilent){
            GotoTop();

        } else{
            SimplePopup popup = PopupUtil.CreatePopup<SimplePopup>();
            popup.Title = Localization.Get("warning");
            popup.Body = error;
            popup.OnCloseFinish = () => {
                GotoTop();
            };

        }


    }

    // エラー発生時にロゴから始まるように遷移
    void GotoTop() {
        // Silent or non-forced runs just finish; only a forced, visible run leaves for the Logo
        // scene, and that path never sets bFinish.
        if(bSilent){
            Finished();
        } else if( ! bForce ){
            Finished();
        } else{
            ShanghaiTools.FindObject<SceneBase>().SceneChange("Logo");
        }
    }
    
    void Finished() {
        bFinish = true;
	}

    void FinishedAndMainstatus() {
        StartCoroutine(FinishOperation());
	}

    IEnumerator FinishOperation() {

        // Marked RestoreSuccess before the refresh. In silent mode, a NotConnect, Http, SunServer
        // or InvalidJSON bit in the request error turns it into NetworkError, while the visible
        // path keeps success whatever the forced call reports.
        status = Status.RestoreSuccess;

        if ( bSilent ){
            // A new API component is added to this object on each call and run as a nested
            // coroutine, so Finished waits for it.
            APICallMainStatus api = this.gameObject.AddComponent<APICallMainStatus>();

            yield return StartCoroutine(api.Call());

            if( 0 != (api.RequestErrorType & MFRequestErrorType.NotConnect)
            ||   0 != (api.RequestErrorType & MFRequestErrorType.Http)
            ||   0 != (api.RequestErrorType & MFRequestErrorType.SunServer)
            ||   0 != (api.RequestErrorType & MFRequestErrorType.InvalidJSON) 
            )
            {
                status = Status.NetworkError;
            }

        } else{
            APICallForceMainStatus api = this.gameObject.AddComponent<APICallForceMainStatus>();

            DeviceConsole.Log("-oz- FinishOperation Call");

            yield return StartCoroutine(api.Call());

            DeviceConsole.Log("-oz- FinishOperation Finished");
        }

        Finished();
    }
    
    // *********************************************************************
}
}
