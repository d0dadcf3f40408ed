/*
 * Adds server syncing to the stage-clear popup. After scoring, it sends the stage result. If the
 * clear raised rank or recovered stamina, it then sends a main-status request. Flags tie the steps
 * together: isFinishStageInfo marks that the first request succeeded, isFinishCommunication marks
 * that every needed request is done, and isPushButton blocks repeated closes. Closing before
 * communication ends shows an indicator and waits in a coroutine, whose timeout retry resends
 * whichever request is still pending. Once finished, the popup either returns to stage select or,
 * on a rank update, opens the clear-result popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using Renvotor;

namespace Obnedor
{
	/// <summary>
	/// メインステージクリアポップアップ.
	/// </summary>
	public class MainStageClearPopup : StageClearPopup
	{
		/// <summary>
		/// ステージ情報の送信が成功した後に一度だけ呼び出されるコールバック.
		/// </summary>
		public Action onSendStageInfoSuccess;
		
		/// <summary>
		/// 初期化.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			InitTutorial();
		}
		
		/// <summary>
		/// スコア登録処理.
		/// </summary>
		/// <param name="clearResult">クリア結果.</param>
		/// <param name="stageData">ステージデータ.</param>
		public override void GameScore(ClearResultData clearResult, StageDataColumn stageData)
		{
			base.GameScore(clearResult, stageData);
			
			// With communication off by the debug switch, communication is marked finished at
			// once, so OnClose goes straight to its result branch without the waiting coroutine.
			if (!DebugTool.IS_COMMUNICATION)
			{
				isFinishCommunication = true;
				return;
			}
			
			SendStageInfo();
		}
		
		/// <summary>
		/// 閉じるイベント
		/// </summary>
		public override void OnClose()
		{
			// Repeated taps are ignored once a close has started, including while the coroutine is
			// waiting.
			if (isPushButton)
			{
				return;
			}
			
			isPushButton = true;
			
			// A request is still in flight, so the coroutine waits for it before choosing where to
			// go.
			if (!isFinishCommunication)
			{
				StartCoroutine(_OnClose());
				return;
			}
			
			// With no rank update, the scene change is registered as the close-finish callback
			// before base.OnClose runs, so stage select loads only after the popup closes.
			if (!scoreBoard.ClearResultData.IsUpdateRank())
			{
				OnCloseFinish = () => {
					ToStageSelectScene();
				};
				
				base.OnClose();
			}
			else
			{
				OpenClearResultPopup();
			}
		}
		
		/// <summary>
		/// ボタン閉じるイベントコルーチン.
		/// </summary>
		private IEnumerator _OnClose()
		{
			Indicator.Show();
			
			// The timeout retry resends the request that has not yet succeeded: main status if
			// stage info already went through, otherwise stage info, which chains into main status
			// when needed.
			if (isFinishStageInfo)
			{
				Indicator.SetCallback(() => {
					Indicator.OpenTimeOutPopup(true, () => {
						SendMainStatus();
					});
				});
			}
			else
			{
				Indicator.SetCallback(() => {
					Indicator.OpenTimeOutPopup(true, () => {
						SendStageInfo();
					});
				});
			}

			// Polls once per frame until a success path sets isFinishCommunication. A failure
			// shows an error popup whose retry resends the request, so this loop keeps waiting.
			while (!isFinishCommunication)
			{
				yield return null;
			}
			
			Indicator.Stop();
			
			if (!scoreBoard.ClearResultData.IsUpdateRank())
			{
				OnCloseFinish = () => {
					ToStageSelectScene();
				};
				
				base.OnClose();
			}
			else
			{
				OpenClearResultPopup();
			}
		}

		/// <summary>
		/// チュートリアル初期化.
		/// </summary>
		private void InitTutorial()
		{
			bool isFinish = PlayerPrefsManager.IsFinishTutorial(PlayerPrefsManager.TutorialType.PlayStage);
			if (!isFinish)
			{
				TutorialStageClear tutorial = GetComponent<TutorialStageClear>();
				tutorial.enabled = true;
			}	
		}
		
		/// <summary>
		/// ステージ情報送信処理.
		/// </summary>
		private void SendStageInfo()
		{
			ShanghaiStatus shanghaiStatus = UserDataUtil.GetShanghaiStatus();
			bool isHard = CommonManager.GetInstance().IsHard;
			SELECTED_AREA areaEnum = isHard ? shanghaiStatus.CurrentAreaHard : shanghaiStatus.CurrentArea;
			// The area is sent 1-based, so constellation index 0 goes out as 1. The area enum is
			// read from the hard or normal field to match the current mode.
			int area = StageDataUtil.GetConstellationIndex(areaEnum) + 1;
			
			// Key names follow the difficulty: hard mode sends score_hard and freeplay_hard
			// instead of score and freeplay.
			Dictionary<string, object> param = new Dictionary<string, object>() {
				{ "area", area },
				{ "stage", stageData.StageNum },
				{ isHard ? "score_hard" : "score", scoreBoard.ClearResultData.CurrentBestScore },
				{ isHard ? "freeplay_hard" : "freeplay", 0 } // フリープレイはまだ未対応なので0固定が常に送られる.
			};
			
			// When the debug connection type names this call, the shared CommunicationUtil.isDebug
			// flag is set before sending.
			if (CommonManager.GetInstance().type == DebugTool.ConnectionType.MainStageClearPopup_SendStageInfo)
			{
				CommunicationUtil.isDebug = true;
			}
			
			CommunicationUtil.StageInfo((result) => {
				try
				{
					if (result == null)
					{
						Debug.Log("<color=red>Null!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!</color>");
					}
					else
					{
						MFRequestData dict = result;
						
						if (dict == null)
						{
							throw new ArgumentException();
						}
						else if (dict.errorType != MFRequestErrorType.None && dict.errorType != MFRequestErrorType.AppVersion)
						{
							throw new ArgumentException();
						}
						else if (dict.responseCode != "2000")
						{
							throw new ArgumentException();
						}
						else
						{
							Dictionary<string, object> response = ShanghaiTools.ToSimpleDictionary(dict.data);
							if (response == null)
							{
								throw new ArgumentException();
							}
							
							string jsonString = Json.Serialize(dict.data);
							Debug.Log("JsonData\n" + jsonString);
						}
					}
					
					new StageInfo(result);

					// 成功時に一度だけ呼び出す.
					if(onSendStageInfoSuccess != null)
					{
						onSendStageInfoSuccess();
					}
					onSendStageInfoSuccess = null;
					
					// A follow-up status request is needed only for a rank update or a normal or
					// hard stamina recovery. Otherwise communication ends here, and any indicator
					// left by a waiting close is stopped.
					if (!scoreBoard.ClearResultData.IsUpdateRank()
						&& !scoreBoard.ClearResultData.IsRecoverStaminaNormal()
						&& !scoreBoard.ClearResultData.IsRecoverStaminaHard())
					{
						isFinishCommunication = true;
						if (Indicator.isShow())
						{
							Indicator.Stop();
						}
					}
					else
					{
						// This flag makes the close coroutine's timeout retry SendMainStatus
						// rather than resending stage info.
						isFinishStageInfo = true;
						SendMainStatus();
					}

				}
				catch (System.ArgumentException exception)
				{
					Debug.Log("<color=cyan>レスポンスデータがnull、またはエラーコードが返却された.</color>");
					
					// Both catch blocks show a communication error whose retry calls SendStageInfo
					// again. They differ only in the log line.
					PopupUtil.CommunicationError(result, true, () => {
						SendStageInfo();
					});
					
					if (Indicator.isShow())
					{
						Indicator.Stop();
					}
					
					DeviceConsole.Log("-SH-:Exception " + exception);
				}
				catch (System.Exception exception)
				{
					Debug.Log("<color=cyan>その他の例外.</color>");
					
					PopupUtil.CommunicationError(result, true, () => {
						SendStageInfo();
					});
					
					if (Indicator.isShow())
					{
						Indicator.Stop();
					}
					
					DeviceConsole.Log("-SH-:Exception " + exception);
				}
			}, "set", CommunicationUtil.CreateParam(param));
		}
		
		/// <summary>
		/// 状態取得処理(MAIN).
		/// </summary>
		private void SendMainStatus()
		{
            ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
            // Keys are added only for the conditions that applied. A rank update adds crystal
            // pieces and level points, and any stamina recovery adds heart_repay 1. For example, a
            // rank up without recovery sends two keys.
            Dictionary<string, object> param = new Dictionary<string, object>();;
			
			if (scoreBoard.ClearResultData.IsUpdateRank())
			{
				param.Add("piece_crystal", status.CrystalPieceCnt);
				param.Add("ex_point", status.LevelPoint);
			}
			
			if (scoreBoard.ClearResultData.IsRecoverStaminaNormal()
				|| scoreBoard.ClearResultData.IsRecoverStaminaHard())
			{
				param.Add("heart_repay", 1);
			}
			
			if (CommonManager.GetInstance().type == DebugTool.ConnectionType.MainStageClearPopup_SendMainStatus)
			{
				CommunicationUtil.isDebug = true;
			}
			
			CommunicationUtil.MainStatus((result) => {
				try
				{
					// On success the new status is stored and both flags are set, which ends the
					// coroutine's wait and releases the button lock.
					MainStatus cs = new MainStatus(result);
					status.SetMainStatus(cs);
					
					isPushButton = false;
					isFinishCommunication = true;
				}
				catch (System.ArgumentException exception)
				{
					// On failure the flags stay unset, so a waiting close keeps polling until a
					// retry succeeds.
					PopupUtil.CommunicationError(result, true, () => {
						SendMainStatus();
					});
					
					DeviceConsole.Log("-SH-:Exception " + exception);
				}
				catch (System.Exception exception)
				{
					PopupUtil.CommunicationError(result, true, () => {
						SendMainStatus();
					});
					
					DeviceConsole.Log("-SH-:Exception " + exception);
				}
				
				// The indicator is stopped whether the response succeeded or failed.
				if (Indicator.isShow())
				{
					Indicator.Stop();
				}
				
			}, CommunicationUtil.CreateParam(param));
		}
	}
}
