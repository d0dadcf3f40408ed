// Stands in for the game server: the events it runs (1 infinity, 2 time attack, 3 survival, each
// from the day the server started for 30 days), each player's event status and the rankings, in
// the current (event2_*) and the old (event_*) form. Rankings: daily (today / yesterday), weekly
// (this week / last week, from Monday), total (current only); time attack by day, best time or best
// score. Infinity has a 30-minute wait after a play, which short_time clears. Error codes: 4604
// unknown event or wrong type, 4184 outside the event period, 4187 starting while the wait runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		/// <summary>
		/// Events builds the three event definitions from the server's start date the first time it
		/// is read. The status requests of both forms find the event by id, and a "set" passes
		/// through ApplyEvent, which changes the player's EventRecord (which Rec creates on first
		/// use) before AddStatus reports it. Ranking reads those records for every player in
		/// byMember, sorts time-attack times lowest first and all other results highest first, and
		/// breaks ties by member id.
		/// </summary>
		const int WaitMinutes = 30, RankingSize = 100;
		static readonly int[] TilesNums = { 72, 108, 144 };

		sealed class EventDef
		{
			public int Id;
			public string Type;
			public DateTime Start, End;
		}

		EventDef[] events;

		EventDef[] Events
		{
			get
			{
				if (events == null)
				{
					DateTime start = started.Date, end = start.AddDays(30).AddSeconds(-1);
					events = new[] {
						new EventDef { Id = 1, Type = "infinity", Start = start, End = end },
						new EventDef { Id = 2, Type = "time_attack", Start = start, End = end },
						new EventDef { Id = 3, Type = "survival", Start = start, End = end },
					};
				}
				return events;
			}
		}

		/// <summary>Rank 1 gets 3 crystals, ranks 2 to 10 one each.</summary>
		static Dictionary<string, object> Tiers()
		{
			return new Dictionary<string, object> {
				{ "0", new Dictionary<string, object> { { "border_ranking", 1 }, { "item_id", 100 }, { "quantity", 3 } } },
				{ "1", new Dictionary<string, object> { { "border_ranking", 10 }, { "item_id", 100 }, { "quantity", 1 } } },
			};
		}

		static Dictionary<string, object> CategoryTiers()
		{
			return new Dictionary<string, object> { { "daily", Tiers() }, { "weekly", Tiers() }, { "total", Tiers() } };
		}

		Reply Event2List(DateTime now)
		{
			var data = new Dictionary<string, object> { { "date", now.ToString("yyyy-MM-dd HH:mm:ss") } };
			foreach (EventDef ev in Events)
			{
				var reward = ev.Type == "time_attack"
					? new Dictionary<string, object> {
						{ "time_attack_time", new Dictionary<string, object> { { "today", Tiers() } } },
						{ "time_attack_score", new Dictionary<string, object> { { "today", Tiers() } } } }
					: new Dictionary<string, object> { { ev.Type, CategoryTiers() } };
				data[ev.Id.ToString()] = new Dictionary<string, object> {
					{ "type", ev.Type }, { "version", "1.0.0" }, { "start_time", ev.Start.ToString("yyyy-MM-dd HH:mm:ss") },
					{ "end_time", ev.End.ToString("yyyy-MM-dd HH:mm:ss") }, { "reward", reward },
				};
			}
			return Reply.Ok(data);
		}

		EventRecord Rec(Player p, int id)
		{
			EventRecord r;
			if (!p.Events.TryGetValue(id, out r)) p.Events[id] = r = new EventRecord();
			return r;
		}

		/// <summary>"get" reads the status of event "id" (of every event without one); "set" also changes it.</summary>
		Reply Event2Status(Player p, Dictionary<string, string> param, DateTime now)
		{
			bool set = param.ContainsKey("set");
			var map = EntryMap(Param(param, set ? "set" : "get"));
			if (map == null) return Reply.Error(BadParam);
			var data = new Dictionary<string, object>();
			if (!set && !map.ContainsKey("id"))
			{
				foreach (EventDef e in Events) AddStatus(data, p, e, now);
				return Reply.Ok(data);
			}
			EventDef ev = Events.FirstOrDefault(e => e.Id == Int(map, "id"));
			if (ev == null || (map.ContainsKey("type") && Str(map["type"]) != ev.Type)) return Reply.Error("4604");
			if (set)
			{
				string error = ApplyEvent(p, ev, map, now);
				if (error != null) return Reply.Error(error);
			}
			AddStatus(data, p, ev, now);
			return Reply.Ok(data);
		}

		string ApplyEvent(Player p, EventDef ev, Dictionary<string, JsonNode> map, DateTime now)
		{
			if (now < ev.Start || now > ev.End) return "4184";
			EventRecord r = Rec(p, ev.Id);
			bool shorten = Int(map, "short_time") == 1;
			bool start = map.ContainsKey("is_playing") && Int(map, "is_playing") == 1;
			if (start && ev.Type == "infinity" && !shorten && r.WaitUntil > now) return "4187";

			if (shorten) r.WaitUntil = now;
			if (Int(map, "reset_wait_countdown") == 1 && ev.Type == "infinity") r.WaitUntil = now.AddMinutes(WaitMinutes);
			if (map.ContainsKey("score"))
			{
				int score = Int(map, "score");
				string day = Day(PlayDate(map, now));
				if (ev.Type == "time_attack")
				{
					int tiles = Int(map, "tiles_num");
					if (!TilesNums.Contains(tiles)) return BadParam;
					TimeAttackRecord t;
					if (!r.TimeAttack.TryGetValue(tiles, out t)) r.TimeAttack[tiles] = t = new TimeAttackRecord();
					int time = Int(map, "time"), best;
					t.DayBestTime[day] = t.DayBestTime.TryGetValue(day, out best) ? Math.Min(best, time) : time;
					t.DayBestScore[day] = t.DayBestScore.TryGetValue(day, out best) ? Math.Max(best, score) : score;
					t.Total += score;
				}
				else
				{
					int best;
					string week = Week(PlayDate(map, now));
					r.DayBest[day] = r.DayBest.TryGetValue(day, out best) ? Math.Max(best, score) : score;
					r.WeekBest[week] = r.WeekBest.TryGetValue(week, out best) ? Math.Max(best, score) : score;
					r.Total += score;
					r.BestRound = Math.Max(r.BestRound, Math.Max(Int(map, "round"), Int(map, "best_round")));
				}
			}
			if (start)
			{
				r.IsPlaying = 1;
				r.LastPlayDay = Day(now);
			}
			else if (map.ContainsKey("is_playing"))
			{
				if (r.IsPlaying == 1 && ev.Type == "infinity") r.WaitUntil = now.AddMinutes(WaitMinutes);
				r.IsPlaying = 0;
			}
			return null;
		}

		void AddStatus(Dictionary<string, object> data, Player p, EventDef ev, DateTime now)
		{
			EventRecord r = Rec(p, ev.Id);
			int value;
			if (ev.Type == "time_attack")
			{
				foreach (int tiles in TilesNums)
				{
					TimeAttackRecord t;
					r.TimeAttack.TryGetValue(tiles, out t);
					object bestTime = t == null || t.DayBestTime.Count == 0 ? null : (object)t.DayBestTime.Values.Min();
					bool yesterday = t != null && t.DayBestTime.ContainsKey(Day(now.AddDays(-1)));
					data[data.Count.ToString()] = new Dictionary<string, object> {
						{ "id", ev.Id }, { "type", ev.Type }, { "tiles_num", tiles }, { "best_time", bestTime },
						{ "total_score", t == null ? 0 : t.Total }, { "update_yesterday", yesterday ? "1" : "0" },
					};
				}
				return;
			}
			var status = new Dictionary<string, object> {
				{ "id", ev.Id }, { "type", ev.Type },
				{ "daily_score", r.DayBest.TryGetValue(Day(now), out value) ? value : 0 },
				{ "weekly_score", r.WeekBest.TryGetValue(Week(now), out value) ? value : 0 },
				{ "total_score", r.Total },
				{ "play_wait_time", r.WaitUntil > now ? (int)Math.Ceiling((r.WaitUntil - now).TotalSeconds) : 0 },
				{ "is_playing", r.IsPlaying },
			};
			if (ev.Type == "infinity") status["best_round"] = r.BestRound;
			else status["free_play_possible"] = r.LastPlayDay == Day(now) ? "0" : "1";
			data[data.Count.ToString()] = status;
		}

		Reply Event2Ranking(Dictionary<string, string> param, DateTime now)
		{
			var map = EntryMap(Param(param, "get"));
			if (map == null) return Reply.Error(BadParam);
			EventDef ev = Events.FirstOrDefault(e => e.Id == Int(map, "id"));
			if (ev == null || (map.ContainsKey("type") && Str(map["type"]) != ev.Type)) return Reply.Error("4604");
			var data = new Dictionary<string, object>();
			foreach (var entry in Ranking(ev, map, now))
			{
				var row = new Dictionary<string, object> {
					{ "member_id", entry.p.Member }, { "nick_name", entry.p.Nickname }, { "score", entry.score }, { "ex_point", entry.p.ExPoint },
				};
				if (ev.Type == "infinity") row["best_round"] = Rec(entry.p, ev.Id).BestRound;
				data[data.Count.ToString()] = row;
			}
			return Reply.Ok(data);
		}

		/// <summary>The players with a result in the asked period, best first.</summary>
		List<(Player p, int score)> Ranking(EventDef ev, Dictionary<string, JsonNode> map, DateTime now)
		{
			bool past = map.ContainsKey("tense") && Str(map["tense"]) == "past";
			string category = map.ContainsKey("category") ? Str(map["category"]) : "daily";
			var list = new List<(Player p, int score)>();
			foreach (Player q in byMember.Values)
			{
				EventRecord r;
				if (!q.Events.TryGetValue(ev.Id, out r)) continue;
				Dictionary<string, int> source = null;
				string key = null;
				if (ev.Type == "time_attack")
				{
					TimeAttackRecord t;
					if (!r.TimeAttack.TryGetValue(Int(map, "tiles_num"), out t)) continue;
					bool byTime = !map.ContainsKey("kind") || Str(map["kind"]) == "time";
					source = byTime ? t.DayBestTime : t.DayBestScore;
					key = Day(past ? now.AddDays(-1) : now);
				}
				else if (category == "daily") { source = r.DayBest; key = Day(past ? now.AddDays(-1) : now); }
				else if (category == "weekly") { source = r.WeekBest; key = Week(past ? now.AddDays(-7) : now); }
				else if (!past && r.Total > 0) list.Add((q, r.Total));
				int score;
				if (source != null && source.TryGetValue(key, out score)) list.Add((q, score));
			}
			bool ascending = ev.Type == "time_attack" && (!map.ContainsKey("kind") || Str(map["kind"]) == "time");
			var sorted = ascending ? list.OrderBy(e => e.score) : list.OrderByDescending(e => e.score);
			return sorted.ThenBy(e => e.p.Member).Take(RankingSize).ToList();
		}

		static DateTime PlayDate(Dictionary<string, JsonNode> map, DateTime now)
		{
			string s = map.ContainsKey("date") ? Str(map["date"]) : null;
			DateTime t;
			if (s != null && (DateTime.TryParseExact(s, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t)
				|| DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out t))) return t;
			return now;
		}

		static string Week(DateTime t)
		{
			return Day(t.Date.AddDays(-(((int)t.DayOfWeek + 6) % 7)));
		}

		#region the old event requests (infinity only)

		Reply EventList()
		{
			var data = new Dictionary<string, object>();
			foreach (EventDef ev in Events.Where(e => e.Type == "infinity"))
			{
				data[data.Count.ToString()] = new Dictionary<string, object> {
					{ "id", ev.Id }, { "title", ev.Type }, { "reward_list", CategoryTiers() },
					{ "start_time", ev.Start.ToString("yyyyMMddHHmmss") }, { "end_time", ev.End.ToString("yyyyMMddHHmmss") },
				};
			}
			return Reply.Ok(data);
		}

		Reply EventStatus(Player p, Dictionary<string, string> param, DateTime now)
		{
			bool set = param.ContainsKey("set");
			var map = EntryMap(Param(param, set ? "set" : "get")) ?? new Dictionary<string, JsonNode>();
			if (set || map.ContainsKey("id"))
			{
				EventDef ev = Events.FirstOrDefault(e => e.Id == Int(map, "id") && e.Type == "infinity");
				if (ev == null) return Reply.Error("4604");
				if (set)
				{
					string error = ApplyEvent(p, ev, map, now);
					if (error != null) return Reply.Error(error);
				}
			}
			var data = new Dictionary<string, object>();
			foreach (EventDef ev in Events.Where(e => e.Type == "infinity"))
			{
				EventRecord r = Rec(p, ev.Id);
				int best;
				data[data.Count.ToString()] = new Dictionary<string, object> {
					{ "id", ev.Id.ToString() }, { "best_score", r.DayBest.TryGetValue(Day(now), out best) ? best : 0 },
					{ "best_round", r.BestRound }, { "is_playing", r.IsPlaying },
					{ "play_wait_time", r.WaitUntil > now ? (int)Math.Ceiling((r.WaitUntil - now).TotalSeconds) : 0 },
				};
			}
			return Reply.Ok(data);
		}

		Reply EventRanking(Dictionary<string, string> param, DateTime now)
		{
			var map = EntryMap(Param(param, "get"));
			if (map == null) return Reply.Error(BadParam);
			EventDef ev = Events.FirstOrDefault(e => e.Id == Int(map, "id") && e.Type == "infinity");
			if (ev == null) return Reply.Error("4604");
			var list = new Dictionary<string, object>();
			foreach (var entry in Ranking(ev, map, now))
			{
				list[list.Count.ToString()] = new Dictionary<string, object> {
					{ "member_id", entry.p.Member }, { "nick_name", entry.p.Nickname }, { "best_score", entry.score },
					{ "ex_point", entry.p.ExPoint }, { "best_round", Rec(entry.p, ev.Id).BestRound },
				};
			}
			return Reply.Ok(new Dictionary<string, object> { { "id", ev.Id }, { "list", list } });
		}

		#endregion
	}
}
