/*
 * Wraps the game's server API calls. Each public API method builds a query fragment, creates a
 * throwaway GameObject with its own CommunicationUtil, and runs the Communication coroutine on it.
 * That coroutine drives an MFRequest, then either shows an error popup that can resend the same
 * request or passes the MFRequestData to the caller's callback. Higher-level flows (inquiry code,
 * main status) add the loading Indicator, a timeout retry, parsing into data objects and storage
 * in CommonManager or UserDataUtil. The static isDebug flag is set by a flow and consumed by the
 * next Communication to finish, while isFinishedCommunication lets only one CallGetMainStatus run
 * at a time.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using Obnedor.UniLib;

using MiniJSON;
using static Renvotor.DebugTool;

namespace Obnedor
{
	/// <summary>
	/// API呼び出しユーティリティ．
	/// </summary>
	public sealed class CommunicationUtil : MonoBehaviour
	{
		/// <summary>
		/// Error bits that Communication treats as a network failure: if any one of them is set in
		/// errorType, the bitwise test there matches. Maintenance is handled by its own branch, and
		/// AppVersion, ResourceVersion and Abort fall through to the caller's callback.
		/// </summary>
		private const MFRequestErrorType NetworkError = MFRequestErrorType.Http |
                                                        MFRequestErrorType.SunServer |
                                                        MFRequestErrorType.InvalidJSON |
                                                        MFRequestErrorType.NotConnect;

		/// <summary>
		/// Guard read and written only by CallGetMainStatus. It is set false when a call starts and
		/// back to true when the result arrives or when the timeout retry fires.
		/// </summary>
		static private	bool	isFinishedCommunication	= true ;

		////////////////////////////////////////////////////////////////
		////////////////////	DeBug Method	////////////////////
		////////////////////////////////////////////////////////////////
		public static	bool	isDebug	= false;

		#region ユーザ問い合わせコード発行
		/// <summary>
		/// ユーザ問い合わせコードの発行
		/// </summary>
		static public void SendUserInquirycode()
		{
			// 通信開始
			Indicator.Show();
			// On timeout the popup's retry re-enters this whole method, so Indicator.Show and the
			// request both run again.
			Indicator.SetCallback(() => {
				Indicator.OpenTimeOutPopup(true, () => {
					SendUserInquirycode();
				});
			});
			// Arms the debug override for the next request. Communication replaces the response
			// (null or a forced errorType) and then clears isDebug, so only one request is
			// affected.
			if( CommonManager.GetInstance().type == ConnectionType.CommunicationUtil_SendUserInquirycode )	isDebug = true;

			// This callback runs only after Communication has returned data that is non-null,
			// carries no network bit and is not Maintenance. Those cases get Communication's own
			// popups and never reach here.
			UserInquirycode(
				result =>
				{
					// 通信結果のチェック
					try
					{
						// A parse failure that throws ArgumentException takes the first catch and
						// any other exception takes the second. Both show the same retry popup and
						// log the exception.
						UserInquirycode data = new UserInquirycode(result);

						// 共通管理にユーザ問い合わせコードを記録		
						CommonManager iCommonManager = CommonManager.GetInstance();
						// The code is stored in CommonManager before the page opens, so it stays
						// available elsewhere even if opening fails.
						iCommonManager.UserInquiryCode = data.Code;

						// ブラウザで開く
						OpenWebPage.Help(data.Code);
					}
					// お問い合わせコードの取得エラー
					catch (System.ArgumentException e)
					{
						// Retrying re-runs the full flow, including a fresh Indicator.Show and
						// timeout callback.
						PopupUtil.CommunicationError(result, true,
						() => {
							// 通信を再開
							SendUserInquirycode();
						});
						DeviceConsole.Log("-SH-:Exception " + e);
					}
					// 通信エラー
					catch (System.Exception e)
					{
						PopupUtil.CommunicationError(result, true,
						() => {
							// 通信を再開
							SendUserInquirycode();
						});
						DeviceConsole.Log("-SH-:Exception " + e);
					}
					// 通信終了
					Indicator.Stop();
				}
			);
		}


		/// <summary>
		/// UserGuide向け
		/// ユーザ問い合わせコードの発行
		/// </summary>
		static public void SendUserInquirycode_UserGuide()
		{
			// 通信開始
			Indicator.Show();
			// Same flow as SendUserInquirycode. Only the page opened on success differs.
			Indicator.SetCallback(() => {
				Indicator.OpenTimeOutPopup(true, () => {
					SendUserInquirycode_UserGuide();
				});
			});
			// Checks the same ConnectionType value as SendUserInquirycode, so one debug setting
			// covers all the inquiry-code flows.
			if( CommonManager.GetInstance().type == ConnectionType.CommunicationUtil_SendUserInquirycode )	isDebug = true;

			UserInquirycode(
				result =>
				{
					// 通信結果のチェック
					try
					{
						// Parse errors here lead to the same retry popup as in
						// SendUserInquirycode.
						UserInquirycode data = new UserInquirycode(result);

						// 共通管理にユーザ問い合わせコードを記録		
						CommonManager iCommonManager = CommonManager.GetInstance();
						iCommonManager.UserInquiryCode = data.Code;

						// ブラウザで開く
						OpenWebPage.UserGuide(data.Code);
					}
					// お問い合わせコードの取得エラー
					catch (System.ArgumentException e)
					{
						PopupUtil.CommunicationError(result, true,
						() => {
							// 通信を再開
							SendUserInquirycode_UserGuide();
						});
						DeviceConsole.Log("-SH-:Exception " + e);
					}
					// 通信エラー
					catch (System.Exception e)
					{
						PopupUtil.CommunicationError(result, true,
						() => {
							// 通信を再開
							SendUserInquirycode_UserGuide();
						});
						DeviceConsole.Log("-SH-:Exception " + e);
					}
					// 通信終了
					Indicator.Stop();
				}
			);
		}

		/// <summary>
		/// Quiestionnaire向け
		/// ユーザ問い合わせコードの発行
		/// </summary>
		static public void SendUserInquirycode_Quiestionnaire( System.Action callback )
		{
			// 通信開始
			Indicator.Show();
			// Timeout retry passes the same callback on, so it still runs once a later attempt
			// succeeds.
			Indicator.SetCallback(() => {
				Indicator.OpenTimeOutPopup(true, () => {
					SendUserInquirycode_Quiestionnaire( callback );
				});
			});
			if( CommonManager.GetInstance().type == ConnectionType.CommunicationUtil_SendUserInquirycode )	isDebug = true;

			UserInquirycode(
				result =>
				{
					// 通信結果のチェック
					try
					{
						// Same parsing and storage as the other inquiry-code flows. Instead of
						// opening a page, the caller's callback runs.
						UserInquirycode data = new UserInquirycode(result);

						// 共通管理にユーザ問い合わせコードを記録		
						CommonManager iCommonManager = CommonManager.GetInstance();
						iCommonManager.UserInquiryCode = data.Code;

						// The callback runs only on a successful parse. On an exception the
						// popup's retry calls this method again with the same callback.
						if( callback != null )		callback();

					}
					// お問い合わせコードの取得エラー
					catch (System.ArgumentException e)
					{
						PopupUtil.CommunicationError(result, true,
						() => {
							// 通信を再開
							SendUserInquirycode_Quiestionnaire( callback );
						});
						DeviceConsole.Log("-SH-:Exception " + e);
					}
					// 通信エラー
					catch (System.Exception e)
					{
						PopupUtil.CommunicationError(result, true,
						() => {
							// 通信を再開
							SendUserInquirycode_Quiestionnaire( callback );
						});
						DeviceConsole.Log("-SH-:Exception " + e);
					}
					// 通信終了
					Indicator.Stop();
				}
			);
		}

		/// <summary>
		/// UserData向け
		/// ユーザー問い合わせコードの発行						
		/// </summary>
		static public void SendUserInquirycodeUseCallback(System.Action callback)
		{
			// Delegates straight to the questionnaire variant, so both behave the same.
			SendUserInquirycode_Quiestionnaire(callback);
		}
		#endregion

		#region 汎用メソッド
		/// <summary>
		/// 汎用パラメーター生成メソッド
		/// </summary>
		/// <returns></returns>
		public static List<Dictionary<string, object>> CreateParam(Dictionary<string, object> param)
		{
			// Turns each key/value pair into its own {"type": key, "value": value} entry, in the
			// dictionary's enumeration order. Example: {"a":1,"b":2} becomes
			// [{"type":"a","value":1},{"type":"b","value":2}]. An empty dictionary gives an empty
			// list, and a null one throws when enumerated.
			List<Dictionary<string, object>> apiParam = new List<Dictionary<string, object>>();
			foreach (KeyValuePair<string, object> data in param)
			{
				Dictionary<string, object> json = new Dictionary<string, object>();
				json.Add("type", data.Key);
				json.Add("value", data.Value);
				apiParam.Add(json);
			}
			return apiParam;
		}
		/// <summary>
		/// NetworkErrorTypeから表示文言を返す
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static System.String GetErrorMessage(MFRequestErrorType type)
		{
			System.String message = System.String.Empty;

			// Matches only exact values. A combined flag value such as Http|NotConnect, or
			// InvalidJSON, falls to default and gets the generic network message.
			switch (type)
			{
				case MFRequestErrorType.Http:
				case MFRequestErrorType.SunServer:
				case MFRequestErrorType.NotConnect:
					message = Localization.Get("error_network_connection");
					break;
				case MFRequestErrorType.Maintenance:
					message = Localization.Get("error_maintenance");
					break;
				case MFRequestErrorType.AppVersion:
					message = Localization.Get("error_new_version_exist");
					break;
				case MFRequestErrorType.ResourceVersion:
					message = Localization.Get("error_new_data_exist");
					break;
				case MFRequestErrorType.Abort:
					// Abort is shown with the "error_now_maintenance" text, a different key from
					// the Maintenance case.
					message = Localization.Get("error_now_maintenance");
					break;
				default:
					message = Localization.Get("error_network_connection");
					break;
			}

			return message;
		}

		/// <summary>
		/// Returns an empty string for null input. Otherwise it gives a human-readable,
		/// tab-indented dump starting at depth 1, which is not strict JSON (unquoted nested keys,
		/// trailing commas).
		/// </summary>
		public static string DumpJsonData(Dictionary<string, object> json)
		{
			if (json == null)
			{
				return string.Empty;
			}

			string datastr = string.Empty;
			datastr += ConvertDictionaryToJson(json, 1);
			return datastr;
		}

		/// <summary>
		/// At depth d, the braces get d-1 tabs and the entries get d tabs. Example: depth 1 with
		/// {"a":1} gives "{\n", then "\t\"a\" : 1,\n", then "}\n".
		/// </summary>
		private static string ConvertDictionaryToJson(Dictionary<string, object> json, int depth)
		{
			// インデントの設定
			string intent = string.Empty;
			for (int i = 0; i < depth - 1; i++)
			{
				intent += "\t";
			}
			string datastr = intent + "{\n";
			intent += "\t";

			foreach (KeyValuePair<string, object> data in json)
			{
				// When ToSimpleDictionary yields a dictionary, the value is printed as a labelled
				// nested block. Otherwise it is printed inline with string.Format.
				Dictionary<string, object> d = data.Value.ToSimpleDictionary();
				if (d != null)
				{
					// Dictionaryのデータであればキーを出力して中身を取る
					datastr += intent + data.Key + " :\n";
					datastr += intent + "{\n";
					foreach (KeyValuePair<string, object> val in d)
					{
						// Dictionaryのデータであれば再帰的に処理をして中身を取る
						if (val.Value is Dictionary<string, object>)
						{
							intent = string.Empty;
							// A nested dictionary's label is indented depth+1 tabs and its body is
							// rendered recursively at depth+2, so its braces line up under the
							// label.
							for (int i = 0; i < depth + 1; i++)
							{
								intent += "\t";
							}
							datastr += intent + val.Key + " :\n";
							datastr += ConvertDictionaryToJson(val.Value as Dictionary<string, object>, depth + 2);
						}
						else
						{
							// Inner scalar entries get no trailing comma, unlike top-level entries
							// on the else branch.
							datastr += string.Format(intent + "\"{0}\" : {1}\n", val.Key, val.Value);
						}
					}
					datastr += intent + "},\n";
				}
				else
				{
					datastr += string.Format(intent + "\"{0}\" : {1},\n", data.Key, data.Value);
				}
			}

			// インデントの設定
			intent = string.Empty;
			for (int i = 0; i < depth - 1; i++)
			{
				intent += "\t";
			}
			datastr += intent + "}\n";

			return datastr;
		}
		#endregion

		#region メインステータス取得
		/// <summary>
		/// メインステータス更新
		/// </summary>
		static public void CallGetMainStatus(System.Action callback)
		{
			// A call made while one is pending returns at once, and its callback never runs.
			if( !isFinishedCommunication )	return;
			isFinishedCommunication = false;
			// 通信開始
			Indicator.Show();
			// Only in the "Shanghai" scene does the timeout popup offer a retry. The flag is reset
			// first because the guard above would otherwise drop the retried call. In other scenes
			// the timeout popup has no retry.
			if (SceneManager.GetActiveScene().name == "Shanghai")
			{
				Indicator.SetCallback(() =>
				{
					Indicator.OpenTimeOutPopup(true, () =>
					{
						isFinishedCommunication = true;
						CallGetMainStatus(callback);
					});
				});
			}
			else
			{
				Indicator.SetCallback(() =>
				{
					Indicator.OpenTimeOutPopup(false);
				});
			}
			// Arms the debug override for the MainStatus request, as in the inquiry-code flows.
			if( CommonManager.GetInstance().type == ConnectionType.CommunicationUtil_CallGetMainStatus )	isDebug = true;

			// MainStatus is called with no parameters and maintenanceResend true, so a maintenance
			// response offers resend instead of quitting.
			MainStatus(
				result =>
				{
					// 通信エラー
					if (result.errorType == 0 && result.data == null)
					{
						// The retry here calls CallGetMainStatus again. It gets past the guard
						// because isFinishedCommunication is set true at the end of this callback,
						// before the user can press retry.
						SimplePopup popup = PopupUtil.CommunicationError(result, true,
						() =>
						{
							// 通信を再開
							CallGetMainStatus(callback);
						});
						// Restarting clears OnCloseFinish before closing, so whatever was
						// registered there does not also run on the restart path.
						popup.OnRestart = () =>
						{
							popup.OnCloseFinish = null;
							popup.OnClose();
						};
					}
					else
					{
						// 通信結果のチェック
						try
						{
							// 取得したデータを保存	
							MainStatus tmpMainStatus = new MainStatus(result);
							// The parsed status is written into the shared ShanghaiStatus before
							// the caller's callback runs, so the callback sees the updated values.
							ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
							shanghaiStatus.SetMainStatus(tmpMainStatus);

							// 通信終了後に処理
							if( callback != null )			callback();
						}

						// ステータス情報の取得エラー
						catch (System.ArgumentException e)
						{
							{
								SimplePopup popup = PopupUtil.CommunicationError(result, true,
								() =>
								{
									// 通信を再開
									CallGetMainStatus(callback);
								});
								popup.OnRestart = () =>
								{
									popup.OnCloseFinish = null;
									popup.OnClose();
								};
							}
							DeviceConsole.Log("-SH-:Exception " + e);
						}
						// 通信エラー
						catch (System.Exception e)
						{
							{
								SimplePopup popup = PopupUtil.CommunicationError(result, true,
								() =>
								{
									// 通信を再開
									CallGetMainStatus(callback);
								});
								popup.OnRestart = () =>
								{ 
									popup.OnCloseFinish = null;
									popup.OnClose();
								};
							}
							DeviceConsole.Log("-SH-:Exception " + e);
							}
					}
					// 通信終了
					isFinishedCommunication = true;
					// Reached on every path through the result callback, after success or after an
					// error popup has been opened.
					Indicator.Stop();
				}
			,null, true
			);
		}
		#endregion

		#region アプリケーションAPI
		/// <summary>
		/// ログインボーナス
		/// </summary>
		static	public	void MainLoginbonus( System.Action<MFRequestData> callback )
		{
			// Every wrapper below follows the same pattern: a new GameObject named after the API,
			// then Communication with the API code, query fragment and error options. That
			// GameObject is destroyed only on the success path.
			CommunicationUtil util = CreateInstanceObject( "_MainLoginbonus" );
			util.StartCoroutine( util.Communication( util, callback, "main_loginbonus", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void MainStatus( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param = null, bool maintenanceResend = true )
		{
			CommunicationUtil util = CreateInstanceObject( "_MainStatus" );
			string parm = string.Empty;
			// The parameter list is serialized with MiniJSON and appended under "set". With null
			// param the request carries no extra parameters.
			if( param != null )		parm = "&set=" + Json.Serialize( param );
			// MainStatus, MainNews, MainNickname and StageDelete pass MFRequestErrorType.All as
			// the MFRequest's ignoreAutoReactionErrorType. The other wrappers pass Non.
			util.StartCoroutine( util.Communication( util, callback, "main_status", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.All, maintenanceResend: maintenanceResend ) );
		}
		static public void MainInvite( string invite_code, System.Action< MFRequestData > callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_MainInvite" );
			// The invite code is inserted into the query with string.Format as given.
			util.StartCoroutine( util.Communication( util, callback, "main_invite", string.Format("&invite_code={0}", invite_code), MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void MainNews( System.Action<MFRequestData> callback, bool maintenanceResend = true )
		{
			CommunicationUtil util = CreateInstanceObject( "_MainNews" );
			util.StartCoroutine( util.Communication( util, callback, "main_news", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.All, maintenanceResend: maintenanceResend ) );
		}
		static public void MainNickname( System.Action<MFRequestData> callback, Dictionary<string, object> param = null  )
		{
			CommunicationUtil util = CreateInstanceObject( "_MainNickname" );
			string parm = string.Empty;
			if( param != null )		parm = "&set=" + Json.Serialize( param );
			util.StartCoroutine( util.Communication( util, callback, "main_nickname", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.All ) );
		}
		static public void HandoverCode( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_HandoverCode" );
			util.StartCoroutine( util.Communication( util, callback, "handover_code", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void HandoverRegist( string handOverCode, System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_HandoverRegist" );
			util.StartCoroutine( util.Communication( util, callback, "handover_regist", string.Format("&handover_code={0}",handOverCode), MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void UserInquirycode( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_UserInquirycode" );
			util.StartCoroutine( util.Communication( util, callback, "user_inquirycode", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void PresentList( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_PresentList" );
			util.StartCoroutine( util.Communication( util, callback, "present_list", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void PresentReceive( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_PresentReceive" );
			util.StartCoroutine( util.Communication( util, callback, "present_receive", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void PresentSinglereceive( System.Action<MFRequestData> callback, Dictionary<string,object> param )
		{
			CommunicationUtil util = CreateInstanceObject( "_PresentSinglereceive" );
			// The whole param dictionary is serialized as the "presentid" value.
			util.StartCoroutine( util.Communication( util, callback, "present_singlereceive", string.Format("&presentid={0}", Json.Serialize( param ) ), MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void PresentAllreceive( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_PresentAllreceive" );
			util.StartCoroutine( util.Communication( util, callback, "present_allreceive", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void PresentHistory( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_PresentHistory" );
			util.StartCoroutine( util.Communication( util, callback, "present_history", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
	    static public void PresentRegistcode( string campaignCode, string serialCode, System.Action< MFRequestData > callback )
	    {
			CommunicationUtil util = CreateInstanceObject("_PresentRegistcode");
			Dictionary<string,object> setting = new Dictionary<string, object>();
			setting.Add( "campaign", campaignCode );
			setting.Add( "code", serialCode );
			// Example: campaign "A" and code "B" give
			// "&presentcode={\"campaign\":\"A\",\"code\":\"B\"}".
			string parm = string.Format("&presentcode={0}", Json.Serialize(setting) );
			util.StartCoroutine( util.Communication( util, callback, "present_registcode", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType : MFRequestErrorType.Non ) );
	    }
		static public void PresentCampaignlist( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject("_PresentCampaignlist");
			util.StartCoroutine( util.Communication( util, callback, "present_campaignlist", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType : MFRequestErrorType.Non ) );
		}
		static	public	void ResourceList( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_ResourceList" );
			util.StartCoroutine( util.Communication( util, callback, "resource_list", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void ShopList( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_ShopList" );
			util.StartCoroutine( util.Communication( util, callback, "shop_list", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void ShopIspurchase( string itemType, string itemId, System.Action< MFRequestData > callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_ShopIspurchase" );
			util.StartCoroutine( util.Communication( util, callback, "shop_ispurchase", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void ShopIspurchase( System.Action< MFRequestData > callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_ShopIspurchase" );
			util.StartCoroutine( util.Communication( util, callback, "shop_ispurchase", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void StageInfo( System.Action<MFRequestData> callback, string method, List<Dictionary<string, object>> param = null, bool maintenanceResend = true )
		{
			CommunicationUtil util = CreateInstanceObject( "_StageInfo" );
			string parm = string.Empty;
			// method becomes the query key. Example: method "get" with a list gives "&get=[...]".
			// With null param nothing is sent, even if a method is given.
			if( param != null )		parm = string.Format("&{0}={1}", method, Json.Serialize(param) );
			Debug.Log("paramStr\n" + parm);
			util.StartCoroutine( util.Communication( util, callback, "stage_info", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non, maintenanceResend: maintenanceResend ) );
		}
		static public void StageRestore( System.Action<MFRequestData> callback, string method, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_StageRestore" );
			string parm = string.Empty;
			if( param != null )		parm = string.Format("&{0}={1}", method,Json.Serialize(param) );
			util.StartCoroutine( util.Communication( util, callback, "stage_restore", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void EventList( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_EventList" );
			util.StartCoroutine( util.Communication( util, callback, "event_list", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void EventStatus( System.Action<MFRequestData> callback, string method, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_EventStatus" );
			string parm = string.Empty;
			if( param != null )		parm = string.Format("&{0}={1}", method,Json.Serialize(param) );
			util.StartCoroutine( util.Communication( util, callback, "event_status", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void EventRanking( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_EventRanking" );
			string parm = string.Empty;
			if( param != null )		parm = "&get=" + Json.Serialize( param );
			util.StartCoroutine( util.Communication( util, callback, "event_ranking", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void FriendInfo( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_FriendInfo" );
			string parm = string.Empty;
			if( param != null )		parm = "&set=" + Json.Serialize( param );
			util.StartCoroutine( util.Communication( util, callback, "friend_info", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void FriendList( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_FriendList" );
			string parm = string.Empty;
			if( param != null )		parm = "&set=" + Json.Serialize( param );
			util.StartCoroutine( util.Communication( util, callback, "friend_list", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void InviteList( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_InviteList" );
			string parm = string.Empty;
			if( param != null )		parm = "&set=" + Json.Serialize( param );
			util.StartCoroutine( util.Communication( util, callback, "friend_invitelist", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void FriendIconItemList( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_FriendIconItemList" );
			string parm = string.Empty;
			if( param != null )		parm = "&set=" + Json.Serialize( param );
			util.StartCoroutine( util.Communication( util, callback, "friend_iconitemlist", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void FriendGreeting( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_FriendGreeting" );
			string parm = string.Empty;
			if( param != null )		parm = "&set=" + Json.Serialize( param );
			util.StartCoroutine( util.Communication( util, callback, "friend_greeting", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void Event2List( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_Event2List" );
			util.StartCoroutine( util.Communication( util, callback, "event2_list", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void Event2Status( System.Action<MFRequestData> callback, string method, List<Dictionary<string, object>> param, List<Dictionary<string, object>> testParam = null )
		{
			CommunicationUtil util = CreateInstanceObject( "_Event2Status" );
			string parm = string.Empty;
			if( param != null )		parm = string.Format("&{0}={1}", method, Json.Serialize(param) );
			// Test parameters are appended after the main fragment as "&test_set=...". If param is
			// null, they are the only parameters sent.
			if( testParam != null )		parm = string.Format("{0}&test_set={1}",  parm, Json.Serialize(testParam) );
			util.StartCoroutine( util.Communication( util, callback, "event2_status", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void Event2Ranking( System.Action<MFRequestData> callback, List<Dictionary<string, object>> param )
		{
			CommunicationUtil util = CreateInstanceObject( "_Event2Ranking" );
			string parm = string.Empty;
			// The parameter list goes under the fixed key "get", as in EventRanking.
			if( param != null )		parm = "&get=" + Json.Serialize( param );
			util.StartCoroutine( util.Communication( util, callback, "event2_ranking", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		static public void StageDelete( System.Action<MFRequestData> callback )
		{
			CommunicationUtil util = CreateInstanceObject( "_StageDelete" );
			// Like MainStatus, this passes All as the ignored auto-reaction error type.
			util.StartCoroutine( util.Communication( util, callback, "stage_delete", string.Empty, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.All ) );
		}
		static public void DebugApi( System.Action<MFRequestData> callback, string method, List<Dictionary<string, object>> param = null  )
		{
			CommunicationUtil util = CreateInstanceObject( "_Debug" );
			string parm = string.Empty;
			// Same method-keyed format as StageInfo, sent to "application_debug".
			if( param != null )		parm = string.Format("&{0}={1}", method, Json.Serialize(param) );
			util.StartCoroutine( util.Communication( util, callback, "application_debug", parm, MFRequest.ConnectionMode.Normal, ignoreErrorType: MFRequestErrorType.Non ) );
		}
		#endregion

		#region Communication
		/// <summary>
		/// GameObjectの生成と同時にCommunicationUtilをインスタンッス化する
		/// </summary>
		/// <param name="objectName"></param>
		/// <returns></returns>
		static private CommunicationUtil CreateInstanceObject( string objectName )
		{
			// The GameObject constructor adds the CommunicationUtil component, and GetComponent
			// returns that instance. The object name only labels it in the hierarchy.
			return new GameObject( objectName, typeof( CommunicationUtil ) ).GetComponent< CommunicationUtil >();
		}

		/// <summary>
		/// 一般的な通信
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="callback"></param>
		/// <param name="request_code"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		private IEnumerator Communication( CommunicationUtil instance, System.Action<MFRequestData> callback, string request_code, string request_parm, MFRequest.ConnectionMode mode, MFRequestErrorType ignoreErrorType = MFRequestErrorType.Non, bool maintenanceResend = true )
		{
			// 既に生成されている場合は破棄して再生成
			MFRequest request = base.gameObject.GetComponent< MFRequest >();
			// Retries re-enter Communication on the same GameObject, so a leftover MFRequest from
			// the previous attempt is destroyed before a new one is attached.
			if( request )
			{
				Destroy( request );
			}

			request = MFRequest.AttachRequest( base.gameObject );
			request.ignoreAutoReactionErrorType = ignoreErrorType;
			// Waits until the request coroutine finishes, then reads its requestData.
			yield return instance.StartCoroutine(
			request.StartRequest(
				request_code,
				request_parm,
				mode )
			);

			MFRequestData data = request.requestData;

			// デバッグ向け
			CommonManager commonMng = CommonManager.GetInstance();

			// With isDebugNull set, the response is dropped to test the empty branch. Otherwise
			// the configured error type is forced onto the real data.
			if( isDebug )
			{
				if( commonMng.isDebugNull )
				{
					data = null;
				}
				else
				{
					data.errorType = commonMng.debugErrorType;
				}
			}
			// Cleared after every request, whether or not this one used the override, so a debug
			// setting applies once.
			isDebug = false;
			PopupRoot popupRoot = CommonManager.GetInstance().popupRoot;
			// Records whether the loading indicator was showing before the error branches stop it,
			// so a retry can show it again.
			bool indicatorShow = Indicator.GetCount() >= 1;

			#region Empty
			// No response at all. The popup's callback restarts Communication with the same
			// arguments, and the GameObject is kept alive for that retry.
			if( data == null )
			{
				Indicator.Stop();
				SimplePopup popup = PopupUtil.CommunicationError( data, true, () =>
				{
					if (indicatorShow)
					{
						Indicator.Show();
					}

					instance.StartCoroutine( instance.Communication( instance, callback, request_code, request_parm, mode, ignoreErrorType, maintenanceResend ) );
				});
				popup.OnRestart = () => {
					popup.OnCloseFinish = null;
					popup.OnClose();
				};
				yield break;
			}
			#endregion

			#region Network Error
			// The popup gets no data and no callback. The retry is attached to OnCloseFinish, so
			// closing the popup in any way resends the request. ForceFront keeps it on top until
			// then.
			if( ( data.errorType & NetworkError ) != 0 )
			{
				Indicator.Stop();
				popupRoot.ForceFront(true);

				SimplePopup popup = PopupUtil.CommunicationError( null, true, null );
				popup.OnCloseFinish += () => {

					if (indicatorShow)
					{
						Indicator.Show();
					}
					instance.StartCoroutine( instance.Communication( instance, callback, request_code, request_parm, mode, ignoreErrorType, maintenanceResend ) );
					popupRoot.ForceFront(false);
				};
				yield break;
			}
			#endregion

			#region Maintenance
			// Exact comparison, so Maintenance combined with another bit is not matched here.
			if( data.errorType == MFRequestErrorType.Maintenance )
			{
				Indicator.Stop();
				popupRoot.ForceFront(true);

				SimplePopup popup = PopupUtil.CommunicationError( data, maintenanceResend );
				// With resend allowed, the restart button retries and closes the popup. Without
				// it, closing the popup quits the application.
				if ( maintenanceResend )
				{
					popup.OnRestart = () =>
					{
						if (indicatorShow)
						{
							Indicator.Show();
						}
						instance.StartCoroutine( instance.Communication( instance, callback, request_code, request_parm, mode, ignoreErrorType, maintenanceResend ) );
						popup.OnClose();
					};
				}
				else
				{
					// Assigned with "=", replacing any close handler CommunicationError set,
					// before the ForceFront reset is added.
					popup.OnCloseFinish = () =>
					{
						Application.Quit();
					};
				}
				// Added in both cases, so the popup root's forced-front state is cleared whenever
				// the maintenance popup closes.
				popup.OnCloseFinish += () =>
				{
					popupRoot.ForceFront(false);
				};
				yield break;
			}
			#endregion

			// 正常に取得できた場合
			if( callback != null )
			{
				// Error types not handled above (such as AppVersion or ResourceVersion) reach the
				// callback too, so callers must check data.errorType themselves.
				callback( data );
			}

			// Only the success path destroys the GameObject. The error branches exit early to keep
			// it for their retry.
			Destroy( instance.gameObject );
		}
		#endregion
	}
}
