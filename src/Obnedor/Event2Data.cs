/*
 * Holds one event's identity and schedule as received from the server, and builds the id-and-type
 * filter list used when asking for that event's status.
 */
using UnityEngine;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
	//-----------------------------------------------------
	// イベント
	//-----------------------------------------------------
	public class Event2Data
	{
		//状態で返却させるランキングListで使用する
		public Dictionary<string, Dictionary<string, List<Event2RewardData>>> reward; //!< リワードを配布する順位帯

		/// <summary>
		/// -1 and empty strings mark fields not yet filled; the constructor fills all five through
		/// Set.
		/// </summary>
		public int id  					= -1;				//!< ※通信で取得したものを設定する イベントを識別するための値
		public string type 				= string.Empty;	//!< ※通信で取得したものを設定する イベントタイプ
		public string version			= string.Empty;	//!< ※通信で取得したものを設定する イベントバージョン
		public string start_time		= string.Empty;	//!< ※通信で取得したものを設定する イベント開始日時 	yyyy-mm-dd HH:mm:ss
		public string end_time			= string.Empty;	//!< ※通信で取得したものを設定する イベント終了日時	yyyy-mm-dd HH:mm:ss

		public Event2Data(int id, string type, string version, string start_time, string end_time)
		{
			Set(id, type, version, start_time, end_time);
		}

		//-----------------------------------------------------
		// 通信で取得したものを設定する
		//-----------------------------------------------------
		public void Set(int id, string type, string version, string start_time, string end_time)
		{
			// Set overwrites every field at once, so calling it again replaces the whole identity
			// and schedule.
			this.id 			= id;
			this.type 			= type;
			this.version 		= version;
			this.start_time 	= start_time;
			this.end_time 		= end_time;
		}

		//-----------------------------------------------------
		// 通信用パラメータ作成
		// idとtypeのフィルターで通信することに注意！
		//-----------------------------------------------------
		public List<Dictionary<string, object>> GetSendParamForEvent2Status()
		{
			// Produces two filter entries, each with "type" naming the field and "value" holding
			// it; id 7 gives {type: "id", value: 7}, followed by the entry for the event type.
			List<Dictionary<string, object>> param = new List<Dictionary<string, object>>();
			
			Dictionary<string, object> target_param = new Dictionary<string, object>();
			target_param.Add("type", "id");
			target_param.Add("value", id);
			param.Add(target_param);
			
			target_param = new Dictionary<string, object>();
			target_param.Add("type", "type");
			target_param.Add("value", type);
			param.Add(target_param);

			return param;
		}
	}
}
