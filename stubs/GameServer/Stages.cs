// Stands in for the game server: stage records (stage_info get/set), stage restore and the debug
// clear. A stage has a record once a score, free play or unlimited purchase was set for it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		static StageRecord Record(Player p, int area, int stage)
		{
			StageRecord r;
			if (!p.Stages.TryGetValue((area, stage), out r)) p.Stages[(area, stage)] = r = new StageRecord();
			return r;
		}

		static Dictionary<string, object> StageData(StageRecord r)
		{
			return new Dictionary<string, object> {
				{ "score", r.Score }, { "score_hard", r.ScoreHard }, { "freeplay", r.FreePlay },
				{ "freeplay_hard", r.FreePlayHard }, { "purchased", r.Purchased },
			};
		}

		/// <summary>
		/// "get" with area and stage: that stage's record, or no data when it has none; with area
		/// only: stages 1..n of the area up to its highest record. "set": keeps the best score.
		/// </summary>
		Reply StageInfo(Player p, Dictionary<string, string> param)
		{
			bool set = param.ContainsKey("set");
			var map = EntryMap(Param(param, set ? "set" : "get"));
			if (map == null || !map.ContainsKey("area")) return Reply.Error(BadParam);
			int area = Int(map, "area");
			var stages = new Dictionary<string, object>();
			if (set || map.ContainsKey("stage"))
			{
				int stage = Int(map, "stage");
				StageRecord r;
				if (set)
				{
					r = Record(p, area, stage);
					if (map.ContainsKey("score")) r.Score = Math.Max(r.Score, Int(map, "score"));
					if (map.ContainsKey("score_hard")) r.ScoreHard = Math.Max(r.ScoreHard, Int(map, "score_hard"));
					if (map.ContainsKey("freeplay")) r.FreePlay = Int(map, "freeplay");
					if (map.ContainsKey("freeplay_hard")) r.FreePlayHard = Int(map, "freeplay_hard");
				}
				else if (!p.Stages.TryGetValue((area, stage), out r)) return Reply.Ok(null);
				stages["0"] = StageData(r);
			}
			else
			{
				int last = p.Stages.Keys.Where(k => k.area == area).Select(k => k.stage).DefaultIfEmpty(0).Max();
				for (int s = 1; s <= last; s++)
				{
					StageRecord r;
					stages[(s - 1).ToString()] = StageData(p.Stages.TryGetValue((area, s), out r) ? r : new StageRecord());
				}
			}
			return Reply.Ok(new Dictionary<string, object> { { "area", area }, { "stage", stages } });
		}

		/// <summary>The count of bought stages: "set" keeps the highest sent, "get" reads it.</summary>
		Reply StageRestore(Player p, Dictionary<string, string> param)
		{
			string set = Param(param, "set");
			if (set != null)
			{
				var map = EntryMap(set);
				if (map == null) return Reply.Error(BadParam);
				p.RestoreStage = Math.Max(p.RestoreStage, Int(map, "stageno"));
			}
			return Reply.Ok(new Dictionary<string, object> { { "stageno", p.RestoreStage } });
		}

		/// <summary>application_debug "set" (area, stage, is_hard): marks stages 1..stage of the area cleared.</summary>
		Reply DebugClear(Player p, string set, DateTime now)
		{
			var map = EntryMap(set);
			if (map == null) return Reply.Error(BadParam);
			bool hard = Int(map, "is_hard") == 1;
			for (int s = 1; s <= Int(map, "stage"); s++)
			{
				StageRecord r = Record(p, Int(map, "area"), s);
				if (hard) r.ScoreHard = Math.Max(r.ScoreHard, 1);
				else r.Score = Math.Max(r.Score, 1);
			}
			return Reply.Ok(Status(p, now));
		}
	}
}
