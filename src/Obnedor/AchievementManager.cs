/*
 * Queues achievement reports as comma-separated records in PlayerPrefs and sends them one at a
 * time from a coroutine. StackScore and StackProgress append "type,key,value," records to the
 * pending string. SendAchievement peeks the front record and drops it if the sent log already
 * holds the same key and value. Otherwise it waits on bSending, which SendAchievementCallback
 * clears after setting bSuccess. On success the record is copied to the sent log before it is
 * popped, and both strings are saved at every change. AdManagerParam round-trips ad display state
 * through a MiniJSON object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Obnedor.UniLib;
using MiniJSON;

namespace Obnedor
{
		[System.SerializableAttribute]
		public class AchievementManager
		{
				private const int SEND_ACHIEVEMENT_SCORE = 1;
				private const int SEND_ACHIEVEMENT_PROGRESS = 2;

				/// <summary>
				/// Shared with the callbacks: bSending holds the coroutine in its wait loop, and
				/// bSuccess carries the result it reads afterwards.
				/// </summary>
				private bool bSending = false;
				private bool bSuccess = false;
				private bool bStartAchievement = false;
		
				private const string AchievementDataKey = "achievement_Data";
				private const string AchievementSendedDataKey = "achievement_SendCompData";

				public AchievementManager (CommonManager cm)
			{			
						StartAchievementManager ();
				}
		
				void Start ()
			{			
				}

				// Update is called once per frame
				void Update ()
			{
				}

				public void StartAchievementManager ()
			{
						if (this.bStartAchievement) {
								return;
						}
				}

				/// <summary>
				/// AchievementManager起動後のコールバック.
				/// </summary>
				/// <param name="isSuccess">If set to <c>true</c> is success.</param>
				private void StartAchievementManagerCallback (bool isSuccess)
			{
						if (isSuccess) {
								this.bStartAchievement = true;
						} else {
								Debug.Log ("Failed");
						}
			
						this.bSending = false;
						this.bSuccess = false;
				}

				/// <summary>
				/// スコア（対象実績：数値）の送信準備.
				/// </summary>
				/// <param name="stKey">Key.</param>
				/// <param name="score">Score.</param>
				public void StackScore (string stKey, int score)
			{
						string SendStack = this.getStack ();
						// A score of 5 for key abc appends "1,abc,5,"; every record ends with a
						// comma, which getStackedRequest counts on.
						SendStack += SEND_ACHIEVEMENT_SCORE + "," + stKey + "," + score + ",";
						this.setStack (SendStack);
				}

				/// <summary>
				/// プログレス（対象実績：進捗）の送信準備.
				/// </summary>
				/// <param name="stKey">Key.</param>
				/// <param name="comp">Comp.</param>
				public void StackProgress (string stKey, double comp = 100.0f)
			{
						string SendStack = this.getStack ();
						// The default of 100 marks the progress as complete. The double is written
						// with its invariant-culture string form.
						SendStack += SEND_ACHIEVEMENT_PROGRESS + "," + stKey + "," + comp.ToString (System.Globalization.CultureInfo.InvariantCulture) + ",";
						this.setStack (SendStack);
				}

				/// <summary>
				/// AchievementManagerにて作成された送信スタックを送信する.
				/// </summary>
				public IEnumerator SendAchievement ()
			{

						string SendData = getStackedRequest (false);

						// Runs while the front record is longer than six characters; an exhausted
						// queue yields an empty string and ends the loop.
						while (SendData.Length > 6) {
								Debug.Log (SendData);
								// int.Parse throws FormatException if the type field is not an
								// integer.
								int Type = int.Parse (getStringBetweenComma (SendData, 0));
								string stKey = getStringBetweenComma (SendData, 1);
								string Param = getStringBetweenComma (SendData, 2);

								string SendedData = this.getStack_comp ();
								// The leading comma anchors the match to a key field, so ",abc,5,"
								// matches a logged "1,abc,5," but not one whose key only ends in
								// abc.
								int idx = SendedData.IndexOf ("," + stKey + "," + Param + ",");

								if (idx >= 0) {
										// Already sent: pop this record, then peek the next one.
										SendData = this.getStackedRequest (true);
										SendData = this.getStackedRequest (false);
								} else {
										this.bSending = true;
				
										switch (Type) {
										case SEND_ACHIEVEMENT_SCORE:
												break;
										case SEND_ACHIEVEMENT_PROGRESS:
												break;
										default:
												break;
										}
			
										while (this.bSending) {
												yield return 0;
										}

										// On failure the record stays at the head of the queue for
										// the next call.
										if (!this.bSuccess) {
												break;
										}

										// Logged before popping, so a record that is logged but
										// still queued is skipped as a duplicate on the next run.
										SendedData += SendData;
										this.setStack_comp (SendedData);
										SendData = this.getStackedRequest (true);
										SendData = this.getStackedRequest (false);
								}
						}
				}
		
				private void SendAchievementCallback (bool isSuccess)
			{
						Debug.Log ("Send Achievement Finished:" + isSuccess);
						this.bSuccess = isSuccess;
						this.bSending = false;
				}

				/// <summary>
				/// Emptying the sent log also lets previously sent records be sent again.
				/// </summary>
				public void clearAchievementStacks ()
			{
						setStack (string.Empty);
						setStack_comp (string.Empty);
				}
		
				public void ShowLeaderBoards ()
			{
				}
		
				public void ShowAchievement ()
			{
				}

				/// <summary>
				/// Returns an empty string when nothing has been stored.
				/// </summary>
				private string getStack ()
			{			
						string getStack = string.Empty;
						if (PlayerPrefs.HasKey (AchievementDataKey)) {
								getStack = PlayerPrefs.GetString (AchievementDataKey);
						}
						return getStack;
				}

				private void setStack (string stData)
			{
						PlayerPrefs.SetString (AchievementDataKey, stData);
						PlayerPrefs.Save ();
				}

				public string getStack_comp ()
			{			
						string getStack = string.Empty;
						if (PlayerPrefs.HasKey (AchievementSendedDataKey)) {
								getStack = PlayerPrefs.GetString (AchievementSendedDataKey);
						}
						return getStack;
				}

				public void setStack_comp (string stData)
			{
						PlayerPrefs.SetString (AchievementSendedDataKey, stData);
						PlayerPrefs.Save ();
				}

				/// <summary>
				/// Finds the third comma, searching from index 1, and returns the text up to and
				/// including it; with bDelete it also saves the rest back. For "1,abc,5,2,def,100,"
				/// the commas found are at 1, 5 and 7, giving "1,abc,5," and leaving "2,def,100,".
				/// An empty queue, or one with fewer than three commas, returns an empty string and
				/// changes nothing.
				/// </summary>
				private string getStackedRequest (bool bDelete)
			{
						int idx = 1;
						string getData = string.Empty;
						string sendData = string.Empty;
			
			
						getData = this.getStack ();
						if (getData.Length < idx) {
								return string.Empty;
						}
						idx = getData.IndexOf (',', 1);
						if (getData.Length < idx || idx < 0) {
								return string.Empty;
						}
						idx = getData.IndexOf (',', idx + 1);
						if (getData.Length < idx || idx < 0) {
								return string.Empty;
						}
						idx = getData.IndexOf (',', idx + 1);
						if (getData.Length < idx || idx < 0) {
								return string.Empty;
						}
						sendData = getData.Substring (0, idx + 1);

						if (bDelete) {		
								getData = getData.Substring (idx + 1);
								this.setStack (getData);
						}
						return sendData;
				}

				/// <summary>
				/// Returns the Idx-th field, counting from 0, that is followed by a comma:
				/// ("1,abc,5,", 2) gives "5". Asking past the last comma gives an empty string.
				/// </summary>
				private string getStringBetweenComma (string src, int Idx)
			{

						int idx = 0;
						string work = src;
						string retVal = string.Empty;
						while (Idx >= 0) {
								idx = work.IndexOf (',', 0);
								if (idx < 0) {
										return string.Empty;
								}
								retVal = work.Substring (0, idx);
								work = work.Substring (idx + 1);
								Idx--;
						}
						return retVal;
				}
		}
	
	/// <summary>
	/// 広告表示制御
	/// </summary>
	public class AdManagerParam {

		//--------------
		//広告表示開始前に、メイン画面にあったと思われるタイマーのカウント値
		public float mainTimerCount = 0f;
		
		//--------------
		//広告画面への遷移に成功したか
		public bool success = false;
		
		//--------------
		//広告画面への遷移に成功した日時(JST)
		public System.DateTime date;
		
		//--------------
		//広告を表示した回数
		public int count = 0;
		
		public string code = string.Empty;

		/// <summary>
		/// success is written as 1 or 0 and date as "yyyy-MM-dd HH:mm:ss" text, the forms SetJson
		/// reads back.
		/// </summary>
		public string GetJson ()
		{
			return MiniJSON.Json.Serialize (new Dictionary<string, object>{
				{"mainTimerCount", mainTimerCount},
				{"code", code},
				{"success", success ? 1 : 0},
				{"date", date.ToString ("yyyy-MM-dd HH:mm:ss")},
				{"count", count}
			});
		}

		/// <summary>
		/// Null, empty, non-object or empty-object JSON leaves every field unchanged. Fields are
		/// read in order, so a missing key throws inside the try after the earlier fields are set.
		/// For example, JSON without date updates mainTimerCount, code and success, then logs the
		/// failure and leaves date and count as they were.
		/// </summary>
		public void SetJson (string json)
		{
			if (string.IsNullOrEmpty(json)) {
				return;
			}

			try {
				var dictionary = ShanghaiTools.ToSimpleDictionary (Json.Deserialize (json));
				if (dictionary != null && dictionary.Count > 0) {
					this.mainTimerCount = ObnedorTools.ToFloat (dictionary ["mainTimerCount"]);
					this.code = dictionary ["code"].ToString ();
					this.success = ObnedorTools.ToInt (dictionary ["success"], 0) == 1;
					this.date = DateUtil.Parse (dictionary ["date"].ToString ());
					this.count = ObnedorTools.ToInt (dictionary ["count"], 0);
				}
			}
			catch {
				DeviceConsole.Log ("AdManagerParam.SetJson : Failure");
			}
		}
	}
}
