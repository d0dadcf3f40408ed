// Stands in for the game server: presents, friends, greetings and the invited list. Presents come
// from greetings and invites (item 100 free crystals, 101 crystal pieces, 102 paid crystals) and
// last 30 days. Error codes: 4210 a friend request that changed nothing, 4215 removing someone who
// is no friend, 4401 a second greeting the same day, 4501 a greeting with no friends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		const int PresentDays = 30;
		const int SlotBase = 5, SlotBuyMax = 5, SlotAreaMax = 14;   // friend slots: base, buyable, one per cleared area
		const int GreetingPieces = 10;                              // each friend greeted gets this many pieces

		#region presents

		void Give(Player to, string itemId, int quantity, string subject, string message, DateTime now)
		{
			to.Presents.Add(new Present {
				Id = nextPresent++, ItemId = itemId, ItemType = "item", Quantity = quantity,
				Subject = subject, Message = message, Regist = now, End = now.AddDays(PresentDays),
			});
			to.NewPresents = true;
		}

		Reply PresentList(Player p, DateTime now)
		{
			p.Presents.RemoveAll(x => x.End <= now);
			var data = new Dictionary<string, object>();
			foreach (Present x in p.Presents)
			{
				data[data.Count.ToString()] = new Dictionary<string, object> {
					{ "present_id", x.Id.ToString() }, { "item_id", x.ItemId }, { "item_type", x.ItemType },
					{ "quantity", x.Quantity.ToString() }, { "subject", x.Subject }, { "message", x.Message },
					{ "regist_time", x.Regist.ToString("yyyyMMddHHmmss") }, { "end_time", x.End.ToString("yyyyMMddHHmmss") },
				};
			}
			p.NewPresents = false;
			return Reply.Ok(data);
		}

		/// <summary>Receives the present named by {"present_id":"N"}, or every present when json is null.</summary>
		Reply PresentReceive(Player p, string json, DateTime now)
		{
			p.Presents.RemoveAll(x => x.End <= now);
			List<Present> chosen = p.Presents.ToList();
			if (json != null)
			{
				JsonObject o = Parse(json) as JsonObject;
				int id = o == null ? 0 : Int(o["present_id"]);
				chosen = p.Presents.Where(x => x.Id == id).ToList();
				if (chosen.Count == 0) return Reply.Error(BadParam);
			}
			foreach (Present x in chosen)
			{
				if (x.ItemId == "100") p.CrystalFree += x.Quantity;
				else if (x.ItemId == "102") p.CrystalPaid += x.Quantity;
				else if (x.ItemId == "101") p.Piece += x.Quantity;
				x.Received = now;
				p.Presents.Remove(x);
				p.History.Add(x);
			}
			return Reply.Ok(Status(p, now));
		}

		Reply PresentHistory(Player p)
		{
			var data = new Dictionary<string, object>();
			foreach (Present x in p.History)
			{
				data[data.Count.ToString()] = new Dictionary<string, object> {
					{ "id", x.Id }, { "date", x.Received.ToString("yyyyMMddHHmmss") }, { "message", x.Message },
					{ "item_type", x.ItemType }, { "item_id", x.ItemId }, { "quantity", x.Quantity },
				};
			}
			return Reply.Ok(data);
		}

		#endregion

		#region friends

		int SlotMax(Player p)
		{
			return SlotBase + p.SlotBuy + Math.Min(Math.Max(p.Max(false).area - 1, 0), SlotAreaMax);
		}

		Dictionary<string, object> Info(Player p)
		{
			return new Dictionary<string, object> {
				{ "friend_code", p.FriendCode }, { "base_chara", p.BaseChara }, { "item_body", p.ItemBody },
				{ "item_head", p.ItemHead }, { "item_tail", p.ItemTail }, { "item_accessory1", p.ItemAccessory1 },
				{ "item_background", p.ItemBackground }, { "greeting", p.Greeting.ToString("yyyy-MM-dd HH:mm:ss") },
				{ "friend_slot_buy_max", SlotBuyMax }, { "friend_slot_buy", p.SlotBuy },
				{ "friend_slot_area_max", SlotAreaMax }, { "friend_slot_max", SlotMax(p) },
				{ "item", new Dictionary<string, object>() },
			};
		}

		/// <summary>Without "set" the profile; "set" changes the avatar or buys a slot (friend_slot_increace).</summary>
		Reply FriendInfo(Player p, string set, DateTime now)
		{
			if (set != null)
			{
				var map = EntryMap(set);
				if (map == null || map.Count == 0) return Reply.Error("4210");
				if (map.ContainsKey("friend_slot_increace"))
				{
					if (p.SlotBuy >= SlotBuyMax) return Reply.Error("4210");
					p.SlotBuy++;
				}
				if (map.ContainsKey("base_chara")) p.BaseChara = Int(map, "base_chara");
				if (map.ContainsKey("item_body")) p.ItemBody = Int(map, "item_body");
				if (map.ContainsKey("item_head")) p.ItemHead = Int(map, "item_head");
				if (map.ContainsKey("item_tail")) p.ItemTail = Int(map, "item_tail");
				if (map.ContainsKey("item_accessory1")) p.ItemAccessory1 = Int(map, "item_accessory1");
				if (map.ContainsKey("item_background")) p.ItemBackground = Int(map, "item_background");
			}
			return Reply.Ok(Info(p));
		}

		/// <summary>
		/// Without "set" the list. "set" with status -1 removes the friend "id"; status 1 adds the
		/// player "id" or "friend_code", or without either the newest player not yet a friend.
		/// </summary>
		Reply FriendList(Player p, string set, DateTime now)
		{
			if (set != null)
			{
				var map = EntryMap(set);
				if (map == null || !map.ContainsKey("status")) return Reply.Error("4210");
				int status = Int(map, "status");
				if (status == -1)
				{
					if (!p.Friends.Remove(Int(map, "id"))) return Reply.Error("4215");
				}
				else if (status == 1)
				{
					Player friend;
					if (map.ContainsKey("id")) byMember.TryGetValue(Int(map, "id"), out friend);
					else if (map.ContainsKey("friend_code")) friend = byMember.Values.FirstOrDefault(q => q.FriendCode == Str(map["friend_code"]));
					else friend = byMember.Values.Where(q => q != p && !p.Friends.Contains(q.Member)).OrderByDescending(q => q.Member).FirstOrDefault();
					if (friend == null || friend == p || p.Friends.Contains(friend.Member) || Friends(p).Count >= SlotMax(p)) return Reply.Error("4210");
					p.Friends.Add(friend.Member);
				}
				else return Reply.Error("4210");
			}
			var data = new Dictionary<string, object>();
			foreach (Player f in Friends(p))
			{
				var max = f.Max(false);
				data[data.Count.ToString()] = new Dictionary<string, object> {
					{ "member", f.Member }, { "friend_code", f.FriendCode }, { "nickname", f.Nickname },
					{ "max_area", max.area }, { "max_stage", max.stage }, { "ex_point", f.ExPoint },
					{ "base_chara", f.BaseChara }, { "item_body", f.ItemBody }, { "item_head", f.ItemHead },
					{ "item_tail", f.ItemTail }, { "item_accessory1", f.ItemAccessory1 }, { "item_background", f.ItemBackground },
					{ "regist_time", now.ToString("yyyy-MM-dd HH:mm:ss") },
				};
			}
			return Reply.Ok(data);
		}

		/// <summary>The friends that still exist (a player who handed over to another device's player is gone).</summary>
		List<Player> Friends(Player p)
		{
			p.Friends.RemoveAll(m => !byMember.ContainsKey(m));
			return p.Friends.Select(m => byMember[m]).ToList();
		}

		/// <summary>Once a calendar day: every friend gets pieces as a present tagged with the sender.</summary>
		Reply Greeting(Player p, DateTime now)
		{
			List<Player> friends = Friends(p);
			if (friends.Count == 0) return Reply.Error("4501");
			if (p.Greeting.Date >= now.Date) return Reply.Error("4401");
			foreach (Player f in friends) Give(f, "101", GreetingPieces, "[" + p.Member + "]", "Greeting from [" + p.Member + "]", now);
			p.Greeting = now;
			return Reply.Ok(Info(p));
		}

		Reply InviteList(Player p)
		{
			var data = new Dictionary<string, object>();
			foreach (int m in p.Invited)
			{
				Player q;
				if (!byMember.TryGetValue(m, out q)) continue;
				var max = q.Max(false);
				data[data.Count.ToString()] = new Dictionary<string, object> {
					{ "member", q.Member }, { "nickname", q.Nickname }, { "max_area", max.area }, { "max_stage", max.stage },
					{ "item_body", q.ItemBody }, { "item_head", q.ItemHead }, { "item_accessory1", q.ItemAccessory1 },
					{ "item_background", q.ItemBackground },
				};
			}
			return Reply.Ok(data);
		}

		#endregion
	}
}
