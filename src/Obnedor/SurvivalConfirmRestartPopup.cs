/*
 * A confirm-restart popup for survival mode. Init stores the scene and the event data that the
 * buttons need later. The left button passes both to the next scene and switches to
 * Survival_Shanghai. A shared isPushButton flag blocks repeat taps and plain closes until an
 * action ends.
 */
using System.Collections.Generic;

namespace Obnedor
{
	public class SurvivalConfirmRestartPopup : ConfirmRestartPopup
	{
		protected SceneBase sceneManager;
		protected Event2Data eventData;

		public virtual void Init(SceneBase sceneManager, Event2Data eventData, object param = null)
		{
			this.sceneManager = sceneManager;
			this.eventData = eventData;

			PopupUtil.CallOnLocalize(gameObject);
		}

		public override void OnClickLeftButton()
		{
			if (isPushButton)
			{
				return;
			}
			// Set before anything else so that a second tap, or OnClose, returns early while the
			// scene change runs.
			isPushButton = true;
			commonManager.bhManager.BlackHole = 2;
			
			commonManager.AddNextSceneParam(NextSceneParamKey.EventData, eventData);
			commonManager.AddNextSceneParam(NextSceneParamKey.EventStatus, dataManager.EventStatus.GetStatusSurvival());
			// The += adds to any close handler already attached rather than replacing it.
			OnCloseFinish += delegate
			{
				sceneManager.SceneChange("Survival_Shanghai");
			};
			// base.OnClose is called here because this class's own OnClose would now return at
			// once with isPushButton set.
			base.OnClose();
		}
		
		public override void OnClose()
		{
			if (isPushButton)
			{
				return;
			}
			base.OnClose();
		}
		
		protected virtual void OnClickDeleteButton()
		{
			if (isPushButton)
			{
				return;
			}
			isPushButton = true;
			SimpleTwoButtonPopup simpleTwoButtonPopup = PopupUtil.CreatePopup<SimpleTwoButtonPopup>();
			simpleTwoButtonPopup.Title = Localization.Get("popup_confirm_delete_continue_data_title");
			simpleTwoButtonPopup.Body = Localization.Get("popup_confirm_delete_continue_data_body");
			// Confirming clears both the saved continue file and its in-memory JSON, then closes
			// through base.OnClose to get past the guard.
			simpleTwoButtonPopup.OnLeftButtonCloseFinish = delegate
			{
				dataManager.DeleteContinueSurvivalFile();
				dataManager.ContinueSurvivalJson = null;
				base.OnClose();
			};
			// Clears the guard when the confirm popup closes, so the buttons respond again.
			simpleTwoButtonPopup.OnCloseFinish = delegate
			{
				isPushButton = false;
			};
		}

		protected virtual void SendEventStatusReset()
		{
			// Sends the event id and type with reset_wait_countdown set to 1 and is_playing set to
			// 0.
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
					"reset_wait_countdown",
					1
				},
				{
					"is_playing",
					0
				}
			};
			// On success the local continue data is removed and the popup closes; on failure an
			// error popup shows the response code and this popup stays open.
			dataManager.SendEvent2Status("set", CommunicationUtil.CreateParam(param), delegate
			{
				dataManager.DeleteContinueSurvivalFile();
				dataManager.ContinueSurvivalJson = null;
				base.OnClose();
			}, delegate(MFResponseCode responseCode)
			{
				SimplePopup simplePopup = PopupUtil.CreatePopup<SimplePopup>();
				simplePopup.Title = Localization.Get("popup_get_product_error_title");
				simplePopup.Body = Localization.Get("error_code") + " : " + responseCode.code;
			});
		}
	}
}
