/*
 * Fills in missing hard-stage records for one area. Execute compares the current hard stage with
 * the maximum. If it is behind, it runs SendCheckStageInfo, which walks stages upward from 1 and
 * requests each stage's info. Where the hard score is zero or less, it sends a set request. The
 * walk stops once the shortfall count reaches zero or the end stage is passed, and the callback
 * reports whether a walk happened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Obnedor
{
	public class FillHardStage : FillStageBase
	{
		public FillHardStage ()
		{
		}

		/// <summary>
		/// 実行
		/// </summary>
		public override IEnumerator Execute(StageInfo stageInfo, int area, int maxArea, System.Action<bool> callback)
		{
			int current = stageInfo.GetCurrentHardStage();
			int max = stageInfo.GetMaxHardStage();
			bool isUpdate = false;

			//gp hard : "false" も実行しよう、GPにらみ合わせるため
			if( current < max ){
				// Example: current 7 and max 10 give a count of 3, so the walk stops after three
				// stages have been set.
				int count = max - current;
				yield return base.StartCoroutine(SendCheckStageInfo(area, max, count));
				isUpdate = true;
			}

			if(callback != null) {
				callback(isUpdate);
			}
			yield return null;
		}

		protected override IEnumerator SendCheckStageInfo(int area, int endStage, int count)
		{
			int stage = 1;
			bool isFinish;
			while(stage <= endStage) {
				// Each request re-arms the indicator timeout. On timeout, the popup's button quits
				// the app.
				Indicator.SetCallback(() => {
					Indicator.OpenTimeOutPopup(
						false,
						() => {
							Application.Quit();
						}
					);
				});
				Indicator.ResetTimeOut();

				isFinish = false;

				var param = new Dictionary<string, object>{
					{ "area", area },
					{ "stage", stage },
				};

				if(CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.FillHardStage_SendCheckStageInfo) {
					CommunicationUtil.isDebug = true;
				}

				CommunicationUtil.StageInfo((result) => {
					try {
						StageInfo stageInfo = new StageInfo(result);
						// Only the first entry of the returned list is checked, and count drops
						// only after the set request completes.
						if( stageInfo.StageDataList[0].scoreHard <= 0 ){
							base.StartCoroutine(SendSetStageInfo(area, stage, true, () => {
								isFinish = true;
								count--;
							}));
						}else{
							isFinish = true;
						}
					}catch(System.ArgumentException e) {
						PopupUtil.CommunicationError(result, false, () => {
							//アプリを終了
							Application.Quit();
						}, Localization.Get("popup_communication_error_body"));
						DeviceConsole.Log("-SH-:Exception " + e);
						Indicator.Stop();
					}catch(System.Exception e) {
						PopupUtil.CommunicationError(result, false, () => {
							//アプリを終了
							Application.Quit();
						}, Localization.Get("popup_communication_error_body"));
						DeviceConsole.Log("-SH-:Exception " + e);
						Indicator.Stop();
					}
				}, "get", 
				CommunicationUtil.CreateParam(param), true);

				// Polls every frame until the handler sets isFinish. The catch branches do not set
				// it, so after an error the loop keeps waiting while the quit popup is shown.
				while(!isFinish) {
					yield return new WaitForSeconds(0f); ;
				}

				if( count <= 0 ){
					break;
				}else{
					stage++;
				}
			}
			yield return null;
		}
	}
}
