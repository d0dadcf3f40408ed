/*
 * Shows the current ranking and the remaining wait time after a survival score is sent. Skipping
 * the wait runs a chain: a confirm popup, then an event status call with is_playing set to 1, then
 * a main status call with crystal_decrease set to 1. The chain ends with a close that resets the
 * scene's parameters. A plain close goes to BlackholeSelect instead. The isPushButton flag lets
 * only one action run at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Renvotor.DebugTool;

namespace Obnedor
{
	/// <summary>
	/// Shown while the wait between plays runs; spends a crystal to skip the wait, or opens the shop
	/// when there is none.
	/// </summary>
	public class SurvivalFinishSendScorePopup : SimpleTwoButtonPopup
	{
		[SerializeField]
		private UILabel rankingLabel;

		[SerializeField]
		private UILabel timeLabelJp;

		[SerializeField]
		private UILabel timeLabelUs;

		[SerializeField]
		private CrystalView crystalView;

		public Event2Data EventData { get; set; }
		public int PlayWaitTime { get; set; }
		public int RankingNumber { get; set; }

		private SceneBase sceneManager;
		/// <summary>
		/// Finds the first SceneBase and caches it. The as cast yields null if that scene is not a
		/// SurvivalShanghaiSceneManager.
		/// </summary>
		private SurvivalShanghaiSceneManager bhSceneManager
		{
			get
			{
	    		if (sceneManager == null)
				{
	    			sceneManager = ShanghaiTools.FindObject<SceneBase>();
				}
	    		return sceneManager as SurvivalShanghaiSceneManager;
			}
		}

		private bool isPushButton;

		protected override void Start()
		{
			base.Start();
			UpdateView();
		}
		
		/// <summary>
		/// Refreshes the time label every frame so that it follows CommonManager's
		/// BlackholePlayWaitTime as that value changes.
		/// </summary>
		private void Update()
		{
			SetTime();
		}
		
		private void UpdateView()
		{
			SetBody();
			SetTime();

			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			crystalView.CrystalCount = status.CrystalCnt;
		}

		private void SetBody()
		{
			string rankingString = string.Format(Localization.Get("ranking_1"), RankingNumber.ToString());
			
			// A rank of 0 or below replaces the number with the out_range text. For example, 12
			// shows the ranking_1 format filled with "12", while 0 shows out_range.
			if (RankingNumber <= 0)
			{
				rankingString = string.Empty;
				rankingString += Localization.Get("out_range");
			}
			rankingLabel.text = string.Format("{0} : {1}", Localization.Get("daily_current"), rankingString);
		}
		
		private void SetTime()
		{
			CommonManager instance = CommonManager.GetInstance();
			// Only the label chosen for the current language is activated and filled.
			UILabel roundTimeLabel = LanguageUtil.ChoseByLanguage(timeLabelJp, timeLabelUs);
			roundTimeLabel.gameObject.SetActive(true);
			roundTimeLabel.text = instance.BlackholePlayWaitTime;
		}

		public override void OnClickLeftButton()
		{
			if (isPushButton)
			{
				return;
			}
			isPushButton = true;
			// With crystals above 0 the player is asked to confirm; otherwise the shop opens to buy
			// some.
			if (CanShortTime())
			{
				OpenConfirmShortTimePopup();
			}
			else
			{
				OpenShopPopup();
			}
		}

		private void OnClickRankingButton()
		{
 			RankingV2Popup rankingPopup = PopupUtil.CreatePopup<RankingV2Popup>();
 			rankingPopup.Init(EventData.id, EventData.type);
 			rankingPopup.OnCloseFinish = delegate
 			{
 				isPushButton = false;
 			};
		}

		private bool CanShortTime()
		{
			ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
			return status.CrystalCnt > 0;
		}

		public override void OnClose()
		{
			if (isPushButton)
			{
				return;
			}
			isPushButton = true;
			// This override always leads to BlackholeSelect. The server paths call base.OnClose
			// with their own handler, which skips both the guard and this scene change.
			OnCloseFinish = delegate
			{
				bhSceneManager.SceneChange("BlackholeSelect");
			};
			base.OnClose();
		}
		
		private void OpenConfirmShortTimePopup()
		{
			SimpleTwoButtonPopup simpleTwoButtonPopup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
			simpleTwoButtonPopup.Title = Localization.Get("popup_confirm_short_time_title");
			simpleTwoButtonPopup.Body = Localization.Get("popup_confirm_short_time_body");
			simpleTwoButtonPopup.OnLeftButtonCloseFinish = delegate
			{
				SendEventStatus();
			};
			simpleTwoButtonPopup.OnCloseFinish = delegate
			{
				isPushButton = false;
			};
		}
		
		private void OpenShopPopup()
		{
			ShopPopup popup = PopupUtil.CreatePopup<ShopPopup>();
			popup.IsSameClose = true;
			// When the shop closes, the guard clears and the crystal count is read again, so
			// CanShortTime sees any new crystals on the next tap.
			popup.OnCloseFinish = delegate
			{
				isPushButton = false;
				UpdateView();
				popup.UpdateStageSelectStatusView();
			};
		}

		private void StopEventWaitTime()
		{
			this.commonManager.StopBlackholePlayWaitTimer();
		}	
		
		private void SendEventStatus()
		{
			// A timeout opens a popup whose retry sends this request again.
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
					EventData.id
				},
				{
					"type",
					EventData.type
				},
				{
					"is_playing",
					1
				}
			};
			// On success the wait timer is stopped before the crystal call is made. Error code
			// 4184 closes this popup to the Title scene; any other code does nothing here.
			dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(param), delegate
			{
				StopEventWaitTime();
				SendMainStatus();
			}, delegate(MFResponseCode code)
			{
				if (code == "4184")
				{
					OnCloseFinish = delegate
					{
						bhSceneManager.SceneChange("Title");
					};
					base.OnClose();
				}
			});
		}
		
		private void SendMainStatus()
		{
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"crystal_decrease",
					1
				}
			};
			// CommunicationUtil.isDebug is switched on only when the manager's connection type
			// names this call.
			if (CommonManager.GetInstance().type == ConnectionType.FinishSendScorePopup_SendMainStatus)
			{
				CommunicationUtil.isDebug = true;
			}
			CommunicationUtil.MainStatus(delegate(MFRequestData result)
			{
				try
				{
				    MainStatus receivedCommunicationData = new MainStatus(result);
				    ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
				    status.SetMainStatus(receivedCommunicationData);
					// The parsed status is stored before the close, and the close handler then
					// resets the scene's parameters.
					OnCloseFinish = delegate
					{
						bhSceneManager.ResetParam();
					};
				    base.OnClose();
				}
				catch (ArgumentException e)
				{
					// Either kind of parse failure shows a communication error; its retry shows
					// the indicator again and resends this request.
					PopupUtil.CommunicationError(result, true, delegate
					{
						Indicator.Show();
						SendMainStatus();
					});
					DeviceConsole.Log("-SH-:Exception " + e);
				}
				catch (Exception e)
				{
					PopupUtil.CommunicationError(result, true, delegate
					{
						Indicator.Show();
						SendMainStatus();
					});
					DeviceConsole.Log("-SH-:Exception " + e);
				}
				// Runs after success and after failure, so the indicator stops either way.
				Indicator.Stop();
			}, CommunicationUtil.CreateParam(param));
		}
	}
}
