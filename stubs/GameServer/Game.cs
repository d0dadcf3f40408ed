// Stands in for the game server: the players, the request codes and the main_* / account requests.
// A player is the "uuid" the client sends with every request (MFRequest keeps it in PlayerPrefs);
// an unknown uuid gets a new player. Error codes answered here: 4102 no uuid, 4103 a parameter
// missing or malformed, 4118 too few hearts (the client handles no code for it), 4119 too few
// crystals, 4120 too few pieces, 4121 unknown invite code, 4122 own invite code, 4124 an invite
// code entered before, 4141 bad hand-over code, 4180 NG word in a nickname.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		const string NoPlayer = "4102", BadParam = "4103", ShortHeart = "4118", ShortCrystal = "4119", ShortPiece = "4120";
		const int PiecesPerCrystal = 100;          // the exchange rate both ways
		const int HeartsPerCrystal = 5;            // crystal_payment refills this many hearts
		static readonly string[] NgWords = { "admin", "運営" };

		readonly Dictionary<string, Player> byUuid = new Dictionary<string, Player>();
		readonly Dictionary<int, Player> byMember = new Dictionary<int, Player>();
		readonly Random random = new Random();
		readonly DateTime started = Now();
		int nextMember = 1, nextPresent = 1;

		// the downloadable files that resource_list names (none unless the host names some) and the
		// URL they are under
		public readonly List<string> ResourceFiles = new List<string>();
		public string ResourceRoot = string.Empty;

		/// <summary>Japan time, as the game reads it.</summary>
		public static DateTime Now()
		{
			return DateTime.UtcNow.AddHours(9);
		}

		public Reply Handle(string code, Dictionary<string, string> param, DateTime now)
		{
			string uuid;
			if (!param.TryGetValue("uuid", out uuid) || uuid.Length == 0) return Reply.Error(NoPlayer);
			Player p = PlayerFor(uuid, now);
			p.Regen(now);
			string appver;
			if (param.TryGetValue("appver", out appver) && appver != p.AppVer)
			{
				if (p.AppVer.Length > 0) p.PrevAppVer = p.AppVer;
				p.AppVer = appver;
			}
			Reply reply = Dispatch(code, p, param, now);
			p.LastRequest = now;
			return reply;
		}

		Reply Dispatch(string code, Player p, Dictionary<string, string> param, DateTime now)
		{
			string set = Param(param, "set");
			switch (code)
			{
				case "main_status": return MainStatus(p, param, now);
				case "main_nickname": return MainNickname(p, set, now);
				case "main_loginbonus": return LoginBonus(p, now);
				case "main_invite": return Invite(p, Param(param, "invite_code"), now);
				case "main_news":
					// the news ends the client's boot: a new player's first boot (init_flg 1) ends here
					p.Initialized = true;
					return News();
				case "handover_code": return HandoverCode(p);
				case "handover_regist": return HandoverRegist(p, Param(param, "handover_code"), now);
				case "user_inquirycode":
					if (p.InquiryCode == null) p.InquiryCode = random.Next(10000000, 100000000).ToString();
					return Reply.Ok(new Dictionary<string, object> { { "inquirycode", p.InquiryCode } });
				case "resource_list":
					// the downloadable files under a fixed version
					return Reply.Ok(new Dictionary<string, object> {
						{ "latest_resource_root", ResourceRoot }, { "latest_version", "0" },
						{ "latest_resource", ResourceFiles.Select((file, i) => (file, i)).ToDictionary(e => e.i.ToString(), e => (object)e.file) },
						{ "change_resource", new Dictionary<string, object>() } });
				case "shop_list": return ShopList();
				case "shop_ispurchase":
					// nothing bought (the store answers unpaid)
					return Reply.Ok(new Dictionary<string, object>());
				case "present_list": return PresentList(p, now);
				case "present_singlereceive": return PresentReceive(p, Param(param, "presentid"), now);
				case "present_allreceive":
				case "present_receive": return PresentReceive(p, null, now);
				case "present_history": return PresentHistory(p);
				case "present_campaignlist": return Reply.Ok(new Dictionary<string, object>());
				case "present_registcode": return Reply.Error(BadParam);  // no campaign runs
				case "friend_info": return FriendInfo(p, set, now);
				case "friend_list": return FriendList(p, set, now);
				case "friend_iconitemlist": return Reply.Ok(new Dictionary<string, object>());  // no icon items
				case "friend_greeting": return Greeting(p, now);
				case "friend_invitelist": return InviteList(p);
				case "stage_info": return StageInfo(p, param);
				case "stage_restore": return StageRestore(p, param);
				case "stage_delete":
					p.Stages.Clear();
					return Reply.Ok(Status(p, now));
				case "application_debug": return DebugClear(p, set, now);
				case "event2_list": return Event2List(now);
				case "event2_status": return Event2Status(p, param, now);
				case "event2_ranking": return Event2Ranking(param, now);
				case "event_list": return EventList();
				case "event_status": return EventStatus(p, param, now);
				case "event_ranking": return EventRanking(param, now);
			}
			return Reply.Error(BadParam);
		}

		Player PlayerFor(string uuid, DateTime now)
		{
			Player p;
			if (byUuid.TryGetValue(uuid, out p)) return p;
			int member = nextMember++;
			p = new Player {
				Member = member,
				Uuid = uuid,
				HeartBase = now,
				LastRequest = now,
				InviteCode = (100000000 + member).ToString().Insert(6, "-").Insert(3, "-"),
				FriendCode = (1000000000 + member).ToString().Insert(6, "-").Insert(2, "-"),
			};
			byUuid[uuid] = p;
			byMember[member] = p;
			return p;
		}

		Dictionary<string, object> Status(Player p, DateTime now)
		{
			var max = p.Max(false);
			var maxHard = p.Max(true);
			return new Dictionary<string, object> {
				{ "member", p.Member }, { "nickname", p.Nickname }, { "heart", p.Heart },
				{ "crystal", p.Crystal }, { "crystal_paid", p.CrystalPaid }, { "crystal_free", p.CrystalFree },
				{ "piece_crystal", p.Piece }, { "invite_code", p.InviteCode }, { "invited_count", p.Invited.Count },
				{ "invitee", p.Invitee }, { "last_login_time", p.LastRequest.ToString("yyyyMMddHHmmss") },
				{ "next_heart_remaining_time", p.NextHeartSeconds(now) }, { "ex_point", p.ExPoint },
				{ "max_area", max.area }, { "max_stage", max.stage },
				{ "max_area_hard", maxHard.area }, { "max_stage_hard", maxHard.stage },
				{ "new_list", p.NewPresents ? 1 : 0 }, { "init_flg", p.Initialized ? 0 : 1 },
				{ "loginbonus", p.BonusDay == Day(now) ? 1 : 0 },   // 1: today's bonus was given
				{ "prev_appver", p.PrevAppVer }, { "gain_daily_wing", 0 },
			};
		}

		#region main_status / main_nickname

		Reply MainStatus(Player p, Dictionary<string, string> param, DateTime now)
		{
			string set = Param(param, "set");
			if (set != null)
			{
				string error = ApplySet(p, Entries(set), now);
				if (error != null) return Reply.Error(error);
			}
			Dictionary<string, object> status = Status(p, now);
			if (param.ContainsKey("queue")) status["consume_queue"] = new Dictionary<string, object>();
			return Reply.Ok(status);
		}

		Reply MainNickname(Player p, string set, DateTime now)
		{
			JsonObject o = Parse(set) as JsonObject;
			string name = o == null ? null : Str(o["name"]);
			if (name == null) return Reply.Error(BadParam);
			if (IsNg(name)) return Reply.Error("4180");
			p.Nickname = name;
			return Reply.Ok(Status(p, now));
		}

		/// <summary>
		/// Applies a main_status "set" list all or nothing; returns an error code or null. Counts are
		/// amounts to spend or give, except crystal_free (the crystal total to reach), piece_crystal
		/// and ex_point (the new values).
		/// </summary>
		string ApplySet(Player p, List<KeyValuePair<string, JsonNode>> entries, DateTime now)
		{
			if (entries == null) return BadParam;
			// the debug form names the operation as {"type":"type","value":"unlimited_payment"} beside area and stage
			var flat = entries.ToDictionary(e => e.Key, e => e.Value);
			if (flat.ContainsKey("type"))
			{
				var op = new JsonObject { ["area"] = flat.ContainsKey("area") ? flat["area"].DeepClone() : null, ["stage"] = flat.ContainsKey("stage") ? flat["stage"].DeepClone() : null };
				entries = new List<KeyValuePair<string, JsonNode>> { new KeyValuePair<string, JsonNode>(Str(flat["type"]), op) };
			}

			int heart = p.Heart, paid = p.CrystalPaid, free = p.CrystalFree, piece = p.Piece, ex = p.ExPoint;
			string nickname = p.Nickname;
			var purchases = new List<(int area, int stage)>();
			foreach (var e in entries)
			{
				int n = Int(e.Value);
				switch (e.Key)
				{
					case "heart_payment":
					case "heart_payment_amount":
						if (heart < n) return ShortHeart;
						heart -= n;
						break;
					case "heart_repay": heart += n; break;
					case "crystal_payment":
						if (!Spend(ref free, ref paid, n)) return ShortCrystal;
						heart += HeartsPerCrystal * n;
						break;
					case "crystal_decrease":
						if (!Spend(ref free, ref paid, n)) return ShortCrystal;
						break;
					case "crystal_free": free = Math.Max(0, n - paid); break;
					case "piece_crystal": piece = Math.Max(0, n); break;
					case "piece_crystal_decrease":
						if (piece < n) return ShortPiece;
						piece -= n;
						break;
					case "exchange_crystal":
						if (piece < n * PiecesPerCrystal) return ShortPiece;
						piece -= n * PiecesPerCrystal;
						free += n;
						break;
					case "exchange_piece_crystal":
						if (!Spend(ref free, ref paid, n)) return ShortCrystal;
						piece += n * PiecesPerCrystal;
						break;
					case "unlimited_payment":
					case "unlimited_payment_hard":
						// one crystal unlocks unlimited play of a stage; a normal-mode one is kept as "purchased"
						JsonObject o = e.Value as JsonObject;
						if (o == null) return BadParam;
						if (!Spend(ref free, ref paid, 1)) return ShortCrystal;
						if (e.Key == "unlimited_payment") purchases.Add((Int(o["area"]), Int(o["stage"])));
						break;
					case "ex_point": ex = Math.Max(0, n); break;
					case "nickname":
						string name = Str(e.Value);
						if (name == null) return BadParam;
						if (IsNg(name)) return "4180";
						nickname = name;
						break;
					default: return BadParam;
				}
			}
			p.Heart = heart;
			p.CrystalPaid = paid;
			p.CrystalFree = free;
			p.Piece = piece;
			p.ExPoint = ex;
			p.Nickname = nickname;
			foreach (var key in purchases) Record(p, key.area, key.stage).Purchased = 1;
			return null;
		}

		/// <summary>Free crystals go first, then paid ones.</summary>
		static bool Spend(ref int free, ref int paid, int n)
		{
			if (n < 0 || free + paid < n) return false;
			int fromFree = Math.Min(free, n);
			free -= fromFree;
			paid -= n - fromFree;
			return true;
		}

		static bool IsNg(string name)
		{
			return NgWords.Any(w => name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		#endregion

		#region login bonus, invite, news

		static readonly (string item, int num, int mode)[] BonusTable = {
			("heart", 1, 0), ("piececrystal", 10, 0), ("heart", 2, 0), ("piececrystal", 30, 0), ("crystalfree", 1, 1), ("piececrystal", 50, 0),
		};
		const int ContinueSpan = 7;                // every 7th day in a row adds one crystal

		/// <summary>Draws today's bonus once and gives it; a second call the same day answers the same draw.</summary>
		Reply LoginBonus(Player p, DateTime now)
		{
			string today = Day(now);
			if (p.BonusDay == today) return Reply.Ok(p.BonusReply);

			p.ContinueDates = p.BonusDay == Day(now.AddDays(-1)) ? p.ContinueDates + 1 : 1;
			p.BonusDay = today;
			int hit = random.Next(BonusTable.Length);
			GiveItem(p, BonusTable[hit].item, BonusTable[hit].num);
			bool continueBonus = p.ContinueDates % ContinueSpan == 0;
			if (continueBonus) GiveItem(p, "crystalfree", 1);

			var list = new Dictionary<string, object>();
			for (int i = 0; i < BonusTable.Length; i++)
			{
				list[i.ToString()] = new Dictionary<string, object> { { "item", BonusTable[i].item }, { "num", BonusTable[i].num }, { "mode", BonusTable[i].mode } };
			}
			p.BonusReply = new Dictionary<string, object> {
				{ "list", list }, { "hit_no", hit }, { "list_num", BonusTable.Length },
				{ "continue_item", continueBonus ? "crystalfree" : "none" }, { "continue_item_num", continueBonus ? 1 : 0 },
				{ "continue_dates", p.ContinueDates },
			};
			return Reply.Ok(p.BonusReply);
		}

		static void GiveItem(Player p, string item, int num)
		{
			if (item == "heart") p.Heart += num;
			else if (item == "crystalfree") p.CrystalFree += num;
			else if (item == "piececrystal") p.Piece += num;
		}

		/// <summary>Entering a friend's invite code: each of the two gets a crystal as a present.</summary>
		Reply Invite(Player p, string code, DateTime now)
		{
			if (string.IsNullOrEmpty(code)) return Reply.Error(BadParam);
			Player inviter = byMember.Values.FirstOrDefault(q => q.InviteCode == code);
			if (inviter == null) return Reply.Error("4121");
			if (inviter == p) return Reply.Error("4122");
			if (p.Invitee != 0) return Reply.Error("4124");
			p.Invitee = inviter.Member;
			inviter.Invited.Add(p.Member);
			Give(p, "100", 1, "[" + inviter.Member + "]", "Invite bonus", now);
			Give(inviter, "100", 1, "[" + p.Member + "]", "Invite bonus", now);
			return Reply.Ok(Status(p, now));
		}

		Reply News()
		{
			return Reply.Ok(new Dictionary<string, object> {
				{ "0", new Dictionary<string, object> {
					{ "news_id", 1 }, { "subject", "Server" }, { "message", "The game server stand-in is running." },
					{ "release_time", started.ToString("yyyyMMddHHmmss") }, { "url", string.Empty } } },
			});
		}

		#endregion

		#region shop

		// The store's products (the billing stand-in's catalogue) and the crystals each one gives.
		static readonly (string product, int crystals)[] ShopTable = {
			("google.jp.co.obtazo.shanghai.item001", 1), ("google.jp.co.obtazo.shanghai.item002", 6), ("google.jp.co.obtazo.shanghai.item003", 15),
			("google.jp.co.obtazo.shanghai.item004", 20), ("google.jp.co.obtazo.shanghai.item005", 75),
		};

		static Reply ShopList()
		{
			var data = new Dictionary<string, object>();
			for (int i = 0; i < ShopTable.Length; i++)
			{
				data[i.ToString()] = new Dictionary<string, object> {
					{ "item_id", (100 + i).ToString() }, { "item_type", "item" }, { "product_id", ShopTable[i].product },
					{ "display", 1 }, { "link_item_id", "101" }, { "crystalnum", ShopTable[i].crystals },
				};
			}
			return Reply.Ok(data);
		}

		#endregion

		#region hand-over

		const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

		/// <summary>Issues an 8-letter code for this player; a new one replaces the old.</summary>
		Reply HandoverCode(Player p)
		{
			string code;
			do
			{
				code = new string(Enumerable.Range(0, 8).Select(i => CodeLetters[random.Next(CodeLetters.Length)]).ToArray());
			} while (byMember.Values.Any(q => q.HandoverCode == code));
			p.HandoverCode = code;
			return Reply.Ok(new Dictionary<string, object> { { "handover_code", code } });
		}

		/// <summary>
		/// Moves the code's player to this device: the caller's uuid now names that player, whose old
		/// device becomes a new player on its next request; the caller's own player is dropped.
		/// </summary>
		Reply HandoverRegist(Player p, string code, DateTime now)
		{
			code = (code ?? string.Empty).Trim().ToUpperInvariant();
			Player source = code.Length == 0 ? null : byMember.Values.FirstOrDefault(q => q.HandoverCode == code);
			if (source == null || source == p) return Reply.Error("4141");
			byUuid.Remove(source.Uuid);
			byMember.Remove(p.Member);
			source.Uuid = p.Uuid;
			source.HandoverCode = null;
			byUuid[p.Uuid] = source;
			return Reply.Ok(Status(source, now));
		}

		#endregion

		#region parameters and JSON

		static string Param(Dictionary<string, string> param, string key)
		{
			string value;
			return param.TryGetValue(key, out value) ? value : null;
		}

		static JsonNode Parse(string json)
		{
			if (json == null) return null;
			try { return JsonNode.Parse(json); }
			catch (Exception) { return null; }
		}

		/// <summary>
		/// A [{"type":k,"value":v},...] list as (k, v) pairs in order; an entry without "value" gives
		/// the whole entry (e.g. {"type":"unlimited_payment","area":1,"stage":2}). Null if malformed.
		/// </summary>
		static List<KeyValuePair<string, JsonNode>> Entries(string json)
		{
			JsonArray array = Parse(json) as JsonArray;
			if (array == null) return null;
			var list = new List<KeyValuePair<string, JsonNode>>();
			foreach (JsonNode node in array)
			{
				JsonObject o = node as JsonObject;
				string type = o == null ? null : Str(o["type"]);
				if (type == null) return null;
				list.Add(new KeyValuePair<string, JsonNode>(type, o.ContainsKey("value") ? o["value"] : o));
			}
			return list;
		}

		static Dictionary<string, JsonNode> EntryMap(string json)
		{
			var entries = Entries(json);
			if (entries == null) return null;
			var map = new Dictionary<string, JsonNode>();
			foreach (var e in entries) map[e.Key] = e.Value;
			return map;
		}

		static string Str(JsonNode node)
		{
			JsonValue v = node as JsonValue;
			if (v == null) return null;
			string s;
			if (v.TryGetValue(out s)) return s;
			return v.ToJsonString();
		}

		/// <summary>A number or a numeric string; 0 otherwise.</summary>
		static int Int(JsonNode node)
		{
			string s = Str(node);
			double d;
			return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}

		static int Int(Dictionary<string, JsonNode> map, string key)
		{
			JsonNode node;
			return map.TryGetValue(key, out node) ? Int(node) : 0;
		}

		static string Day(DateTime t)
		{
			return t.ToString("yyyyMMdd");
		}

		/// <summary>Compares "1.2.3"-style versions; an empty one counts as the lowest.</summary>
		public static int CompareVersion(string a, string b)
		{
			int[] x = (a ?? string.Empty).Split('.').Select(s => { int n; int.TryParse(s, out n); return n; }).ToArray();
			int[] y = (b ?? string.Empty).Split('.').Select(s => { int n; int.TryParse(s, out n); return n; }).ToArray();
			for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
			{
				int c = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
				if (c != 0) return c;
			}
			return 0;
		}

		#endregion
	}
}
