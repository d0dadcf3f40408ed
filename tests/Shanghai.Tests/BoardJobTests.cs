// The board engine, its shipped layouts, and the hint and score code reading it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obnedor;
using ShanghaiLib;
using UnityEngine;
using Xunit;

namespace Shanghai.Tests
{
	public class BoardJobTests
	{
		static ShanghaiManager Board(string layoutText = null)
		{
			var sm = new ShanghaiManager(0);
			sm.loadDatFile(layoutText == null ? Resources.Load<TextAsset>("Param/Layout/stage048").bytes : Encoding.UTF8.GetBytes(layoutText));
			return sm;
		}

		static List<SeltaroObject> Deal(ShanghaiManager sm, int seed, int stack = 0, int level = 1, bool hard = false)
		{
			var solution = new List<SeltaroObject>();
			sm.SetRandomSeed(seed);
			for (int i = 0; i < 600 && !sm.matMake(level, 0.2f, stack, true, hard, false, solution); i++) { }
			Assert.Equal(sm.getSeltaroCount(), solution.Count);
			return solution;
		}

		// A shipped layout loads all its tiles, 15 of stage048's free at the start.
		[Fact]
		public void ShippedLayoutLoadsWithItsFreeTiles()
		{
			TestWorld.Start();
			var sm = Board();
			Assert.Equal(48, ShanghaiManager.getSeltaroNumFromDatFile(Resources.Load<TextAsset>("Param/Layout/stage048").bytes));
			Assert.Equal(48, sm.getSeltaroCount());
			Assert.Equal(15, sm.getSelectableSeltaroList(true).Length);
		}

		// A tile is free with nothing above it and one side clear; a line that is not "x y z" is refused.
		[Fact]
		public void FreeTileRuleFollowsTheLayoutLinks()
		{
			TestWorld.Start();
			var sm = Board("0 0 0\n4 0 0\n8 0 0\n4 0 1\n");
			Assert.Equal(new[] { 0, 2, 3 }, sm.getSelectableSeltaroList(true).Select(x => x.id));
			sm.seltaroList[3].isAlive = false;
			Assert.Equal(new[] { 0, 2 }, sm.getSelectableSeltaroList(true).Select(x => x.id));
			sm.seltaroList[0].isAlive = false;
			Assert.Equal(new[] { 1, 2 }, sm.getSelectableSeltaroList(true).Select(x => x.id));
			Assert.Throws<FormatException>(() => sm.loadDatFile(Encoding.UTF8.GetBytes("0 0\n")));
		}

		// Each solution pair is two free tiles of one type in its turn and the board ends empty;
		// the same seed deals the same board again.
		[Fact]
		public void DealtBoardClearsAlongItsSolutionAndRepeatsForItsSeed()
		{
			TestWorld.Start();
			var sm = Board();
			var solution = Deal(sm, 12345);
			var types = sm.seltaroList.Select(x => x.type.ID).ToList();
			for (int i = 0; i < solution.Count; i += 2)
			{
				sm.updateSelectable();
				Assert.True(solution[i].isSelectable && solution[i + 1].isSelectable);
				Assert.Equal(solution[i].type, solution[i + 1].type);
				solution[i].isAlive = solution[i + 1].isAlive = false;
			}
			Assert.Equal(0, sm.getAliveSeltaroCount());

			var again = Deal(sm, 12345);
			Assert.Equal(types, sm.seltaroList.Select(x => x.type.ID));
			Assert.Equal(solution.Select(x => x.id), again.Select(x => x.id));
		}

		// Two stacks whose free tops differ are deadlocked; taking matching tops that uncover
		// differing tiles is foreseen as a deadlock, and the board is left as it was.
		[Fact]
		public void BoardWithNoFreePairIsDeadlocked()
		{
			TestWorld.Start();
			var sm = Board("0 0 0\n0 0 1\n8 0 0\n8 0 1\n");
			var a = new SeltaroType(SeltaroTypeCategory.Manzu, 1);
			var b = new SeltaroType(SeltaroTypeCategory.Pinzu, 1);
			var c = new SeltaroType(SeltaroTypeCategory.Souzu, 1);
			sm.seltaroList[0].type = b; sm.seltaroList[1].type = a;
			sm.seltaroList[2].type = a; sm.seltaroList[3].type = b;
			Assert.True(sm.isDeadlocked);
			Assert.Empty(sm.getGettbleSeltaroList());

			sm.seltaroList[2].type = c; sm.seltaroList[3].type = a;
			Assert.False(sm.isDeadlocked);
			Assert.True(sm.checkDeadlock(new[] { sm.seltaroList[1], sm.seltaroList[3] }));
			Assert.Equal(4, sm.getAliveSeltaroCount());
		}

		// The hint shows free tiles of one type, at least a pair, all along the solution.
		[Fact]
		public void HintPointsAtATakeablePair()
		{
			TestWorld.Start();
			var sm = Board();
			var solution = Deal(sm, 7);
			for (int i = 0; i < solution.Count; i += 2)
			{
				var shown = sm.hint.GetHintDataOldVer().seltaro;
				Assert.True(shown.Length >= 2);
				Assert.All(shown, x => Assert.True(x.isAlive && x.isSelectable && x.type == shown[0].type));
				solution[i].isAlive = solution[i + 1].isAlive = false;
				sm.updateSelectable();
			}
		}

		// An easy deal makes exactly the asked stacked sets, each a node of two tiles of one type
		// for the hint's checkers; a hard deal hides a level's fifths of the tiles not free at the start.
		[Fact]
		public void DealHonoursStackingAndFaceDownTiles()
		{
			TestWorld.Start();
			var sm = Board();
			Deal(sm, 3, stack: 2);
			Assert.Equal(2, sm.StakingNum);
			var stacked = sm.seltaroList.Where(x => sm.hint.GetStackingType(x) != StackingType.NoStacking).ToList();
			Assert.Equal(4, stacked.Count);
			Assert.Equal(2, stacked.Select(x => x.type.ID).Distinct().Count());
			Assert.DoesNotContain(sm.seltaroList, x => x.isFuse);

			Deal(sm, 3, level: 5, hard: true);
			Assert.All(sm.seltaroList, x => Assert.Equal(!x.isSelectable, x.isFuse));
		}

		// Fitting the panel to the view centres the tiles still alive; with the scale already at its
		// cap, tiles taken from one side still move the panel to the new centre.
		[Fact]
		public void FittingRecentresTheBoardOnTheTilesLeft()
		{
			TestWorld.Start();
			var panel = new GameObject("Panel");
			var list = new List<SeltaroDisplayObject>();
			for (int i = 0; i < 4; i++)
			{
				var tile = new GameObject("Tile" + i);
				tile.transform.SetParent(panel.transform, false);
				tile.transform.localPosition = new Vector3(i * 86f, 0, 0);
				var hdo = tile.AddComponent<SeltaroDisplayObject>();
				hdo.seltaroObject = new SeltaroObject();
				list.Add(hdo);
			}
			FittingSeltaroPanel.SetParam(1.0f, 0.3f, 0f, new Vector2(86f, 108f));
			FittingSeltaroPanel.SetSeltaroList(list);
			FittingSeltaroPanel.Fitting(panel, new Vector2(2000f, 2000f), false, false);
			Assert.Equal(-129f, panel.transform.localPosition.x, 3);

			list[0].seltaroObject.isAlive = false;
			list[1].seltaroObject.isAlive = false;
			FittingSeltaroPanel.Fitting(panel, new Vector2(2000f, 2000f), true, false);
			for (int i = 0; i < 30; i++) Player.RunFrame(1f / 30f);
			Assert.Equal(-215f, panel.transform.localPosition.x, 3);
		}

		// Points per pair: base (7 suits, 9 dragons) x pairs so far x category combo, plus 50 for
		// the same tile twice; 48 tiles rank S from 4100, A from 3000.
		[Fact]
		public void ScoreAndRankForAClearedBoard()
		{
			TestWorld.Start();
			var parameter = new GameObject("parameter").AddComponent<GameParameterConstellation>();
			parameter.SeltaroKazu = 48;
			var score = new GameObject("score").AddComponent<GameControllerScore>();
			score.Init(null, parameter);
			var manzu = new SeltaroObject { type = new SeltaroType(SeltaroTypeCategory.Manzu, 1) };
			var dragon = new SeltaroObject { type = new SeltaroType(SeltaroTypeCategory.Sangenpai, 1) };
			Assert.Equal(7, score.CalclateAndPushScore(manzu));
			Assert.Equal(7 * 2 * 2 + 50, score.CalclateAndPushScore(manzu));
			Assert.Equal(9 * 3 * 1, score.CalclateAndPushScore(dragon));
			Assert.Equal(112, parameter.ScoreTotal);

			var sm = Board();
			var solution = Deal(sm, 11);
			int total = parameter.ScoreTotal;
			for (int i = 0; i < solution.Count; i += 2)
				total += score.CalclateAndPushScore(solution[i]);
			Assert.Equal(3 + 24, parameter.GetScoreHistory.Count);
			Assert.Equal(total, parameter.ScoreTotal);
			Assert.Equal(3, ShLib.CheckRank(48, 4100));
			Assert.Equal(2, ShLib.CheckRank(48, 4099));
			Assert.Equal(1, ShLib.CheckRank(48, 2999));
		}
	}
}
