// Stands in for the game server: one player's state, kept in memory while the server runs. A new
// player starts with 5 hearts, no crystals or pieces, no nickname, friends or stage records.
using System;
using System.Collections.Generic;

namespace GameServer
{
	sealed class Player
	{
		public const int HeartCap = 5;             // hearts come back by themselves up to this count
		public const int HeartSeconds = 1800;      // one heart every 30 minutes

		public int Member;
		public string Uuid;
		public string Nickname = string.Empty;
		public int Heart = HeartCap;
		public DateTime HeartBase;
		public int CrystalPaid, CrystalFree, Piece, ExPoint;
		public string InviteCode, FriendCode;
		public int Invitee;
		public List<int> Invited = new List<int>();
		public bool Initialized;
		public DateTime LastRequest;
		public string AppVer = string.Empty, PrevAppVer = "0.0.0";

		// login bonus: the day of the last draw, the run of consecutive days and that day's reply
		public string BonusDay;
		public int ContinueDates;
		public Dictionary<string, object> BonusReply;

		public List<Present> Presents = new List<Present>();
		public List<Present> History = new List<Present>();
		public bool NewPresents;

		public List<int> Friends = new List<int>();
		public DateTime Greeting = new DateTime(1970, 1, 1, 9, 0, 0);
		public int SlotBuy;
		public int BaseChara, ItemBody, ItemHead, ItemTail, ItemAccessory1, ItemBackground;

		public Dictionary<(int area, int stage), StageRecord> Stages = new Dictionary<(int, int), StageRecord>();
		public int RestoreStage;
		public string HandoverCode, InquiryCode;
		public Dictionary<int, EventRecord> Events = new Dictionary<int, EventRecord>();

		public int Crystal { get { return CrystalPaid + CrystalFree; } }

		/// <summary>Gives back the hearts earned since the last count.</summary>
		public void Regen(DateTime now)
		{
			while (Heart < HeartCap && now >= HeartBase.AddSeconds(HeartSeconds))
			{
				Heart++;
				HeartBase = HeartBase.AddSeconds(HeartSeconds);
			}
			if (Heart >= HeartCap) HeartBase = now;
		}

		public int NextHeartSeconds(DateTime now)
		{
			if (Heart >= HeartCap) return 0;
			return (int)Math.Ceiling((HeartBase.AddSeconds(HeartSeconds) - now).TotalSeconds);
		}

		/// <summary>Highest area with a cleared stage and its highest cleared stage (0, 0 for none).</summary>
		public (int area, int stage) Max(bool hard)
		{
			int area = 0, stage = 0;
			foreach (var pair in Stages)
			{
				if ((hard ? pair.Value.ScoreHard : pair.Value.Score) <= 0) continue;
				if (pair.Key.area > area || (pair.Key.area == area && pair.Key.stage > stage))
				{
					area = pair.Key.area;
					stage = pair.Key.stage;
				}
			}
			return (area, stage);
		}
	}

	sealed class Present
	{
		public int Id;
		public string ItemId, ItemType, Subject, Message;
		public int Quantity;
		public DateTime Regist, End, Received;
	}

	sealed class StageRecord
	{
		public int Score, ScoreHard, FreePlay, FreePlayHard, Purchased;
	}

	/// <summary>A player's results in one event: bests per day ("yyyyMMdd") and per week (its Monday).</summary>
	sealed class EventRecord
	{
		public Dictionary<string, int> DayBest = new Dictionary<string, int>();
		public Dictionary<string, int> WeekBest = new Dictionary<string, int>();
		public int Total, BestRound, IsPlaying;
		public DateTime WaitUntil;
		public string LastPlayDay;
		public Dictionary<int, TimeAttackRecord> TimeAttack = new Dictionary<int, TimeAttackRecord>();
	}

	sealed class TimeAttackRecord
	{
		public Dictionary<string, int> DayBestTime = new Dictionary<string, int>();
		public Dictionary<string, int> DayBestScore = new Dictionary<string, int>();
		public int Total;
	}
}
