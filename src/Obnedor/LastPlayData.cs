/*
 * Turns server event responses, given as string-keyed dictionaries, into event lists, rankings and
 * player status for the Event2 format and for an older event format. Event2List builds events with
 * nested rewards, sorts them by id, and uses a "date" entry to set the server time and a
 * next-update time six hours later. Event2Ranking and Event2Status keep their results in static
 * dictionaries and fields, so every instance reads and writes the same cache. Constructing one of
 * them from a request fills only the slots that response covers. Static helpers convert events and
 * infinity status between the old and new shapes. EventRanking can also save its JSON to a file
 * under the persistent data path and load it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using MiniJSON;

namespace Obnedor
{
	/// <summary>
	/// Holds the parsed Event2 events; after SetData the list is ordered by id, highest first, and
	/// both dates start at DateUtil.Now from construction.
	/// </summary>
	public class Event2List : ApiDataBase
	{
		public List<Event2Data> list = new List<Event2Data>();

		private DateTime _serverDate = DateUtil.Now;

		private DateTime _nextUpdate = DateUtil.Now;

		public DateTime serverDate {
			get {
				return _serverDate;
			}
		}

		public DateTime nextUpdate {
			get {
				return _nextUpdate;
			}
		}

		public Event2List()
		{
		}

		public Event2List(MFRequestData requestData)
			: base(requestData)
		{
			// Parses the dictionary the base constructor exposes as data, so the list and dates
			// are filled as soon as construction ends.
			SetData(data);
		}

		public void SetNextUpdateDate(DateTime newDate)
		{
			// Rebuilding from Ticks keeps the instant but gives a DateTime whose Kind is
			// Unspecified.
			_nextUpdate = new DateTime(newDate.Ticks);
		}

		public void SetData(Dictionary<string, object> data)
		{
			// Null or empty input leaves the earlier list and dates as they were, but any
			// non-empty input clears the list first, so a response holding only "date" leaves no
			// events.
			if (data == null || data.Count == 0) {
				return;
			}
			
			this.list.Clear();
			
			foreach (var keyValuePair in data) {
				// The "date" entry carries the server time; every other key is taken as an event
				// id and its value as that event's fields.
				if (keyValuePair.Key.Equals("date")) {
					string text = keyValuePair.Value.ToString();
					this._serverDate = DateUtil.Parse(text);
					// Pushes the parsed server time into the shared watch, so reading a list also
					// moves the app's clock.
					CommonManager.GetInstance().watch.SetDate(this._serverDate, true);
					this._nextUpdate = new DateTime(this.serverDate.Ticks);
					// Next update is six hours after the server date, for example 12:00 gives
					// 18:00; this overwrites any earlier SetNextUpdateDate value.
					this._nextUpdate = this._nextUpdate.AddHours(6.0);
				} else {
					this.list.Add(this.GetEventData(UniLib.ObnedorTools.ToInt(keyValuePair.Key, 0), UniLib.ObnedorTools.ToSimpleDictionary(keyValuePair.Value)));
				}
			}

			// Descending by id, so ids 3, 7, 5 end as 7, 5, 3; List.Sort is not stable, so events
			// with equal ids may come out in either order.
			this.list.Sort((Comparison<Event2Data>)((A, B) => B.id - A.id));			
		}

		private Event2Data GetEventData(int id, Dictionary<string, object> data)
		{
			// Each event record must hold type, version, start_time, end_time and reward, because
			// the dictionary indexer throws on a missing key.
			Event2Data event2Data = new Event2Data(id, data ["type"].ToString(), data ["version"].ToString(), data ["start_time"].ToString(), data ["end_time"].ToString());
			event2Data.reward = this.GetRewardData1(UniLib.ObnedorTools.ToSimpleDictionary(data ["reward"]));
			return event2Data;
		}

		/// <summary>
		/// Rewards nest in four levels: reward type, then category, then a map of entries whose
		/// keys are dropped, then each entry's fields. GetRewardData1 to 4 each handle one level,
		/// and a null or empty map at any level gives null, not an empty collection.
		/// </summary>
		private Dictionary<string, Dictionary<string, List<Event2RewardData>>> GetRewardData1(Dictionary<string, object> data)
		{
			if (data == null || data.Count == 0) {
				return null;
			}
			
			Dictionary<string, Dictionary<string, List<Event2RewardData>>> dictionary = new Dictionary<string, Dictionary<string, List<Event2RewardData>>>();
			using (Dictionary<string, object>.Enumerator enumerator = data.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					KeyValuePair<string, object> current = enumerator.Current;
					dictionary.Add(current.Key, this.GetRewardData2(UniLib.ObnedorTools.ToSimpleDictionary(current.Value)));
				}
			}
			return dictionary;
		}

		private Dictionary<string, List<Event2RewardData>> GetRewardData2(Dictionary<string, object> data)
		{
			if (data == null || data.Count == 0) {
				return null;
			}
			
			Dictionary<string, List<Event2RewardData>> dictionary = new Dictionary<string, List<Event2RewardData>>();
			using (Dictionary<string, object>.Enumerator enumerator = data.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					KeyValuePair<string, object> current = enumerator.Current;
					dictionary.Add(current.Key, this.GetRewardData3(UniLib.ObnedorTools.ToSimpleDictionary(current.Value)));
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Keeps only the values, in enumeration order, so an empty entry becomes a null element
		/// inside the list rather than being skipped.
		/// </summary>
		private List<Event2RewardData> GetRewardData3(Dictionary<string, object> data)
		{
			if (data == null || data.Count == 0) {
				return null;
			}
			
			List<Event2RewardData> list = new List<Event2RewardData>();
			using (Dictionary<string, object>.Enumerator enumerator = data.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					KeyValuePair<string, object> current = enumerator.Current;
					list.Add(this.GetRewardData4(UniLib.ObnedorTools.ToSimpleDictionary(current.Value)));
				}
			}
			return list;
		}

		private Event2RewardData GetRewardData4(Dictionary<string, object> data)
		{
			if (data == null || data.Count == 0) {
				return null;
			}
			
			// Each of the three keys must exist; ToInt is given 0 as its fallback.
			return new Event2RewardData(UniLib.ObnedorTools.ToInt(data ["border_ranking"], 0), UniLib.ObnedorTools.ToInt(data ["item_id"], 0), UniLib.ObnedorTools.ToInt(data ["quantity"], 0));
		}

		/// <summary>
		/// Linear scan that returns the first event with this id, or null when none matches.
		/// </summary>
		public Event2Data GetEventData(int id)
		{
			using (List<Event2Data>.Enumerator enumerator = this.list.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					Event2Data current = enumerator.Current;
					if(current.id == id) return current;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first event of this type in list order, which after SetData is the one with
		/// the highest id among those of that type.
		/// </summary>
		public Event2Data GetEventData(string type)
		{
			using (List<Event2Data>.Enumerator enumerator = this.list.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					Event2Data current = enumerator.Current;					
					if(current.type.Equals(type)) return current;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when no event has this id or the type or category is absent, including an
		/// empty reward map or type map, which parse as null.
		/// </summary>
		public List<Event2RewardData> GetRewardList(int id, string type, string category)
		{
			using (List<Event2Data>.Enumerator enumerator = this.list.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					Event2Data current = enumerator.Current;
					// A match on id alone does not stop the scan, so a later event with the same
					// id can still supply the list.
					if(current.id == id)
						if(current.reward != null && current.reward.ContainsKey(type))
							if(current.reward[type] != null && current.reward[type].ContainsKey(category))
								return current.reward[type][category];
				}
			}
			return null;
		}

		public static Event2Data ConvertDataFromOld(EventList.EventData data)
		{
			// The old shape has no type or version, so both become empty strings and no rewards
			// are attached.
			return new Event2Data(data.id, string.Empty, string.Empty, data.startTime, data.endTime);
		}

		public static EventList.EventData ConvertDataFromNew(Event2Data data)
		{
			// The type becomes the old title; version and rewards have no old counterpart and are
			// dropped.
			return new EventList.EventData {
				id = data.id,
				title = data.type,
				startTime = data.start_time,
				endTime = data.end_time
			};
		}
	}

	/// <summary>
	/// One row of a ranking list; GetRankingData sets every field except best_round, which it fills
	/// only for infinity rankings.
	/// </summary>
	public class Event2RankingData
	{
		public int member_id = -1;

		public string nick_name = string.Empty;

		public int score;

		public int ex_point;

		public int best_round;
	}

	public class Event2RankingSendParam
	{
		public string type;

		public string category;

		public string tense;

		public int tiles_num;

		public string kind;

		public int id = -1;
		
		/// <summary>
		/// Builds the request as a list of {type, value} pairs in a fixed order: id, type, the
		/// mode-specific pairs, then tense. For "infinity" or "survival" this gives id, type,
		/// category, tense; for "time_attack" with tiles_num 16 and kind "score" it gives id, type,
		/// tiles_num (16), kind, tense. Any other type sends only id, type and tense.
		/// </summary>
		public List<Dictionary<string, object>> GetSendParam()
		{
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("type", "id");
			dictionary.Add("value", this.id);
			list.Add(dictionary);
			dictionary = new Dictionary<string, object>();
			dictionary.Add("type", "type");
			dictionary.Add("value", this.type);
			list.Add(dictionary);
			if (this.type.Equals("infinity") || this.type.Equals("survival")) {
				dictionary = new Dictionary<string, object>();
				dictionary.Add("type", "category");
				dictionary.Add("value", this.category);
				list.Add(dictionary);
			} else if (this.type.Equals("time_attack")) {
				dictionary = new Dictionary<string, object>();
				dictionary.Add("type", "tiles_num");
				dictionary.Add("value", this.tiles_num);
				list.Add(dictionary);
				dictionary = new Dictionary<string, object>();
				dictionary.Add("type", "kind");
				dictionary.Add("value", this.kind);
				list.Add(dictionary);
			}
			dictionary = new Dictionary<string, object>();
			dictionary.Add("type", "tense");
			dictionary.Add("value", this.tense);
			list.Add(dictionary);
			return list;
		}
	}

	/// <summary>
	/// Caches ranking lists by mode. A null list means not loaded, and each constructor that takes
	/// a request fills just the one slot that request names.
	/// </summary>
	public class Event2Ranking : ApiDataBase
	{
		public Event2Ranking()
		{
			// Resets the shared static cache, so creating a default instance drops rankings that
			// any other instance loaded.
			Clear();
		}

		public Event2Ranking(MFRequestData requestData, int id, string type, string category, string tense)
			: base(requestData)
		{
			SetData(data, id, type, category, tense);
		}

		public Event2Ranking(MFRequestData requestData, int id, string type, int tiles_num, string kind, string tense)
			: base(requestData)
		{
			SetData(data, id, type, tiles_num, kind, tense);
		}

		/// <summary>
		/// Rebuilds the skeleton. Infinity and survival each get daily, weekly and total, each
		/// holding current and past. Time attack gets each tiles count in Consts, each holding time
		/// and score, and those hold current and past. Every leaf is null, so the ContainsData
		/// checks report nothing loaded.
		/// </summary>
		private void Clear()
		{
			infinity.Clear();
			survival.Clear();
			var array = new string[] { "daily", "weekly", "total" };
			var array2 = new string[] { "current", "past" };
			foreach (string key in array) {
				infinity.Add(key, new Dictionary<string, List<Event2RankingData>>());
				survival.Add(key, new Dictionary<string, List<Event2RankingData>>());
				foreach (string key2 in array2) {
					infinity [key].Add(key2, null);
					survival [key].Add(key2, null);
				}
			}
			timeAttack.Clear();
			var array3 = new string[] { "time", "score" };
			foreach (int key3 in Consts.EVENT_TIME_ATTACK_TILES_NUM) {
				timeAttack.Add(key3, new Dictionary<string, Dictionary<string, List<Event2RankingData>>>());
				foreach(string key4 in array3) {
					timeAttack[key3].Add(key4, new Dictionary<string, List<Event2RankingData>>());
					foreach(string key5 in array2) {
						timeAttack[key3][key4].Add(key5, null);
					}
				}
			}
		}

		/// <summary>
		/// Handles only the "infinity" and "survival" types; any other type stores nothing. Missing
		/// category or tense keys are created, so values outside the skeleton still work. Each
		/// value in data becomes one row in enumeration order, and that order is what the rank
		/// lookups count. The new list replaces the old one whole.
		/// </summary>
		public void SetData(Dictionary<string, object> data, int id, string type, string category, string tense)
		{
			if (data == null || data.Count == 0) {
				return;
			}
			if (type.Equals("infinity")) {
				if (!infinity.ContainsKey(category)) {
					infinity [category] = new Dictionary<string, List<Event2RankingData>> ();
				}
				if(!infinity [category].ContainsKey(tense)) {
					infinity [category] [tense] = null;
				}
				List<Event2RankingData> list = new List<Event2RankingData>();
				using (Dictionary<string, object>.Enumerator enumerator = data.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						KeyValuePair<string, object> current = enumerator.Current;
						list.Add(GetRankingData(UniLib.ObnedorTools.ToSimpleDictionary(current.Value), type));
					}
				}
				infinity[category] [tense] = list;
				return;
			}
			if (type.Equals("survival")) {
				if (!survival.ContainsKey(category)) {
					survival [category] = new Dictionary<string, List<Event2RankingData>> ();
				}
				if (!survival [category].ContainsKey(tense)) {
					survival [category] [tense] = null;
				}
				List<Event2RankingData> list2 = new List<Event2RankingData>();
				using (Dictionary<string, object>.Enumerator enumerator = data.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						KeyValuePair<string, object> current = enumerator.Current;
						list2.Add(GetRankingData(UniLib.ObnedorTools.ToSimpleDictionary(current.Value), type));
					}
				}
				survival [category] [tense] = list2;
			}
		}

		/// <summary>
		/// The time-attack slot is keyed by tiles_num, then kind, then tense, and the path is
		/// created when absent. The type passed in only matters to GetRankingData, where
		/// "time_attack" changes the default for a null score.
		/// </summary>
		public void SetData(Dictionary<string, object> data, int id, string type, int tiles_num, string kind, string tense)
		{
			if(data == null || data.Count == 0) {
				return;
			}
			if (!timeAttack.ContainsKey(tiles_num)) {
				timeAttack [tiles_num] = new Dictionary<string, Dictionary<string, List<Event2RankingData>>> ();
			}
			if (!timeAttack [tiles_num].ContainsKey(kind)) {
				timeAttack [tiles_num] [kind] = new Dictionary<string, List<Event2RankingData>> ();
			}
			if (!timeAttack [tiles_num] [kind].ContainsKey(tense)) {
				timeAttack [tiles_num] [kind] [tense] = null;
			}
			List<Event2RankingData> list = new List<Event2RankingData>();
			using (Dictionary<string, object>.Enumerator enumerator = data.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					KeyValuePair<string, object> current = enumerator.Current;
					list.Add(GetRankingData(UniLib.ObnedorTools.ToSimpleDictionary(current.Value), type));
				}
			}
			timeAttack[tiles_num][kind] [tense] = list;
		}

		/// <summary>
		/// member_id, nick_name, score and ex_point must be present as keys, since the indexer
		/// throws otherwise. A score key holding null becomes int.MaxValue (2147483647) for
		/// "time_attack" and 0 for every other type. best_round is read only for "infinity" and
		/// stays 0 otherwise.
		/// </summary>
		private Event2RankingData GetRankingData(Dictionary<string, object> data, string type)
		{
			Event2RankingData event2RankingData = new Event2RankingData();
			event2RankingData.member_id = UniLib.ObnedorTools.ToInt(data ["member_id"], 0);
			event2RankingData.nick_name = data ["nick_name"].ToString();
			int num = 0;
			if (type.Equals("time_attack")) {
				num = int.MaxValue;
			}
			event2RankingData.score = ((data ["score"] == null) ? num : UniLib.ObnedorTools.ToInt(data["score"], 0));
			event2RankingData.ex_point = UniLib.ObnedorTools.ToInt(data ["ex_point"], 0);
			if (type.Equals("infinity")) {
				event2RankingData.best_round = UniLib.ObnedorTools.ToInt(data ["best_round"], 0);
			}
			return event2RankingData;
		}

		/// <summary>
		/// True only when the whole key path exists and the leaf list is not null; leaves nulled by
		/// Clear or a Delete call count as absent.
		/// </summary>
		public bool ContainsDataInfinity(string category, string tense)
		{
			return infinity.ContainsKey(category) && infinity[category].ContainsKey(tense) && infinity[category][tense] != null;
		}

		public bool ContainsDataSurvival(string category, string tense)
		{
			return survival.ContainsKey(category) && survival[category].ContainsKey(tense) && survival[category][tense] != null;
		}

		public bool ContainsDataTimeAttack(int tiles_num, string kind, string tense)
		{
			return timeAttack.ContainsKey(tiles_num) && timeAttack [tiles_num].ContainsKey(kind) && timeAttack [tiles_num] [kind].ContainsKey(tense) && timeAttack [tiles_num] [kind] [tense] != null;
		}

		/// <summary>
		/// Returns the cached list itself, not a copy, so callers that change it change the shared
		/// cache.
		/// </summary>
		public List<Event2RankingData> GetInfinityRankingList(string category, string tense)
		{
			if (ContainsDataInfinity(category, tense)) {
				return infinity[category] [tense];
			}
			return null;
		}

		public List<Event2RankingData> GetSurvivalRankingList(string category, string tense)
		{
			if (ContainsDataSurvival(category, tense)) {
				return survival[category] [tense];
			}
			return null;
		}

		public List<Event2RankingData> GetTimeAttackRankingList(int tiles_num, string kind, string tense)
		{
			if (ContainsDataTimeAttack(tiles_num, kind, tense)) {
				return timeAttack[tiles_num][kind] [tense];
			}
			return null;
		}

		/// <summary>
		/// Rank is the 1-based position in the stored list, so a member at index 2 is rank 3. The
		/// result is -1 when the list is not loaded or the member is not in it. A null or empty
		/// category or tense falls back to the first entry of the matching Consts array.
		/// </summary>
		public int GetInfinityRank(int member_id, string category = null, string tense = null)
		{
			category = (string.IsNullOrEmpty(category) ? Consts.EVENT_CATEGORY [0] : category);
			tense = (string.IsNullOrEmpty(tense) ? Consts.EVENT_TENSE [0] : tense);
			List<Event2RankingData> list = GetInfinityRankingList(category, tense);
			if (list != null) {
				int num = 1;
				using (List<Event2RankingData>.Enumerator enumerator = list.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						Event2RankingData current = enumerator.Current;
						if (current.member_id == member_id) {
							return num;
						}
						num++;
					}
				}
			}
			return -1;
		}

		public int GetSurvivalRank(int member_id, string category = null, string tense = null)
		{
			category = (string.IsNullOrEmpty(category) ? Consts.EVENT_CATEGORY [0] : category);
			tense = (string.IsNullOrEmpty(tense) ? Consts.EVENT_TENSE [0] : tense);
			List<Event2RankingData> list = GetSurvivalRankingList(category, tense);
			if (list != null) {
				int num = 1;
				using (List<Event2RankingData>.Enumerator enumerator = list.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						Event2RankingData current = enumerator.Current;
						if (current.member_id == member_id) {
							return num;
						}
						num++;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Only tense has a fallback here; tiles_num and kind must name a loaded slot, or the
		/// result is -1.
		/// </summary>
		public int GetTimeAttackRank(int member_id, int tiles_num, string kind, string tense = null)
		{
			tense = (string.IsNullOrEmpty(tense) ? Consts.EVENT_TENSE [0] : tense);
			List<Event2RankingData> list = GetTimeAttackRankingList(tiles_num, kind, tense);
			if (list != null) {
				int num = 1;
				using (List<Event2RankingData>.Enumerator enumerator = list.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						Event2RankingData current = enumerator.Current;
						if (current.member_id == member_id) {
							return num;
						}
						num++;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Sets the leaf to null but keeps its keys, so later Contains checks report it absent.
		/// Returns false when nothing was loaded for that slot.
		/// </summary>
		public bool DeleteRankingDataInfinity(string category, string tense)
		{
			if (ContainsDataInfinity(category, tense)) {
				infinity [category] [tense] = null;
				return true;
			}
			return false;
		}

		public bool DeleteRankingDataSurvival(string category, string tense)
		{
			if (ContainsDataSurvival(category, tense)) {
				survival [category] [tense] = null;
				return true;
			}
			return false;
		}

		public bool DeleteRankingDataTimeAttack(int tiles_num, string kind, string tense)
		{
			if (ContainsDataTimeAttack(tiles_num, kind, tense)) {
				timeAttack[tiles_num] [kind] [tense] = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Calls Clear on the static cache, so this empties rankings for every instance, not just
		/// this one.
		/// </summary>
		public void DeleteRankingDataAll()
		{
			Clear();
		}

		public const int DataClearTime = 30 * 60;

		/// <summary>
		/// Static, so shared by all instances; keyed by category, then tense.
		/// </summary>
		public static Dictionary<string, Dictionary<string, List<Event2RankingData>>> infinity = new Dictionary<string, Dictionary<string, List<Event2RankingData>>>();

		public static Dictionary<string, Dictionary<string, List<Event2RankingData>>> survival = new Dictionary<string, Dictionary<string, List<Event2RankingData>>>();

		/// <summary>
		/// Static as well; keyed by tiles count, then kind ("time" or "score" in the skeleton),
		/// then tense.
		/// </summary>
		public static Dictionary<int, Dictionary<string, Dictionary<string, List<Event2RankingData>>>> timeAttack = new Dictionary<int, Dictionary<string, Dictionary<string, List<Event2RankingData>>>>();
	}

	public abstract class Event2StatusData
	{
		/// <summary>
		/// Stays -1 with an empty type until Event2Status.SetData fills it from a server record.
		/// </summary>
		public int id = -1;
		public string type = string.Empty;
	}

    public class Event2StatusDataInfinity : Event2StatusData
	{
		public int daily_score;
		public int weekly_score;
		public int total_score;
		public int best_round;
		public int play_wait_time;
		public int is_playing;
	}

	public class Event2StatusDataSurvival : Event2StatusData
	{
		public int daily_score;
		
		public int weekly_score;
		
		public int total_score;
		
		public bool free_play_possible;
		
		public int play_wait_time;
		
		public int is_playing;
	}

	public class Event2StatusDataTimeAttack : Event2StatusData
	{
		public int tiles_num;

		/// <summary>
		/// Starts at int.MaxValue, the same value SetData stores when the server sends a null
		/// best_time.
		/// </summary>
		public int best_time = int.MaxValue;
		
		public int total_score;
		
		public bool update_yesterday;
	}

    /// <summary>
    /// Status values are static and shared across instances. The default constructor empties the
    /// time-attack entry of each tiles count.
    /// </summary>
    public class Event2Status : ApiDataBase
    {
        public Event2Status()
        {
			// Only the time-attack entries are reset; the static infinity and survival status
			// objects keep whatever they held.
			foreach(int num in Consts.EVENT_TIME_ATTACK_TILES_NUM) {
				timeAttack[num] = null;
			}
        }
		
        public Event2Status(MFRequestData requestData) : base(requestData)
        {
            SetData(data);
        }

		public static Event2StatusDataInfinity infinity = null;
		public static Event2StatusDataSurvival survival = null;
		public static Dictionary<int, Event2StatusDataTimeAttack> timeAttack = new Dictionary<int, Event2StatusDataTimeAttack>();

        /// <summary>
        /// Each value in data is one status record, and every record must hold id and type.
        /// Infinity and survival replace their static object for each record, so the last record of
        /// that type wins. Time-attack records are stored under their own tiles_num, so counts
        /// missing from Consts get entries too. Records of any other type are ignored.
        /// </summary>
        public void SetData(Dictionary<string, object> data)
        {	
            if(data == null || data.Count == 0) {
                return;
            }

			foreach(var pair in data) {
				var detailData = UniLib.ObnedorTools.ToSimpleDictionary(pair.Value);
				int id = UniLib.ObnedorTools.ToInt(detailData["id"], 0);
				var type = detailData["type"].ToString();
				if(type.Equals("infinity")) {
					infinity = new Event2StatusDataInfinity();
					infinity.id = id;
					infinity.type = type;
					infinity.daily_score = UniLib.ObnedorTools.ToInt(detailData["daily_score"], 0);
					infinity.weekly_score = UniLib.ObnedorTools.ToInt(detailData["weekly_score"], 0);
					infinity.total_score = UniLib.ObnedorTools.ToInt(detailData["total_score"], 0);
					infinity.best_round = UniLib.ObnedorTools.ToInt(detailData["best_round"], 0);
					infinity.play_wait_time = UniLib.ObnedorTools.ToInt(detailData["play_wait_time"], 0);
					infinity.is_playing = UniLib.ObnedorTools.ToInt(detailData["is_playing"], 0);
					// Called only after the new infinity status is stored in the static field.
					BlackholeUtil.SetBlackholePlayWaitTimer();
				} else if(type.Equals("time_attack")) {
					var status = new Event2StatusDataTimeAttack();
					status.id = id;
					status.type = type;
					status.tiles_num = UniLib.ObnedorTools.ToInt(detailData["tiles_num"], 0);
					// A null best_time maps to int.MaxValue, matching the field's default; other
					// values go through ToInt with 0 as fallback.
					status.best_time = (detailData["best_time"] == null) ? int.MaxValue : UniLib.ObnedorTools.ToInt(detailData["best_time"], 0);
					status.total_score = UniLib.ObnedorTools.ToInt(detailData["total_score"], 0);
					// True only when the value's string form is exactly "1": "1" gives true, while
					// "0" or "true" gives false.
					status.update_yesterday = (detailData["update_yesterday"].ToString().Equals("1")) ? true : false;				
					timeAttack[status.tiles_num] = status;
				} else if(type.Equals("survival")) {
					survival = new Event2StatusDataSurvival();	
					survival.id = id;
					survival.type = type;
					survival.daily_score = UniLib.ObnedorTools.ToInt(detailData["daily_score"], 0);
					survival.weekly_score = UniLib.ObnedorTools.ToInt(detailData["weekly_score"], 0);
					survival.total_score = UniLib.ObnedorTools.ToInt(detailData["total_score"], 0);
					// Same rule as update_yesterday: only the string "1" counts as true.
					survival.free_play_possible = (detailData["free_play_possible"].ToString().Equals("1")) ? true : false;
					survival.play_wait_time = UniLib.ObnedorTools.ToInt(detailData["play_wait_time"], 0);
					survival.is_playing = UniLib.ObnedorTools.ToInt(detailData["is_playing"], 0);
					BlackholeUtil.SetBlackholePlayWaitTimer();
				}
            }
            return;
        }

		public bool ContainsDataInfinity()
		{
			return infinity != null;
		}

		/// <summary>
		/// Entries set to null by the default constructor count as absent, so this is false for a
		/// tiles count until a record with that tiles_num is parsed.
		/// </summary>
		public bool ContainsDataTimeAttack(int tiles_num)
		{
			return timeAttack != null && timeAttack.ContainsKey(tiles_num) && timeAttack[tiles_num] != null;
		}

		public bool ContainsDataSurvival()
		{
			return survival != null;
		}

		public Event2StatusDataInfinity GetStatusInfinity()
		{
			if(ContainsDataInfinity()) {
				return infinity;
			}
			return null;
		}

		public Event2StatusDataTimeAttack GetStatusTimeAttack(int tiles_num)
		{
			if(ContainsDataTimeAttack(tiles_num)) {
				return timeAttack[tiles_num];
			}
			return null;
		}

		public Event2StatusDataSurvival GetStatusSurvival()
		{
			if(ContainsDataSurvival()) {
				return survival;
			}
			return null;
		}

		/// <summary>
		/// The old bestScore is filled from daily_score and the id becomes a string; weekly and
		/// total scores have no old field and are dropped.
		/// </summary>
		public static EventStatus.Status ConvertStatusFromNew(Event2StatusDataInfinity status)
		{
			return new EventStatus.Status {
				id = status.id.ToString(),
				bestScore = status.daily_score,
				bestRound = status.best_round,
				isPlaying = status.is_playing,
				playWaitTime = status.play_wait_time
			};
		}

		/// <summary>
		/// The string id goes through ToInt with fallback 0. A round trip through both converters
		/// keeps id, daily score, best round, play state and wait time.
		/// </summary>
		public static Event2StatusDataInfinity ConvertStatusFromOld(EventStatus.Status status)
		{
			return new Event2StatusDataInfinity {
				id = UniLib.ObnedorTools.ToInt(status.id, 0),
				daily_score = status.bestScore,
				best_round = status.bestRound,
				is_playing = status.isPlaying,
				play_wait_time = status.playWaitTime
			};
		}
    }

	/// <summary>
	/// Event list in the old format; SetData clears List and then adds one event per value, in
	/// enumeration order.
	/// </summary>
	public class EventList : ApiDataBase
    {
        public List<EventData> List { get; private set; }

        public EventList()
        {
            List = new List<EventData>();
        }

        public EventList(MFRequestData requestData) : base(requestData)
        {
            List = new List<EventData>();
            SetData(data);
        }

        public void SetData(Dictionary<string, object> data)
        {
            List.Clear();
            foreach (object e in data.Values)
            {
                // Each event record must hold id, title, reward_list, start_time and end_time,
                // because the dictionary indexer throws on a missing key.
                Dictionary<string, object> dictionary = UniLib.ObnedorTools.ToSimpleDictionary(e);
                List.Add(new EventData
                    {
                        id = UniLib.ObnedorTools.ToInt(dictionary["id"], 0),
                        title = dictionary["title"].ToString(),
                        rewardList = GetRewardList(dictionary),
                        startTime = dictionary["start_time"].ToString(),
                        endTime = dictionary["end_time"].ToString()
                    });
            }
        }

        /// <summary>
        /// The reward_list key must exist. Unlike the Event2 parsers, this returns an empty
        /// dictionary rather than null when the value does not convert to a dictionary.
        /// </summary>
        private Dictionary<string, List<Reward>> GetRewardList(Dictionary<string, object> data)
        {
            var dictionary = new Dictionary<string, List<Reward>>();
            var dictionary2 = UniLib.ObnedorTools.ToSimpleDictionary(data["reward_list"]);
            if (dictionary2 != null)
            {
                using (Dictionary<string, object>.Enumerator enumerator = dictionary2.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<string, object> current = enumerator.Current;
                        dictionary.Add(current.Key, GetReward(current));
                    }
                    return dictionary;
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Drops the inner keys and keeps one Reward per value; each value must hold
        /// border_ranking, item_id and quantity.
        /// </summary>
        private List<Reward> GetReward(KeyValuePair<string, object> pair)
        {
            var list = new List<Reward>();
            var dictionary = UniLib.ObnedorTools.ToSimpleDictionary(pair.Value);
            if (dictionary != null)
            {
                using (Dictionary<string, object>.Enumerator enumerator = dictionary.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        KeyValuePair<string, object> current = enumerator.Current;
                        Dictionary<string, object> dictionary2 = UniLib.ObnedorTools.ToSimpleDictionary(current.Value);
                        list.Add(new Reward
                            {
                                border_ranking = UniLib.ObnedorTools.ToInt(dictionary2["border_ranking"], 0),
                                item_id = UniLib.ObnedorTools.ToInt(dictionary2["item_id"], 0),
                                quantity = UniLib.ObnedorTools.ToInt(dictionary2["quantity"], 0)
                            });
                    }
                    return list;
                }
            }
            return list;
        }


        public class EventData
        {
            public int id;
            public string title;
            public Dictionary<string, List<Reward>> rewardList = new Dictionary<string, List<Reward>>();
            public string startTime;
            public string endTime;
        }

        public class Reward
        {
            public int border_ranking;
            public int item_id;
            public int quantity;
        }
    }

    /// <summary>
    /// Ranking in the old format. SetData reads the event id and then one row per value of "list",
    /// in enumeration order, after clearing earlier rows.
    /// </summary>
    public class EventRanking : ApiDataBase
    {
        public int Id { get; private set; }

        public List<RankingData> RankingList { get; private set; }

        public EventRanking()
        {
            RankingList = new List<RankingData>();
        }

        public EventRanking(MFRequestData requestData) : base(requestData)
        {
            RankingList = new List<RankingData>();
            SetData(data);
        }

        public void SetData(Dictionary<string, object> data)
        {
            RankingList.Clear();
            Id = UniLib.ObnedorTools.ToInt(data["id"], 0);
            Dictionary<string, object> dictionary = UniLib.ObnedorTools.ToSimpleDictionary(data["list"]);
            if (dictionary != null)
            {
                foreach (object obj in dictionary.Values)
                {
                    Dictionary<string, object> dictionary2 = UniLib.ObnedorTools.ToSimpleDictionary(obj);
                    RankingList.Add(new RankingData {
                        memberId = UniLib.ObnedorTools.ToInt(dictionary2["member_id"], 0),
                        nickName = dictionary2["nick_name"].ToString(),
                        bestScore = UniLib.ObnedorTools.ToInt(dictionary2["best_score"], 0),
                        exPoint = UniLib.ObnedorTools.ToInt(dictionary2["ex_point"], 0),
                        bestRound = UniLib.ObnedorTools.ToInt(dictionary2["best_round"], 0)
                    });
                }
            }
        }

        public void ReadData(int eventId, string category, string tense)
        {
            // For category "daily", tense "current" and eventId 5, the path ends in
            // "/daily_current_ranking_5.dat"; WriteData builds the same name, so the two calls
            // must get the same arguments.
            string str = Application.persistentDataPath + string.Format("/{0}_{1}_ranking_{2}.dat", category, tense, eventId);
            if (!File.Exists(str))
            {
                // A missing file throws FileNotFoundException before anything is read, and the
                // current rows stay as they were.
                throw new FileNotFoundException();
            }
            // The true argument matches the one WriteData passes when it saves the file.
            var json = SaveDataUtility.ReadTextFromBinaryFile(str, true);
            var data = Json.Deserialize(json) as Dictionary<string, object>;
            DeviceConsole.Log("-SH-:EventRanking::ReadData json : " + json);
            SetData(data);
        }

        public void WriteData(int eventId, string category, string tense)
        {
            string str = Application.persistentDataPath + string.Format("/{0}_{1}_ranking_{2}.dat", category, tense, eventId);
            // Saves the JSON the base class holds; when that string is null or empty the file is
            // deleted, so a later ReadData with the same arguments throws FileNotFoundException.
            if (string.IsNullOrEmpty(JsonString))
            {
                if (File.Exists(str))
                {
                    File.Delete(str);
                }
            }
            else
            {
                SaveDataUtility.WriteBytesFromText(str, JsonString, 0x1000000, true);
            }
        }

        /// <summary>
        /// Fills Id with 1 and adds ten rows whose nickName is "test" and whose other fields are 0.
        /// </summary>
        public void CreateDummyData()
        {
            RankingList.Clear();
            Id = 1;
            for (int i = 0; i < 10; i++)
            {
                RankingList.Add(new RankingData {
                    nickName = "test"
                });
            }
        }

        public class RankingData
        {
            public int memberId;
            public string nickName;
            public int bestScore;
            public int exPoint;
            public int bestRound;
        }
    }

    public class EventStatus : ApiDataBase
    {
        public List<Status> StatusDatas { get; private set; }

        public EventStatus()
        {
            StatusDatas = new List<Status>();
        }

        public EventStatus(MFRequestData requestData) : base(requestData)
        {
            StatusDatas = new List<Status>();
            SetData(data);
        }

        /// <summary>
        /// Values are looked up under the keys "0", "1" and so on up to Count minus 1, so a Count
        /// of 3 reads "0", "1" and "2", and a gap in the numbering throws. Rows are appended to the
        /// existing StatusDatas without clearing it first.
        /// </summary>
        public void SetData(Dictionary<string, object> data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                Dictionary<string, object> dictionary = UniLib.ObnedorTools.ToSimpleDictionary(data[i.ToString()]);
                StatusDatas.Add(new Status {
                    id = dictionary["id"].ToString(),
                    bestScore = UniLib.ObnedorTools.ToInt(dictionary["best_score"], 0),
                    bestRound = UniLib.ObnedorTools.ToInt(dictionary["best_round"], 0),
                    playWaitTime = UniLib.ObnedorTools.ToInt(dictionary["play_wait_time"], 0),
                    isPlaying = UniLib.ObnedorTools.ToInt(dictionary["is_playing"], 0)
                });
            }
        }

        public class Status
        {
            /// <summary>
            /// Kept as a string here; ConvertStatusFromOld turns it into an int with 0 as the
            /// fallback.
            /// </summary>
            public string id;
            public int bestScore;
            public int bestRound;
            public int playWaitTime;
            public int isPlaying;
        }
    }
}
