/*
 * Drives an ad manager from UI calls and logs each ad event on screen, as an example scene
 * component. Start creates the manager on this GameObject and subscribes handlers for rewarded
 * video and interstitial events, so requests sent later report back through AddLog. The public
 * parameterless methods connect, request and show ads. A second panel, when toggled on, reads the
 * manager's own log history every frame through Update.
 */
using UnityEngine;
using System;

using Obnedor.Ads;


namespace Obnedor.Ads.Example
{
	/// <summary>
	/// Example tapjoy manager.
	/// </summary>
	public class ExampleTapjoyManager : MonoBehaviour
	{
		TapjoyManager tm;

		public UnityEngine.UI.Text logLabel;

		/// <summary>
		/// Count of lines held in log, used to decide when the oldest line is cut.
		/// </summary>
		int logLength;

		public string Android_RewardedVideoPlacementName = "rewarded_video";
		public string Android_NormalVideoPlacementName = "normal_video";
		public string Android_InterstitialPlacementName = "interstitial";

		public string iOS_RewardedVideoPlacementName = "rewarded_video";
		public string iOS_NormalVideoPlacementName = "normal_video";
		public string iOS_InterstitialPlacementName = "interstitial";
		
		/// <summary>
		/// Each of these three properties returns the matching Android_ field value.
		/// </summary>
		public string RewardedVideoPlacementName{
			get{
				return Android_RewardedVideoPlacementName;
			}
		}

		public string NormalVideoPlacementName{
			get{
				return Android_NormalVideoPlacementName;
			}
		}

		public string InterstitialPlacementName{
			get{
				return Android_InterstitialPlacementName;
			}
		}

		private string log = string.Empty;
		public int LogMaxLines = 20;

		void Start()
		{
			// Handlers are subscribed right after creation, before any request can be made, so no
			// event result is missed.
			tm = TapjoyManager.CreateManager(gameObject, true, false);

			// いくつかのイベントハンドラを登録
			tm.OnRewardedVideoRequestSuccess += OnVideoRequestSuccess;
			tm.OnRewardedVideoRequestFailure += OnVideoRequestFailure;
			tm.OnRewardedVideoStart += OnVideoStart;
			tm.OnRewardedVideoDismiss += OnVideoDismiss;
			tm.OnRewardedVideoPlayComplete += OnVideoPlayComplete;
			tm.OnRewardedVideoPlayFailure += OnVideoPlayFailure;
			tm.OnRewardedVideoDismissTimeout += OnDismissTimeout;

			tm.OnInterstitialRequestSuccess += OnInterstitialRequestSuccess;
			tm.OnInterstitialRequestFailure += OnInterstitialRequestFailure;
			tm.OnInterstitialShow += OnInterstitialShow;
			tm.OnInterstitialDismiss += OnInterstitialDismiss;
			tm.OnInterstitialShowComplete += OnInterstitialShowComplete;

			// Hiding the panel here matches the initial false showManagerLog, so the panel and
			// flag start out in agreement.
			if (managerLogPanel != null)
			{
				managerLogPanel.SetActive(false);
			}
		}

		public void OnTapjoyConnect()
		{
			AddLog ("OnTapjoyConnect");
			tm.StartConnect ();
		}

		public void OnRequestRewardedVideo()
		{
			// リワード動画のリクエストをする
			bool result = tm.RequestRewardedVideo (RewardedVideoPlacementName);

			AddLog ("OnRequestRewardedVideo:" + result.ToString ());
		}

		public void OnPlayRewardedVideo()
		{
			// リワード動画を再生する
			tm.ShowRewardedVideo (6.0f);
		}

		public void OnRequestInterstitial()
		{
			bool result = tm.RequestInterstitial (InterstitialPlacementName);

			AddLog ("OnRequestInsterstitial:" + result.ToString ());
		}

		public void OnShowInterstitial()
		{
			tm.ShowInterstitial ();
		}

		// リクエスト成功
		void OnVideoRequestSuccess()
		{
			AddLog ("Video Request Succeess");
		}

		// 失敗
		void OnVideoRequestFailure()
		{
			AddLog ("Video Request Failure");
		}

		// 再生開始
		void OnVideoStart()
		{
			AddLog ("Video Start");
		}

		// タイムアウトか最後まで見ずに閉じた時
		void OnVideoDismiss()
		{
			AddLog ("Video Dismiss");
		}

		// 最後まで見た時
		void OnVideoPlayComplete()
		{
			AddLog ("Video Play Complete");
		}

		// 再生失敗 (通常はコールバックは来ない)
		void OnVideoPlayFailure()
		{
			AddLog ("Video Play Failure");
		}

		void OnDismissTimeout()
		{
			AddLog ("Video Dismiss Timeout");
		}

		//---------

		void OnInterstitialRequestSuccess()
		{
			AddLog ("Interstitial Request Succeess");
		}

		void OnInterstitialRequestFailure()
		{
			AddLog ("Interstitial Request Failure");
		}

		void OnInterstitialShow()
		{
			AddLog ("Interstitial Show");
		}

		void OnInterstitialDismiss()
		{
			AddLog ("Interstitial Dismiss");
		}

		void OnInterstitialShowComplete()
		{
			AddLog ("Interstitial Show Complete");
		}


		//-------

		// マネージャのログ関連
		[SerializeField]
		GameObject managerLogPanel;

		[SerializeField]
		UnityEngine.UI.Text managerLogLabel;

		bool showManagerLog;

		public void OnToggleManagerLog()
		{
			// Both references must be set to toggle; otherwise showManagerLog stays false and
			// Update never writes to a missing label.
			if (managerLogPanel != null && managerLogLabel != null) {
				showManagerLog = !showManagerLog;
				managerLogPanel.SetActive(showManagerLog);
				// 最新の結果を反映させておく
				if (showManagerLog) UpdateManagerLog();
			}
		}

		void UpdateManagerLog()
		{
			// Replaces the label text with the whole history each call rather than appending to
			// it.
			managerLogLabel.text = tm.LogManager.GetHistorys();
		}
		
		void Update()
		{
			// Refreshes every frame while shown, so new manager entries appear without another
			// toggle.
			if (showManagerLog) {
				UpdateManagerLog();
			}
		}

		//------

		public void AddLog(string message)
		{
			Debug.Log(message);
			// With no label, the message goes only to the Unity console and is neither kept nor
			// counted.
			if (logLabel == null) return;

			log += message + "\n";
			logLength ++;
			// Once full, the label holds LogMaxLines - 1 lines: with 20, the 20th message makes 20
			// lines, the first is cut leaving 19, and logLength is held at 20 so every later
			// message also cuts one.
			if (logLength >= LogMaxLines) {
				// 先頭の一行を抜き出す
				var index = log.IndexOf("\n");
				log = log.Substring(index + 1, log.Length - index - 1);
				logLength = LogMaxLines;
			}

			logLabel.text = log;
		}

		public void SetLog(string message)
		{
			// Clearing first means the label shows only this message afterwards.
			log = string.Empty;
			logLength = 0;
			AddLog(message);
		}
	}
}
