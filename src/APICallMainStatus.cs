/*
 * Builds the main_status request parameters from an empty queue list and the dictionary returned
 * by dataManager.CreateRestoreSaveDataDictionay, both serialized to JSON and URL-escaped, then
 * runs the request as a coroutine and keeps its error type. ParseJSON stops at once on a null
 * dictionary; otherwise it logs the consume_queue entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Obnedor;
using Obnedor.UniLib;

public class APICallMainStatus : APICall
{
	public MFRequestErrorType RequestErrorType;

	public APICallMainStatus() {
	}

	/// <summary>
	/// The list is created empty and nothing is added, so the queue parameter carries only the
	/// serialized empty list.
	/// </summary>
	protected string AddQueueParam( string parm_string )
	{
		List<Dictionary<string, object>> queue = new List<Dictionary<string, object>>();
		parm_string += "&queue=" + WWW.EscapeURL( MiniJSON.Json.Serialize(queue) );
		return parm_string;
	}

	protected string AddSaveDataParam(string parm_string)
	{
		parm_string += "&savedata=" + WWW.EscapeURL( MiniJSON.Json.Serialize(dataManager.CreateRestoreSaveDataDictionay()) );
		return parm_string;
	}

	//-----------------------------------------------------------------------
	public override IEnumerator Call()
	{
		MFRequest req = MFRequest.AttachRequest( gameObject );
		req.ignoreAutoReactionErrorType = MFRequestErrorType.Http | MFRequestErrorType.SunServer | MFRequestErrorType.InvalidJSON | MFRequestErrorType.NotConnect;

		RequestErrorType = MFRequestErrorType.Non;
		string parm_string = string.Empty;
		// Each helper appends "&name=value", so the finished string begins with "&queue=" and ends
		// with the "&savedata=" part.
		parm_string = AddQueueParam( parm_string );
		parm_string = AddSaveDataParam( parm_string );
		if( RequestErrorType == MFRequestErrorType.Non ) {
			yield return StartCoroutine( req.StartRequest( "main_status", parm_string, MFRequest.ConnectionMode.Normal ) );
			// The error type is copied out after the request coroutine finishes, so callers can
			// read RequestErrorType once Call has completed.
			RequestErrorType = req.requestData.errorType;
		}
	}

	protected IEnumerator ParseJSON( Dictionary<string, object> dictionary )
	{
		if( dictionary == null ) {
			yield break;
		}

		int gain_daily_wing = dictionary["gain_daily_wing"].ToInt( 0 );

		if( dictionary.ContainsKey("consume_queue") ) {
			Dictionary<string, object> status_data = dictionary["consume_queue"].ToSimpleDictionary();
			if( status_data != null ) {
				foreach( KeyValuePair<string, object> p in status_data ) {
					string status_code = p.Value.ToString();
					// An entry whose value is not "2000" is only logged together with its key;
					// nothing else is done with it.
					if( status_code != "2000" ) {
						Debug.Log(string.Format("QueueError : {0} , {1}", status_code, p.Key));
					}
				}
			}
		}
	}
}
