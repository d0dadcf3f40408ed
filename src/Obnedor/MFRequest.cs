using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;

namespace Obnedor
{
	// One request to the game server, made by a coroutine; the result lands in requestData.
	// Envelope (the server side is stubs/GameServer/Server.cs): a POST to base URL + request code,
	// whose body is "uuid=<player id>&appver=<app version>" followed by the caller's "&key=value"
	// string; the reply is JSON {"response_code","server_time" (yyyyMMddHHmmss),"maintenance" (1 while
	// under maintenance),"appver" ("ok" or "ng"),"message","data"}. The base URL is the setting
	// SHANGHAI_SERVER_URL, by default http://127.0.0.1:<SHANGHAI_SERVER_PORT or 8080>/. The player id
	// is a UUID made at the first request and kept in PlayerPrefs (so one data folder is one device).
	public class MFRequest : MonoBehaviour
	{
		public enum ConnectionMode
		{
			Normal,
		}

		private const string UuidKey = "mf_uuid";

		/// <summary>Whether the last request reached the server.</summary>
		public static bool isConnected { get; private set; }

		/// <summary>The server's app-version mark of the last reply: "ok", or "ng" when an update is needed.</summary>
		public static string LastAppVersionResult { get; private set; }

		/// <summary>Error kinds the caller handles itself; the others are logged here.</summary>
		public MFRequestErrorType ignoreAutoReactionErrorType = MFRequestErrorType.None;

		public MFRequestData requestData = new MFRequestData();

		public static MFRequest AttachRequest(GameObject go)
		{
			return go.AddComponent<MFRequest>();
		}

		public IEnumerator StartRequest(string requestCode, string param, ConnectionMode mode)
		{
			requestData = new MFRequestData();
			string body = "uuid=" + WWW.EscapeURL(GetUuid()) + "&appver=" + WWW.EscapeURL(Application.version) + param;
			WWW www = new WWW(GetBaseUrl() + requestCode, Encoding.UTF8.GetBytes(body));
			yield return www;

			ReadReply(www);
			if ((requestData.errorType & ~ignoreAutoReactionErrorType) != 0)
			{
				Debug.LogWarning(string.Format("MFRequest {0}: {1} {2}", requestCode, requestData.errorType, requestData.errorMessage));
			}
			else
			{
				Debug.Log(string.Format("MFRequest {0}{1}: {2}", requestCode, param, www.text));
			}
		}

		private void ReadReply(WWW www)
		{
			// An HTTP error reads "404 Not Found"; any other error means the server was not reached.
			if (!string.IsNullOrEmpty(www.error))
			{
				bool status = www.error.Length >= 3 && char.IsDigit(www.error[0]) && char.IsDigit(www.error[1]) && char.IsDigit(www.error[2]);
				isConnected = status;
				requestData.errorType = status ? MFRequestErrorType.Http : MFRequestErrorType.NotConnect;
				requestData.errorMessage = www.error;
				return;
			}
			isConnected = true;

			Dictionary<string, object> reply = Json.Deserialize(www.text) as Dictionary<string, object>;
			if (reply == null || reply.ContainsKey("response_code") == false || reply["response_code"] == null)
			{
				requestData.errorType = MFRequestErrorType.InvalidJSON;
				requestData.errorMessage = www.text;
				return;
			}
			requestData.responseCode = new MFResponseCode(reply["response_code"].ToString());
			requestData.errorMessage = reply.ContainsKey("message") && reply["message"] != null ? reply["message"].ToString() : string.Empty;

			if (reply.ContainsKey("server_time") && reply["server_time"] != null)
			{
				CurrentTimeManager timeManager = FindObjectOfType<CurrentTimeManager>();
				if (timeManager != null) timeManager.CurrentTime = reply["server_time"].ToString();
			}
			if (reply.ContainsKey("appver") && reply["appver"] != null)
			{
				LastAppVersionResult = reply["appver"].ToString();
			}

			if (reply.ContainsKey("maintenance") && reply["maintenance"] is long && (long)reply["maintenance"] != 0)
			{
				requestData.errorType = MFRequestErrorType.Maintenance;
				return;
			}
			if (LastAppVersionResult == "ng")
			{
				requestData.errorType |= MFRequestErrorType.AppVersion;
			}
			requestData.data = reply.ContainsKey("data") ? reply["data"] : null;
		}

		private static string GetBaseUrl()
		{
			string url = Environment.GetEnvironmentVariable("SHANGHAI_SERVER_URL");
			if (string.IsNullOrEmpty(url))
			{
				string port = Environment.GetEnvironmentVariable("SHANGHAI_SERVER_PORT");
				url = "http://127.0.0.1:" + (string.IsNullOrEmpty(port) ? "8080" : port) + "/";
			}
			return url.EndsWith("/") ? url : url + "/";
		}

		private static string GetUuid()
		{
			string uuid = PlayerPrefs.GetString(UuidKey, string.Empty);
			if (string.IsNullOrEmpty(uuid))
			{
				uuid = Guid.NewGuid().ToString();
				PlayerPrefs.SetString(UuidKey, uuid);
				PlayerPrefs.Save();
			}
			return uuid;
		}
	}
}
