/*
 * Asks the server for the player's main status and sorts the outcome into a ResponseType that
 * callers read after the Call coroutine ends. Call attaches a request to this GameObject and waits
 * for it. It then picks the type from the request's error flags and finally parses any returned
 * data, whether or not an error was flagged. responseType is written only when a branch matches,
 * so it starts as NoResponse and otherwise keeps the value from an earlier call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Obnedor;
using Obnedor.UniLib;

public class APICallForceMainStatus : APICallMainStatus {
  public enum ResponseType {
    NoResponse,         // 応答なし
    NoRegist,          // 未登録
    Registed,          // 登録済み
    SystemNetworkError, // 通信に関するシステムエラー
    NetworkError,      // 通信エラー　再送などのリトライを求める
  }
  public ResponseType                     responseType { get; private set; }

  private void Awake() {
  }

  override public IEnumerator Call() {
    MFRequest req = MFRequest.AttachRequest( gameObject );
    // With ResourceVersion left out of the request's automatic error reaction, such a response
    // reaches the classification below, where an exact ResourceVersion counts like no error.
    req.ignoreAutoReactionErrorType = MFRequestErrorType.ResourceVersion;

    string param = string.Empty;
    yield return StartCoroutine( req.StartRequest(
                                        "main_status",
                                        param,
                                        MFRequest.ConnectionMode.Normal
                                        )
                                );

    // Transport failures are checked first, so any of these flags gives NetworkError even when
    // version or maintenance flags are also set.
    if( ( req.requestData.errorType & (MFRequestErrorType.Http|MFRequestErrorType.SunServer|MFRequestErrorType.InvalidJSON|MFRequestErrorType.NotConnect) ) != 0 ) {
      // 再送を求める
      responseType = ResponseType.NetworkError;
    }
    else if( req.requestData.errorType == MFRequestErrorType.None ||
             req.requestData.errorType == MFRequestErrorType.ResourceVersion ) {
      // Whether data came back is what separates Registed from NoRegist.
      if( req.requestData.data != null ) {
        responseType = ResponseType.Registed;
      }
      else {
        responseType = ResponseType.NoRegist;
      }
    }
    else if( ( req.requestData.errorType & (MFRequestErrorType.AppVersion|MFRequestErrorType.ResourceVersion|MFRequestErrorType.Maintenance) ) != 0 ) {
      // Reached for combined flags such as ResourceVersion|Maintenance, which fail the
      // exact-equality test above but match this mask. Any other error combination leaves
      // responseType unchanged.
      responseType = ResponseType.SystemNetworkError;
    }

    // response 0 はデータなし
    if( req.requestData.data != null ) {
      // Runs regardless of the branch taken above, so data returned alongside an error is still
      // parsed, and Call waits until parsing is done.
      yield return StartCoroutine( ParseJSON( ObnedorTools.ToSimpleDictionary( req.requestData.data ) ) );
    }

    Debug.Log( ( "[NetWork]Check User State : " + responseType.ToString() ) );
  }
}
