/*
 * Sends the stage delete request and, on success, stores the new status and resets local continue
 * files, stored prefs, areas and stage data. It then shows a completion popup whose close returns
 * to the Logo scene. Each failure path shows a communication error whose callback retries the
 * whole request, and a timeout does the same. sceneManager must be assigned before OnDelete runs,
 * because it handles the scene change.
 */
using System;
using UnityEngine;

namespace Obnedor
{
	public class StageDataDeleteLastConfirmationPopup :SimpleTwoButtonPopup
	{
		[HideInInspector] public SceneBase sceneManager;

		public void OnDelete(){
			Indicator.Show ();
			// On timeout, the popup's callback calls OnDelete again, which sends the whole request
			// once more.
			Indicator.SetCallback (delegate() {
				Indicator.OpenTimeOutPopup (true, delegate() {
					OnDelete ();
				});
			});
			CommunicationUtil.StageDelete ((result) => {
				try {
					MainStatus status = new MainStatus (result);
					ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus ();
					ss.SetMainStatus (status);
					DataManager dm = UserDataUtil.GetDataManager ();
					// All local progress is reset to match the server's deleted state: continue
					// files for each mode, both current areas set to MOUSE, and hard mode turned
					// off.
					PlayerPrefsManager.InitializeForStageInfoDelete ();
					dm.DeleteContinueFile ();
					dm.DeleteContinueHardFile ();
					dm.DeleteContinueBHFile ();
					dm.DeleteContinueSpeedFile ();
					ss.CurrentArea = SELECTED_AREA.MOUSE;
					ss.CurrentAreaHard = SELECTED_AREA.MOUSE;
					ss.ClearCurrentStage ();
					dm.InitStagaDataForStageDelete ();
					CommonManager.GetInstance ().IsHard = false;
					SimplePopup popup = PopupUtil.CreatePopup<SimplePopup> (true, true);
					popup.Title = Localization.Get ("stage_data_delete_title");
					popup.Body = Localization.Get ("stage_data_delete_complete_body");
					// The Logo scene loads only after the completion popup is closed.
					popup.OnCloseFinish = delegate() {
						sceneManager.SceneChange("Logo", true, null);
					};
					OnClose();
				} catch (System.ArgumentException e) {
					DeviceConsole.Log("-SH-:Exception " + e);
					
					
					// Each error branch shows the same error popup, and its retry callback calls
					// OnDelete again.
					if (result.responseCode == "4190" ||
					    result.responseCode == "4191" ||
					    result.responseCode == "4199" ||
					    result.responseCode == "4109") {
						
						PopupUtil.CommunicationError (result, true, delegate() {
							OnDelete ();
						}, string.Empty);
					} else {
						
						PopupUtil.CommunicationError (result, true, delegate() {
							OnDelete ();
						}, string.Empty);
					}
				} catch (Exception) {
					
					PopupUtil.CommunicationError (result, true, delegate() {
						OnDelete ();
					}, string.Empty);
				}
				// Runs after success and failure alike.
				Indicator.Stop ();
			});
		}
	}
}
