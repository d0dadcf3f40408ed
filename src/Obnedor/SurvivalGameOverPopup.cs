/*
 * Ends a survival run: shows the round reached, the best round and the total score, and reports
 * the result to the server. Init starts a chain of three requests: event status, then ranking,
 * then main status. Each request starts the next one only on success, and failures and timeouts
 * retry the same step. Closing the popup deletes the saved continue data and returns to
 * BlackholeSelect.
 */
using System;
using System.Collections.Generic;
using Obnedor;
using UnityEngine;
using static Renvotor.DebugTool;

namespace Obnedor
{
	public class SurvivalGameOverPopup : SimplePopup
	{
		[SerializeField]
		private UILabel roundLabel;
		
		[SerializeField]
		private UILabel bestRoundLabel;
		
		[SerializeField]
		private UILabel totalScoreLabel;
		
		[SerializeField]
		private GameObject newRecord;
		
		private SurvivalShanghaiSceneManager sceneManager;
		
		private Event2Data eventData;

		private int totalScore;

		private bool isNewRecord;
		
		private bool allowShowSendDialog;

		private bool isFinishedSendMessage;
		
		public void Init(SurvivalShanghaiSceneManager sceneManager, Event2Data eventData, int currentRound, int bestRound, int totalScore, bool isNewRecord)
		{
			this.sceneManager = sceneManager;
			this.eventData = eventData;
			this.totalScore = totalScore;
			this.isNewRecord = isNewRecord;
			roundLabel.text = currentRound.ToString();
			bestRoundLabel.text = bestRound.ToString();
			totalScoreLabel.text = totalScore.ToString();
			SendEventStatus();
			// The popup veil is switched off while this popup is up and switched back on in the
			// close handler.
			this.commonManager.popupRoot.isVeilActive = false;
			OnCloseFinish = delegate
			{
				DeleteContinueJson();
					
				this.commonManager.popupRoot.isVeilActive = true;
				sceneManager.SceneChange("BlackholeSelect");
			};
		}

		public void OnAnimationFinished()
		{
			allowShowSendDialog = true;
		}
		
		public void ShowNewRecord()
		{
			if (isNewRecord)
			{
				newRecord.SetActive(true);
			}
		}
		
		private void SendEventStatus()
		{
			// A timeout opens a popup whose retry resends the event status.
			Indicator.SetCallback(delegate
			{
				Indicator.OpenTimeOutPopup(true, delegate
				{
					SendEventStatus();
				});
			});
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"id",
					eventData.id
				},
				{
					"type",
					eventData.type
				},
				{
					"score",
					totalScore
				},
				{
					"is_playing",
					0
				}
			};
			dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(param), delegate
			{
				Event2StatusDataSurvival statusSurvival = dataManager.EventStatus.GetStatusSurvival();
				SurvivalShanghaiSceneManager survivalShanghaiSceneManager = sceneManager;
				// update from UI's dataManager to SurvivalShanghaiScene's own dataManager
				if (survivalShanghaiSceneManager != null)
				{
					survivalShanghaiSceneManager.eventStatus = statusSurvival;
				}
				SendRankinglist();
			}, delegate(MFResponseCode code)
			{
				// Codes 4184 and 4604 still move on to the ranking step after setting the event
				// list's next update date to now. Any other code resends this request at once.
				if (code == "4184" || code == "4604")
				{
					// Set next update date in EventList
					// to avoid getting error again:  
					dataManager.EventList.SetNextUpdateDate(this.commonManager.watch.Now);
					SendRankinglist();
				}
				else 
				{
					SendEventStatus();
				}
			}, false);
		}

		private void SendRankinglist()
		{
			Indicator.SetCallback(delegate
			{
			    Indicator.OpenTimeOutPopup(true, delegate
			    {
			        SendRankinglist();
			    });
			});
			Event2RankingSendParam sendParam = new Event2RankingSendParam();
			sendParam.id = eventData.id;
			sendParam.type = eventData.type;
			// Index 0 of both EVENT_CATEGORY and EVENT_TENSE is sent along with the event id and
			// type.
			sendParam.category = Consts.EVENT_CATEGORY[0];
			sendParam.tense = Consts.EVENT_TENSE[0];
			dataManager.SendEvent2Ranking(sendParam, delegate
			{
				SendMainStatus();
			}, delegate
			{
				// A failed ranking request is sent again right away, and the chain does not go on
				// until it succeeds.
				SendRankinglist();
			}, true);
		}

		private void SendMainStatus()
		{
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			Dictionary<string, object> param = new Dictionary<string, object>();
			// The only value sent is the current crystal piece count.
			param.Add("piece_crystal", status.CrystalPieceCnt);
			if (CommonManager.GetInstance().type == ConnectionType.MainStageClearPopup_SendMainStatus)
			{
				CommunicationUtil.isDebug = true;
			}
			CommunicationUtil.MainStatus(delegate(MFRequestData result)
			{
				try
				{
					MainStatus receivedCommunicationData = new MainStatus(result);
					status.SetMainStatus(receivedCommunicationData);
					// On success the new status is stored, the continue data is deleted and
					// sending is marked as finished.
					DeleteContinueJson();
					isFinishedSendMessage = true;
				}
				catch (ArgumentException e)
				{
					// A parse failure shows a communication error whose retry resends only this
					// last step, not the whole chain.
					PopupUtil.CommunicationError(result, true, delegate
					{
						SendMainStatus();
					});
					DeviceConsole.Log("-SH-:Exception " + e);
				}
				catch (Exception e)
				{
					PopupUtil.CommunicationError(result, true, delegate
					{
						SendMainStatus();
					});
					DeviceConsole.Log("-SH-:Exception " + e);
				}
			}, CommunicationUtil.CreateParam(param));
		}
		
		/// <summary>
		/// Clears the in-memory JSON before deleting the file. It runs on main status success and
		/// again on close.
		/// </summary>
		private void DeleteContinueJson()
		{
			dataManager.ContinueSurvivalJson = null;
		    dataManager.DeleteContinueSurvivalFile();
		}
	}
}
