/*
 * Fills in missing normal-stage records for one area. Execute works out how many stages the server
 * list lacks. For the area being played it uses the user's MaxStage; otherwise it uses a fixed 105
 * for area 1 or 100 for other areas. It then runs SendCheckStageInfo, which walks stages upward
 * from 1 and requests each one. An ArgumentException with response code "2000" makes that stage
 * get a set request. The walk stops when the shortfall count reaches zero or the end stage is
 * passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Obnedor
{
	/// <summary>
	/// ノーマルステージのモデル
	/// </summary>
	public class FillNormalStage : FillStageBase
	{
		/// <summary>
		/// 	コンストラクタ
		/// </summary>
		public FillNormalStage()
		{
		}

		/// <summary>
		/// 実行
		/// </summary>
		public override IEnumerator Execute(StageInfo stageInfo, int area, int maxArea, System.Action<bool> callback)
		{
			//count : サーバーから来たステージ情報が足りない
			int count = 0;
			bool isUpdate = false;
			
			//今プレイしているエリアを取得
			if( maxArea == area ) {
				var ss = UserDataUtil.GetShanghaiStatus();

				Debug.Log("stageInfo.count = " + stageInfo.StageDataList.Count);
				Debug.Log("ss.MaxStage = " + ss.MaxStage);

				//エリアが最大の時は
				if( stageInfo.StageDataList.Count < ss.MaxStage ){
					// Example: MaxStage 12 with 9 entries returned gives a count of 3.
					count = ss.MaxStage - stageInfo.StageDataList.Count;
					yield return base.StartCoroutine(SendCheckStageInfo(area, ss.MaxStage, count));
					isUpdate = true;
				}
			} else {
				//各エリアのステージ数(1 = 105, その他 = 100)
				int maxStage = 100;
				if( area == 1 ) {
					maxStage = 105;
				}
                // The != test also fires on an over-full list. The count is then negative, so the
                // walk breaks after checking only stage 1.
                if(stageInfo.StageDataList.Count != maxStage) {
					count = maxStage - stageInfo.StageDataList.Count;
					yield return base.StartCoroutine(SendCheckStageInfo(area, maxStage, count));
					isUpdate = true;
				}
			}
			if(callback != null) {
				callback(isUpdate);
			}
			yield return null;
		}
		#region 内部処理

		/// <summary>
		/// ステージ情報をチェックする(足りない情報を取って、setstage する)
		/// </summary>
		protected override IEnumerator SendCheckStageInfo(int area, int endStage, int count)
		{
			int stage = 1;
			bool isFinish;
			while(stage <= endStage) {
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

				if( CommonManager.GetInstance().type == Renvotor.DebugTool.ConnectionType.FillNormalStage_SendCheckStageInfo ) {
					CommunicationUtil.isDebug = true;
				}

				CommunicationUtil.StageInfo((result) => {
					try {
                        StageInfo stageInfo = new StageInfo(result);
                    if(stageInfo != null) {
						}
						// A successful parse means the stage exists, so the walk moves on without
						// changing count.
						isFinish = true;
					}catch(System.ArgumentException e) {
						// Only code "2000" leads to a set request, and count drops once that
						// request completes. Other codes show the quit popup and never set
						// isFinish, so the wait below keeps polling.
						if( result.responseCode == "2000" ) {
							base.StartCoroutine(SendSetStageInfo(area, stage, false, () => {
								isFinish = true;
								count--;
							}));
						} else {
							PopupUtil.CommunicationError(result, false, () => {
								//アプリを終了
								Application.Quit();
							}, Localization.Get("popup_communication_error_body"));
							Indicator.Stop();
						}
					}
				}, "get", 
				CommunicationUtil.CreateParam(param), true);

				while(!isFinish) {
					yield return new WaitForSeconds(0f); ;
				}

				// The stage advances only while stages are still owed.
				if( count <= 0 ){
					break;
				}else{
					stage++;
				}
            }
			yield return null;
		}
		#endregion
	}

}
