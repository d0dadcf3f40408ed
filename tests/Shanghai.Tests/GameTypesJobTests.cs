using System.Collections;
using System.Linq;
using Obnedor;
using UnityEngine;
using Xunit;

namespace Shanghai.Tests
{
	public class GameTypesJobTests
	{
		static MFRequestData Send(string code, string param)
		{
			var request = MFRequest.AttachRequest(new GameObject("request"));
			bool done = false;
			request.StartCoroutine(Then(request.StartRequest(code, param, MFRequest.ConnectionMode.Normal), () => done = true));
			for (int i = 0; i < 500 && !done; i++)
			{
				Player.RunFrame(0.02f);
				System.Threading.Thread.Sleep(2);
			}
			Assert.True(done);
			return request.requestData;
		}

		static IEnumerator Then(IEnumerator routine, System.Action end)
		{
			yield return routine;
			end();
		}

		// The player's status takes every value of the server's main_status reply (init_flg 1 until
		// the boot's news ends the first boot).
		[Fact]
		public void StatusTakesTheMainStatusReply()
		{
			using (new ServerScope())
			{
				var status = new ShanghaiStatus();
				status.SetMainStatus(new MainStatus(Send("main_status", "")));
				Assert.True(status.InitFlg);
				Send("main_news", "");
				var reply = new MainStatus(Send("main_status", "&set=[{\"type\":\"piece_crystal\",\"value\":7},{\"type\":\"ex_point\",\"value\":1234}]"));
				status.SetMainStatus(reply);
				Assert.False(status.InitFlg);
				Assert.Equal(7, status.CrystalPieceCnt);
				Assert.Equal(1234, status.LevelPoint);
				Assert.Equal(reply.Heart, status.StaminaCnt);
				Assert.Equal(reply.Member, status.MemberId);
				Assert.Equal(reply.InviteCode, status.InviteCode);
			}
		}

		// The stage last played is kept per area and mode in the prefs, and cleared for all areas.
		[Fact]
		public void CurrentStageIsKeptPerAreaAcrossAReload()
		{
			TestWorld.Start();
			var status = new ShanghaiStatus();
			status.CurrentArea = SELECTED_AREA.COW;
			status.SetCurrentStage(false, 7);
			status.SetCurrentStage(false, SELECTED_AREA.MOUSE, 12);
			status.SetCurrentStage(true, SELECTED_AREA.COW, -1);
			Player.Reset();
			status = new ShanghaiStatus();
			Assert.Equal(SELECTED_AREA.COW, status.CurrentArea);
			Assert.Equal(7, status.GetCurrentStage(false));
			Assert.Equal(0, status.GetCurrentStage(true));
			status.CurrentAreaHard = SELECTED_AREA.COW;
			Assert.Equal(-1, status.GetCurrentStage(true));
			status.CurrentArea = SELECTED_AREA.MOUSE;
			Assert.Equal(12, status.GetCurrentStage(false));
			status.ClearCurrentStage();
			Player.Reset();
			Assert.Equal(0, new ShanghaiStatus().GetCurrentStage(false));
		}

		// Areas are bits in play order: the bit is the constellation index and the server's area
		// number, the next area is the next bit, and MOUSE's 20-stage blocks end 5 later.
		[Fact]
		public void AreaRulesFollowTheEnum()
		{
			for (int i = 0; i < 14; i++)
			{
				var area = (SELECTED_AREA)(1 << i);
				Assert.Equal(i, StageDataUtil.GetConstellationIndex(area));
				Assert.Equal(area, StageDataUtil.GetSelectedAreaByIndex(i + 1));
			}
			Assert.Equal(SELECTED_AREA.NEW_DRAGON, StageDataUtil.GetLatestArea());
			Assert.Equal("NEW_DRAGON", SELECTED_AREA.NEW_DRAGON.ToString());
			Assert.Equal(105, StageDataUtil.GetMaxStageCount(SELECTED_AREA.MOUSE));
			Assert.Equal(0, StageDataUtil.CalcConstellationIndex(SELECTED_AREA.MOUSE, 25));
			Assert.Equal(1, StageDataUtil.CalcConstellationIndex(SELECTED_AREA.MOUSE, 26));
			Assert.Equal(1, StageDataUtil.CalcConstellationIndex(SELECTED_AREA.COW, 21));
		}

		// Each area's table has its stages and then the way on; boss rounds sit at the stages that
		// end a block. The server's stage records mark stages cleared, and clearing the last one
		// raises the area-clear flag once.
		[Fact]
		public void StageProgressFollowsStageInfoAndClears()
		{
			using (new ServerScope())
			{
				var dataManager = new GameObject("DataManager").AddComponent<DataManager>();
				dataManager.Initialize();
				var status = dataManager.ShStatus;
				foreach (var area in dataManager.dataName.Keys)
				{
					int max = StageDataUtil.GetMaxStageCount(area);
					var stages = dataManager.StageDatas[dataManager.GetZodiacStageDataKey(false, false, area)].StageList;
					Assert.Equal(Enumerable.Range(1, max + 1), stages.Select(c => c.StageNum));
					Assert.Equal(new[] { max + 1 }, stages.Where(c => c.isLock).Select(c => c.StageNum));
					var bosses = Enumerable.Range(1, max).Where(s => s == max || StageDataUtil.CalcConstellationIndex(area, s) != StageDataUtil.CalcConstellationIndex(area, s + 1));
					var rounds = dataManager.StageDatas[dataManager.GetZodiacStageDataKey(true, true, area)].StageList;
					Assert.Equal(bosses, rounds.Select(c => c.StageNum).Distinct());
					Assert.All(rounds, c => Assert.True(c.IsBoss && c.DatFile != null));
				}

				for (int stage = 1; stage <= 3; stage++)
				{
					Send("stage_info", "&set=[{\"type\":\"area\",\"value\":2},{\"type\":\"stage\",\"value\":" + stage + "},{\"type\":\"score\",\"value\":5000}]");
				}
				status.CurrentArea = SELECTED_AREA.COW;
				Assert.True(dataManager.UpdateZodiacStageInfo(new StageInfo(Send("stage_info", "&get=[{\"type\":\"area\",\"value\":2}]"))));
				Assert.Equal(4, dataManager.CurrentStage);
				var list = dataManager.GetCurrentZodiacStageDataList(false);
				Assert.Equal(3, list[2].ClearedRank);
				Assert.True(list[3].isCurrent);

				for (int stage = 4; stage <= 100; stage++)
				{
					dataManager.WriteStageClear(stage, 100, 1);
					Assert.Equal(stage == 100, status.AreaClearFlg);
				}
				Assert.Equal(-1, dataManager.CurrentStage);
				Assert.Equal(2, status.MaxArea);
				Assert.Equal(100, status.MaxStage);
				Assert.True(dataManager.stageDataManager.GetCurrentFirstBossStageData(100).isCleared);
			}
		}
	}
}
