/*
 * Shows the survival result, applies the crystal reward locally and reports the run before the
 * reward screen can open. Init records the crystal count before adding the reward, then starts a
 * chain of server calls: SendEventStatus, then SendRankinglist, then SendMainStatus. Each call
 * moves to the next only on success and otherwise retries itself or shows a retry popup. The last
 * step sets isFinishedSendMessage, and OnClickDisplay waits for that flag before it opens the
 * reward popup with the before and after crystal counts.
 */
using UnityEngine;
using System.Collections.Generic;
using static Renvotor.DebugTool;

namespace Obnedor
{
	public class SurvivalWinPopup : SimplePopup
	{
		[SerializeField]
		private BoxCollider displayCollider;
		[SerializeField]
		private UILabel currentScoreLabel;
        [SerializeField]
        private UILabel dailyTotalScoreLabel;
        [SerializeField]
        private UILabel weeklyTotalScoreLabel;
		[SerializeField]
		TweenAlpha[] tailParts;
		[SerializeField]
		ParticleSystem[] fallParticles;
		[SerializeField]
		GameObject labelsParent;
		[SerializeField]
		GameObject newRecord;

		private SurvivalShanghaiSceneManager sceneManager;
		private Event2Data eventData;
		private int score;
		private string playDate;
		private int beforeCrystal;
		private bool isNewRecord;

        private bool allowShowSendDialog;
        private bool isFinishedSendMessage;

		public void Init(SurvivalShanghaiSceneManager sceneManager, Event2Data eventData, int score, string playDate, bool isNewRecord, int crystal)
		{
			this.sceneManager = sceneManager;
			this.eventData = eventData;
			this.score = score;
			this.playDate = playDate;
			ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
			// Example: with 10 pieces held and a reward of 5, beforeCrystal stays 10 and the
			// status becomes 15; both go to the reward popup, and 15 is sent as piece_crystal.
			this.beforeCrystal = shanghaiStatus.CrystalPieceCnt;
			shanghaiStatus.CrystalPieceCnt += crystal;
			this.isNewRecord = isNewRecord;

			this.currentScoreLabel.text = score.ToString();
            this.allowShowSendDialog = false;
            commonManager.popupRoot.isVeilActive = false;

			SendEventStatus();
		}

		/// <summary>
		/// ファイヤーボールの移動アニメーション終了時に尾を消してラベルを表示する
		/// </summary>
		public void OnFireBallMoved()
		{
			for (int i = 0; i < tailParts.Length; i++)
			{
				tailParts[i].style = UITweener.Style.Once;
				// A for loop's variable is shared across iterations, so each lambda captures its
				// own copy in order to destroy the matching tail part.
				int copy = i;
				tailParts[i].AddOnFinished(() => Destroy(tailParts[copy].gameObject));
			}
			labelsParent.SetActive(true);

		}

        /// <summary>
        /// アニメーション終了時に送信ダイアログの表示を許可する
        /// </summary>
        public void OnAnimationFinished()
        {
            allowShowSendDialog = true;
        }

		/// <summary>
		/// 画面クリック時に報酬ポップアップを開く
		/// </summary>
		public void OnClickDisplay()
		{
            // Waits for the server calls to finish, so the continue data is deleted only after
            // the result is sent.
            if (!isFinishedSendMessage)
            {
                return;
            }
            allowShowSendDialog = false;

			ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
			SurvivalRewardPopup popup = PopupUtil.CreatePopup<SurvivalRewardPopup>(true, true);
            popup.Init(sceneManager, eventData, score, beforeCrystal, shanghaiStatus.CrystalPieceCnt, OnClose);
			DeleteContinueJson();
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
			Indicator.SetCallback(() =>
			{
				Indicator.OpenTimeOutPopup(true,() =>
				{
					SendEventStatus();
				});
			});
			Dictionary<string, object> paramDic = new Dictionary<string, object>
			{
				{ "id", eventData.id },
				{"type",eventData.type},
				{ "score", score },
				{ "is_playing", 0 },
				{ "date", playDate }
			};
			// is_playing 0 closes the run that the select popup marked as playing, and sends the
			// score with its play date.
			dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(paramDic),
				() =>
				{
					// On success, both total labels show the server's new totals, and the scene
					// manager, if present, gets the same status object.
					var eventStatus = dataManager.EventStatus.GetStatusSurvival();
					dailyTotalScoreLabel.text = eventStatus.daily_score.ToString();
					weeklyTotalScoreLabel.text = eventStatus.weekly_score.ToString();
					var sceneManager = this.sceneManager;
					if (sceneManager != null)
					{
						sceneManager.eventStatus = eventStatus;
					}
					SendRankinglist();
				},
				(code) =>
				{
					// These two codes set the next list update to now and still move on to the
					// ranking call; any other code repeats this call with no limit on attempts.
					if (code == "4184" || code == "4604")
					{
						dataManager.EventList.SetNextUpdateDate(commonManager.watch.Now);
						SendRankinglist();
					}
					else
					{
						SendEventStatus();
					}
				}, false);
        }

		/// <summary>
		/// ランキング通信を行う
		/// </summary>
		void SendRankinglist()
		{
			Indicator.SetCallback(() => 
			{
				Indicator.OpenTimeOutPopup(true,() => 
				{
					SendRankinglist();
				});	
			});
				
			Event2RankingSendParam sendParam = new Event2RankingSendParam();
			sendParam.id = this.eventData.id;
            sendParam.type = this.eventData.type;

			// 送信データ生成
			sendParam.category = Consts.EVENT_CATEGORY[0];
			sendParam.tense = Consts.EVENT_TENSE[0];

			// Success moves on to SendMainStatus; failure repeats the ranking call.
			dataManager.SendEvent2Ranking(sendParam, () =>
			{
                SendMainStatus();
			}, () =>
			{
				SendRankinglist();
			}, true);
		}

		/// <summary>
		/// メインステータスを送信
		/// </summary>
		private void SendMainStatus()
		{
			ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
			Dictionary<string, object> paramDic = new Dictionary<string, object>();
			// Sends the crystal count that Init already raised.
			paramDic.Add("piece_crystal", shanghaiStatus.CrystalPieceCnt);

			if (CommonManager.GetInstance().type == ConnectionType.MainStageClearPopup_SendMainStatus)
			{
				CommunicationUtil.isDebug = true;
			}

			CommunicationUtil.MainStatus((result) =>
			{
				try
				{
					MainStatus mainStatus = new MainStatus(result);
					shanghaiStatus.SetMainStatus(mainStatus);

					// Continue data is deleted and the flag is set only on success; a failure
					// shows the communication error, whose retry repeats this call.
					DeleteContinueJson();

					this.isFinishedSendMessage = true;

				}
				catch (System.ArgumentException ex)
				{                    
					PopupUtil.CommunicationError(result, true, () =>
					{
						this.SendMainStatus();
					});
					DeviceConsole.Log("-SH-:Exception " + ex);
				}
				catch (System.Exception ex)
				{
					PopupUtil.CommunicationError(result, true, () =>
					{
						this.SendMainStatus();
					});
					DeviceConsole.Log("-SH-:Exception " + ex);
				}
			},CommunicationUtil.CreateParam(paramDic));
		}

		/// <summary>
		/// ゲーム中のステータスを破棄する
		/// </summary>
		private void DeleteContinueJson()
		{
			dataManager.ContinueSurvivalJson = null;
			dataManager.DeleteContinueSurvivalFile();
		}
	}
}
