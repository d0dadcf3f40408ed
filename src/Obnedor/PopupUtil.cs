/*
 * Creates popup prefabs under the shared popup root held by CommonManager and builds error popups
 * from request results. CreatePopup loads the prefab named after the requested component type and
 * lifts its UIPanel depths above every panel already under the root. It also adds a BoxCollider as
 * a touch blocker when the prefab has none. Error and CommunicationError choose the popup type,
 * title, body and close callbacks from the request's error type and whether a resend is offered,
 * then return the popup to the caller. CallOnLocalize sends OnLocalize again to the localize
 * components under a root.
 */
using UnityEngine;
using System;

namespace Obnedor
{
	/// <summary>
	/// Popup制御のユーティリティクラス
	/// </summary>
	public sealed class PopupUtil
	{
		/// <summary>
		/// ポップアップのプレハブが配置されているパス
		/// </summary>
		private const string POPUP_PREFAB_ROOT_PATH = "Prefabs/UI/Popup";
		
		/// <summary>
		/// ポップアップを作る
		/// </summary>
		/// <returns>
		/// The popup.
		/// </returns>
		/// <param name='autoPanelDepthUpdate'>パネルの深さを自動調整するかどうか</param>
		/// <param name='autoAsignTouchBlocker'>タッチブロッカー自動追加するかどうか</param>
		/// <typeparam name='T'>
		/// 生成ポップアップのSimplePopupの派生クラス
		/// </typeparam>
		public static T CreatePopup<T>(
				bool autoPanelDepthUpdate = true,
			    bool autoAsignTouchBlocker = true ) where T : Component
		{
			CommonManager instance = CommonManager.GetInstance();
			
			// 既存の最大Depthをとる
			int basePanelDepth = int.MinValue;
			// The highest depth is scanned before the new popup is instantiated, so the popup's
			// own panels are not counted. Inactive panels are included.
			if( autoPanelDepthUpdate ){
				UIPanel[] panels = instance.popupRoot.GetComponentsInChildren<UIPanel>(true);
				if( panels != null && 0 < panels.Length ){
					foreach( UIPanel panel in panels ){
						if( basePanelDepth < panel.depth ){
							basePanelDepth = panel.depth;
						}
					}
				}
			}
			
			// ポップアップを生成
			string popupPath = string.Format( "{0}/{1}", POPUP_PREFAB_ROOT_PATH, typeof(T).Name );
			// The path is the root plus the type name, so SimpleQueryPopup loads
			// "Prefabs/UI/Popup/SimpleQueryPopup"; each popup class needs a prefab with exactly
			// that name.
			T popup = ShanghaiTools.CreateFromResourcePrefabInParent<T>( popupPath, instance.popupRoot.gameObject );
			
			// Every popup panel is shifted by the highest existing depth plus 3, or by 3 when the
			// root had no panels. With an existing maximum of 10, popup panels at 0 and 1 end at
			// 13 and 14, keeping their relative order.
			if( autoPanelDepthUpdate ){
				// depthを更新
				basePanelDepth = (basePanelDepth == int.MinValue ? 0 : basePanelDepth) + 3;
				UIPanel[] panels = popup.GetComponentsInChildren<UIPanel>(true);
				if( panels != null && 0 < panels.Length ){
					foreach( UIPanel panel in panels ){
						panel.depth += basePanelDepth;
					}
				}
			}
			
			if( autoAsignTouchBlocker ){
				// タッチブロッカーをつける
				BoxCollider boxCollider = popup.GetComponent<BoxCollider>();
				// A BoxCollider already on the prefab is kept as it is; only a newly added
				// collider gets the 1400 by 1400 size.
				if( boxCollider == null ){
					boxCollider = popup.gameObject.AddComponent<BoxCollider>();
					boxCollider.size = new Vector3( 1400, 1400, 1 );
				}
			}
			
			return popup;
		}
		
		/// <summary>
		/// エラー表示ポップアップ
		/// </summary>
		/// <returns>
		/// The popup.
		/// </returns>
		/// <param name='isResend'>再ロードボタンが表示されるのか</param>
		/// <param name='onCloseFinish'>ポップアップ閉じた後に呼ばれるコールバック isResend == false時のみ</param>
		/// <param name="body">ボディ</param>
		public static SimplePopup Error( bool isResend, Action onCloseFinish = null, string body = "" )
		{
			// Passes a null request, so this always takes CommunicationError's no-request branch
			// and returns a one-button SimpleQueryPopup.
			return CommunicationError( null, isResend, onCloseFinish, body );
		}
		
		/// <summary>
		/// 通信エラー表示ポップアップ
		/// </summary>
		/// <returns>
		/// The popup.
		/// </returns>
		/// <param name='requestData'>通信結果</param>
		/// <param name='isResend'>再ロードボタンが表示されるのか</param>
		/// <param name='onCloseFinish'>ポップアップ閉じた後に呼ばれるコールバック isResend == false時のみ</param>
		/// <param name="body">ボディ</param>
		public static SimplePopup CommunicationError( MFRequestData requestData, bool isResend, Action onCloseFinish = null, string body = "" )
		{
			// With no request, this shows a one-button popup with a connection error body, plus
			// the resend hint when isResend is true. A body passed in replaces that default text.
			if( requestData == null ){
				// 疎通エラー
				if( string.IsNullOrEmpty(body) ){
					body = string.Format( "{0}" + (isResend ? "\n\n{1}" : string.Empty), Localization.Get( "payment_network_connection_error" ),
					                      (isResend ? Localization.Get( "popup_communication_resend_body" ) : string.Empty) );
				}
				SimpleQueryPopup popup = CreatePopup<SimpleQueryPopup>();
				popup.Title = Localization.Get( "error" );
				popup.Body = body;
				popup.OnCloseFinish = onCloseFinish;
				popup.queryButtonActive = false;
				return popup;
			}

			SimplePopup result = null;
			// Maintenance gets its own popup only when a resend is offered. Without a resend it
			// falls through to the one-button popup below, which still receives the maintenance
			// title and message in the switch.
			if( requestData.errorType == MFRequestErrorType.Maintenance && isResend ){
				// メンテ専用ポップアップ
				result = CreatePopup<MaintenancePopup>();
				result.OnCloseFinish = onCloseFinish;
			}
			
			if( result == null ){
				// In the resend popup, onCloseFinish is attached to the left button, and any other
				// close quits the application.
				if( isResend ){
					// 再ロードするポップアップ
					result = CreatePopup<ResendPopup>();
					result.Title = Localization.Get("popup_communication_resend_title");
					((ResendPopup)result).OnLeftButtonCloseFinish = onCloseFinish;
					result.OnCloseFinish = () => {
						Application.Quit();
					};
				}else{
					// 1ボタンのみのポップアップ
					result = CreatePopup<SimpleQueryPopup>();
					result.Title = Localization.Get("error");
					result.OnCloseFinish = onCloseFinish;
					((SimpleQueryPopup)result).queryButtonActive = false;
				}
			}
			
			// Non shows the response code with the given body, or with the server error message
			// when the body is empty. AppVersion and default take their text from
			// CommunicationUtil.GetErrorMessage. Only Non and default append the resend hint.
			switch( requestData.errorType ){
			case MFRequestErrorType.Non:
				result.Body = string.Format( "{0} : {1}\n\n{2}" + (isResend ? "\n\n{3}" : string.Empty),
				                  Localization.Get( "error_code" ),
				                  requestData.responseCode.code,
				                  (string.IsNullOrEmpty( body ) ? requestData.errorMessage : body),
				                  (isResend ? Localization.Get( "popup_communication_resend_body" ) : string.Empty) );
				break;
			case MFRequestErrorType.AppVersion:
				result.Title = Localization.Get("app_version");
				result.Body = CommunicationUtil.GetErrorMessage( requestData.errorType );
				break;
			case MFRequestErrorType.Maintenance:
				result.Title = Localization.Get("maintenance");
				result.Body = requestData.errorMessage;
				break;
			default:
				result.Body = CommunicationUtil.GetErrorMessage( requestData.errorType );
				if( isResend ){
					result.Body += "\n\n" + Localization.Get( "popup_communication_resend_body" );
				}
				break;
			}
			
			return result;
		}
		
		/// <summary>
		/// PopupRootを返す
		/// </summary>
		public static PopupRoot GetPopupRoot()
		{
			CommonManager instance = CommonManager.GetInstance();
			return instance.popupRoot.GetComponent<PopupRoot>();
		}
		
		/// <summary>
		/// OnLocalizeメソッドを呼ぶ
		/// </summary>
		/// <param name="root"></param>
		public static void CallOnLocalize( GameObject root )
		{
			// A null root is ignored.
			if( root == null ){
				return;
			}
			
			// Inactive objects are included, and DontRequireReceiver lets objects without an
			// OnLocalize handler pass without a Unity error.
			UILocalize[] ls = root.GetComponentsInChildren<UILocalize>(true);
			foreach( UILocalize l in ls ){
				l.gameObject.SendMessage( "OnLocalize", SendMessageOptions.DontRequireReceiver );
			}
			UILocalize2[] ls2 = root.GetComponentsInChildren<UILocalize2>(true);
			foreach( UILocalize2 l in ls2 ){
				l.gameObject.SendMessage( "OnLocalize", SendMessageOptions.DontRequireReceiver );
			}
		}
	}
}
