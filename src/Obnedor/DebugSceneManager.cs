/*
 * Each method sends one server request through CommunicationUtil, with fixed test parameters, and
 * logs what comes back. Indicator.Show is called before the request, and Indicator.Stop runs
 * inside the completion callback after FinishCommon. FinishCommon writes a warning for unexpected
 * response codes and dumps the response data to the Unity console. Several methods reuse the
 * MainStatus request and add a parameter dictionary wrapped by CommunicationUtil.CreateParam. The
 * event methods first build EventList, EventStatus or EventRanking from the result, and on failure
 * show a popup whose retry action calls the same method again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Obnedor{
	public class DebugSceneManager : SceneBase {
		private void MainStatus()
		{
			Indicator.Show();
			CommunicationUtil.MainStatus((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// 自分の招待コード生成
		private void MainInvite()
		{
			Indicator.Show();
			CommunicationUtil.MainInvite("",(MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// お知らせ一覧表示
		private void MainNews()
		{
			Indicator.Show();
			CommunicationUtil.MainNews((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// 機種変更（お引き継ぎ）発行
		private void HandoverCode()
		{
			Indicator.Show();
			CommunicationUtil.HandoverCode((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// 機種変更登録
		private void HandoverRegist()
		{
			Indicator.Show();
			CommunicationUtil.HandoverRegist("",(MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// 機種変更照会
		private void UserInquirycode()
		{
			Indicator.Show();
			CommunicationUtil.UserInquirycode((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// プレゼント確認
		private void PresentList()
		{
			Indicator.Show();
			CommunicationUtil.PresentList((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// プレゼント受取
		private void PresentReceive()
		{
			Indicator.Show();
			CommunicationUtil.PresentReceive((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// プレゼント受取(単体)
		private void PresentSinglereceive()
		{
			Indicator.Show();
			var param = new Dictionary<string,object>(){
				{"present_id", ""}
			};
			// Unlike the other calls, this one passes its parameter dictionary after the callback,
			// and passes it raw rather than through CreateParam.
			CommunicationUtil.PresentSinglereceive((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			},param);
		}

		// プレゼント受取(一括)
		private void PresentAllreceive()
		{
			Indicator.Show();
			CommunicationUtil.PresentAllreceive((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}
		// プレゼント履歴
		private void PresentHistory()
		{
			Indicator.Show();
			CommunicationUtil.PresentHistory((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}
		// イベントプレゼント
		private void PresentRegistcode()
		{
			Indicator.Show();
			// The two fixed strings are test arguments handed straight to the request; nothing
			// else in this class depends on them.
			CommunicationUtil.PresentRegistcode("testevent02","testcode201",(MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}
		// キャンペーンプレゼント
		private void PresentCampaignlist()
		{
			Indicator.Show();
			CommunicationUtil.PresentCampaignlist((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// ショップアイテム一覧
		private void ShopList()
		{
			Indicator.Show();
			CommunicationUtil.ShopList((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		// ショップアイテム購入
		private void ShopIspurchase()
		{
			Indicator.Show();
			CommunicationUtil.ShopIspurchase("","",(MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			});
		}

		private void ShopInfo()
		{

		}

		private void HeartPayment(){
			Indicator.Show();
			// This uses the same MainStatus request as MainStatus(). The only difference is the
			// heart_payment flag of 1 in the parameters built by CreateParam.
			CommunicationUtil.MainStatus((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			},
			CommunicationUtil.CreateParam(new Dictionary<string,object>(){
				{"heart_payment",1},
			}));
		}

		private void CrystalPayment(){
			Indicator.Show();
			// Same shape as HeartPayment, but the parameter set carries crystal_payment = 1
			// instead.
			CommunicationUtil.MainStatus((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			},
			CommunicationUtil.CreateParam(new Dictionary<string,object>(){
				{"crystal_payment",1},
			}));
		}

		private void UnlimitedPayment(){
			Indicator.Show();
			// Another MainStatus request. Its parameters carry a type string and area 1, stage 1,
			// instead of a single payment flag.
			CommunicationUtil.MainStatus((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			},
			CommunicationUtil.CreateParam(new Dictionary<string,object>(){
				{"type","unlimited_payment"},
				{"area",1},
				{"stage",1},
			}));	
		}

		private void GetStageInfo(){
			Indicator.Show();
			// The "get" form of StageInfo takes a list of selector dictionaries. This list has one
			// entry, with type "area" and value 1.
			var list = new List<Dictionary<string,object>>();
			var param = new Dictionary<string,object>();
			param.Add("type","area");
			param.Add("value",1);
			list.Add(param);
			CommunicationUtil.StageInfo((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			},"get",list);
		}

		private void SetStageInfo(){
			Indicator.Show();
			var json = new Dictionary<string,object>(){
				{"area" ,1},
				{"stage" ,1},
				{"constellation",1},
				{"cleartime",1},
				{"score",1},
				{"freeplay",1},
			};
			// The "set" form builds its list with CreateParam from one flat dictionary of stage
			// fields, each set to 1.
			var list = CommunicationUtil.CreateParam(json);
			CommunicationUtil.StageInfo((MFRequestData result) =>
			{
				FinishCommon(result);
				Indicator.Stop();
			},"set",list);
		}

		// イベント一覧
		private void EventList()
		{
			Indicator.Show();
			CommunicationUtil.EventList((MFRequestData result) =>
			{
				try{
					// Constructing EventList doubles as the response check. If it throws
					// ArgumentException, FinishCommon is skipped, so nothing is dumped for that
					// response.
					new EventList(result);
					FinishCommon(result);
				}catch(ArgumentException){
					// When the code equals "2000", the exception is dropped silently. Any other
					// code opens a popup whose retry sends a fresh EventList request.
					if(result.responseCode != "2000"){
						PopupUtil.CommunicationError(result,true,() =>EventList());
					}
				}
				// Stop runs after both the success and the popup paths; a retry calls Show again
				// on its own.
				Indicator.Stop();
			});
		}

		private void GetEventStatus(){
			Indicator.Show();
			CommunicationUtil.EventStatus((MFRequestData result) =>
			{
				try{
					new EventStatus(result);
					FinishCommon(result);
				}catch(ArgumentException){
					if(result.responseCode != "2000"){
						// Same check-and-retry pattern as EventList, but the retry re-runs the
						// "get" request.
						PopupUtil.CommunicationError(result,true,() =>GetEventStatus());
					}
				}
				Indicator.Stop();
			},"get");
		}

		private void SetEventStatus(){
			Indicator.Show();
			var param = new Dictionary<string,object>(){
				{"id",2},
				{"score",100},
				{"stage",10},
			};
			// The "set" call sends id 2, score 100 and stage 10 through CreateParam. A retry
			// resends the same values.
			CommunicationUtil.EventStatus((MFRequestData result) =>
			{
				try{
					new EventStatus(result);
					FinishCommon(result);
				}catch(ArgumentException){
					if(result.responseCode != "2000"){
						PopupUtil.CommunicationError(result,true,() =>SetEventStatus());
					}
				}
				Indicator.Stop();
			},"set",CommunicationUtil.CreateParam(param));
		}
		// ランキング
		private void EventRanking(){
			Indicator.Show();
			var param = new Dictionary<string,object>(){
				{"id",2},					// イベントID
				{"category","weekly"},							// カテゴリ(weekly/daily/allday)
				{"tense","past"},							// 時制(past未来何も無しで当日)
				{"is_total" , 1},
			};
			// The ranking request follows the same pattern: EventRanking is built from the result,
			// and only ArgumentException with a code other than "2000" offers a retry.
			CommunicationUtil.EventRanking((MFRequestData result) =>
			{
				try{
					new EventRanking(result);
					FinishCommon(result);
				}catch(ArgumentException){
					if(result.responseCode != "2000"){
						PopupUtil.CommunicationError(result,true,() =>EventRanking());
					}
				}
				Indicator.Stop();
			},CommunicationUtil.CreateParam(param));
		}

		private void Test(){
		}

		private void FinishCommon(MFRequestData result)
		{
			// isLog is true only for errorType None or ResourceVersion. With any other error type,
			// no warning is written, but the data dump below still runs.
			var isLog = result.errorType == MFRequestErrorType.None || result.errorType == MFRequestErrorType.ResourceVersion;
			if(isLog)
			{
				if(result.responseCode != "2000")
				{
					Debug.LogWarning(result.responseCode.code + " : " + result.errorMessage);
				}
			}
			// The as cast yields null when data is not a Dictionary<string,object>, and that null
			// is passed to DumpJsonData unchanged.
			var resultData = result.data as Dictionary<string,object>;
			Debug.Log(CommunicationUtil.DumpJsonData(resultData));
		}
	}
}
