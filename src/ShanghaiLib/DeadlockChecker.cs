/*
 * Finds tile patterns in the current layout that can leave the board unsolvable and grades them
 * through four injected pattern checkers. SetNewMat rebuilds the per-pattern node lists: tiles
 * stacked over a same-type tile, and, along right-link chains, two same-type pairs in AABB, ABAB
 * or long variants, plus an L-shaped pattern that also uses up-links. Each match becomes a chain
 * of SeltaroNode objects filed under its StackingType, and every tile in any match is recorded for
 * IsStackingSeltaro. DeadlockCheck then asks the matching checker about each list and folds the
 * results into one DeadlockType with a text summary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShanghaiLib
{
	public class DeadlockChecker : DeadlockCheckerBase
	{
		private DeadlockCheckerStripNormal dlcStripNormal = null;
		private DeadlockCheckerStripLong dlcStripLong = null;
		private DeadlockCheckerStripLmodel dlcLmodel;
		private DeadlockCheckerOverlap dlcOverlap = null;

		/// <summary>
		/// One entry per StackingType, created on the first SetNewMat and reused afterwards with
		/// its node lists emptied.
		/// </summary>
		private Dictionary<StackingType, StackingData> stackingList = new Dictionary<StackingType, StackingData>();
		/// <summary>
		/// Every tile that belongs to at least one found pattern; replaced by each SetNewMat.
		/// </summary>
		private List<SeltaroObject> stackingSeltaroList = new List<SeltaroObject>();

		/// <summary>
		/// Pairs a checker with the node chains found for one stacking type.
		/// </summary>
		class StackingData
		{
			public DeadlockCheckerBase checker;
			public List<SeltaroNode> nodes;

			public StackingData(DeadlockCheckerBase checker, List<SeltaroNode> nodes)
			{
				this.checker = checker;
				this.nodes = nodes;
			}

			public DeadlockType DeadlockCheck()
			{
				return checker.DeadlockCheck( nodes );
			}
		}

		public DeadlockChecker(ShanghaiHintManager hintManager) : base(hintManager) { }

		/// <summary>
		/// One "Pattern:Result" line for each pattern list whose check is not None, rebuilt by each
		/// DeadlockCheck that gets past its empty-list guard.
		/// </summary>
		public string deadlockMessage { get; private set; }

		/// <summary>
		/// The first SetNewMat stores these references into stackingList, so this must be called
		/// before it; DeadlockCheck also calls the four fields directly.
		/// </summary>
		public void SetChecker(DeadlockCheckerStripNormal dlcStripNormal, DeadlockCheckerStripLong dlcStripLong, DeadlockCheckerStripLmodel dlcLmodel, DeadlockCheckerOverlap dlcOverlap)
		{
			this.dlcStripNormal = dlcStripNormal;
			this.dlcStripLong = dlcStripLong;
			this.dlcLmodel = dlcLmodel;
			this.dlcOverlap = dlcOverlap;
		}

		/// <summary>
		/// Copy of seltaroList sorted by ascending x through A.x - B.x, remade on each SetNewMat.
		/// </summary>
		private List<SeltaroObject> _seltaroList;

		public override void SetNewMat()
		{
			// The first call builds six entries; both side-by-side strip types share
			// dlcStripNormal and both long types share dlcStripLong.
			if (stackingList.Count == 0)
			{
				stackingList.Add(StackingType.StripAABB, new StackingData(dlcStripNormal, new List<SeltaroNode>()));
				stackingList.Add(StackingType.StripABAB, new StackingData(dlcStripNormal, new List<SeltaroNode>()));
				stackingList.Add(StackingType.StripAAXXBB, new StackingData(dlcStripLong, new List<SeltaroNode>()));
				stackingList.Add(StackingType.StripABXXAB, new StackingData(dlcStripLong, new List<SeltaroNode>()));
				stackingList.Add(StackingType.StripABAO, new StackingData(dlcLmodel, new List<SeltaroNode>()));
				stackingList.Add(StackingType.Overlap, new StackingData(dlcOverlap, new List<SeltaroNode>()));
			}
			else
			{
				foreach (StackingType key in stackingList.Keys) {
					stackingList[key].nodes.Clear();
				}
			}

			stackingSeltaroList = new List<SeltaroObject>();

			_seltaroList = new List<SeltaroObject>( seltaroList );
			_seltaroList.Sort( (A, B) => { return A.x - B.x; } );
			
			Debug.Log("<color=yellow>SetNewMat()</color>");

			// The overall order matters: every pattern must be found before MakeStackingSeltaroList
			// gathers their tiles.
			FindOverlapStackingAndMakeSeltaroNode();
	
			FindHorizontalStackingAndMakeSeltaroNode();

			MakeStackingSeltaroList();
		}

		// 横のスタッキングを検出して、SeltaroNodeを作成
		private void FindHorizontalStackingAndMakeSeltaroNode()
		{
			foreach (SeltaroObject seltaro in seltaroList)
			{
				FindHorizontalStackingAndMakeSeltaroNode(seltaro);
			}
		}

		/// <summary>
		/// Only tiles with a right link start a search. listA holds start at index 0, then every
		/// tile reachable through right links, and targetA is the first later tile of start's type,
		/// so start and targetA form the A pair of every pattern found here.
		/// </summary>
		private void FindHorizontalStackingAndMakeSeltaroNode(SeltaroObject start)
		{
			if (start.getLinkCountRight() == 0)
			{
				return;
			}

			List<SeltaroObject> listA = GetRightSeltaroListToEnd(start);
			
			SeltaroObject targetA = FindSeltaroObjectOfEqualType(start, listA, 1);
			if (targetA == null)
			{
				return;
			}

			int nextIndex = listA.FindIndex(x => x == targetA);
			
			SeltaroNode node = null;
			StackingType sType = StackingType.StripAABB;
			
			// AABB
			SeltaroObject[] list = FindHorizontalPairOfTypeInList(nextIndex+1, listA);
			if (list != null)
			{
				node = MakeSeltaroNode(new SeltaroObject[]{start, targetA, list[0], list[1]});
				// The AABB label fits only when the four tiles sit at start.x, +4, +8 and +12, side
				// by side; any other spacing is filed under the long pattern.
				if (start.x != targetA.x-4 || start.x != list[0].x-8 || start.x != list[1].x-12)
				{
					sType = StackingType.StripAAXXBB;
				}
				stackingList[sType].nodes.Add( node );
			}
			
			node = null;
			sType = StackingType.StripABAB;

			// ABAB
			list = FindHorizontalPairOfTypeInList(1, listA);
			// The B pair may begin anywhere after start but must straddle targetA, one B left of
			// it and one right of it, giving A, B, A, B.
			if (list != null 
			    && list[0].x < targetA.x
			    && targetA.x < list[1].x
			    )
			{
				node = MakeSeltaroNode(new SeltaroObject[]{start, targetA, list[0], list[1]});
				// Side by side means start, first B, targetA and second B at x offsets 0, 4, 8 and
				// 12; any other spacing is filed as ABXXAB.
				if (start.x != list[0].x-4 || start.x != targetA.x-8 || start.x != list[1].x-12)
				{
					sType = StackingType.StripABXXAB;
				}
				stackingList[sType].nodes.Add( node );
			}
			
			// ABAO(Lmodel)
			List<SeltaroObject> listX = new List<SeltaroObject>();
			// listX holds the tiles between start and targetA in listA order; an L match needs one
			// of them to have a same-type tile stacked above start (first block) or above targetA
			// (second block).
			for (int i = 1; i < nextIndex; i++)
			{
				listX.Add(listA[i]);
			}
			
			//--------------------
			// Start:A, Search:B
			List<SeltaroObject> listB = GetUpSeltaroListToEnd(start);
			
			// listB keeps its own start at index 0, so searching from index 1 looks only at tiles
			// above it; the first hX with a match wins.
			list = new SeltaroObject[2];
			if (listB.Count > 0)
			{
				foreach (SeltaroObject hX in listX)
				{
					SeltaroObject hY = FindSeltaroObjectOfEqualType(hX, listB, 1);
					if (hY != null)
					{
						list[0] = hX;
						list[1] = hY;
						break;
					}
				}
			
				if (list[0] != null && list[1] != null)
				{
					node = MakeSeltaroNode(new SeltaroObject[]{start, targetA, list[0], list[1]});
					stackingList[StackingType.StripABAO].nodes.Add( node );
				}
			}
			
			//--------------------
			// Start:B, Search:A
			listB = GetUpSeltaroListToEnd(targetA);
			
			// Same search over targetA's stack; both blocks may add a node for the same start.
			list = new SeltaroObject[2];
			if (listB.Count > 0)
			{
				foreach (SeltaroObject hX in listX)
				{
					SeltaroObject hY = FindSeltaroObjectOfEqualType(hX, listB, 1);
					if (hY != null)
					{
						list[0] = hX;
						list[1] = hY;
						break;
					}
				}
			
				if (list[0] != null && list[1] != null)
				{
					node = MakeSeltaroNode(new SeltaroObject[]{start, targetA, list[0], list[1]});
					stackingList[StackingType.StripABAO].nodes.Add( node );
				}
			}
		}

		/// <summary>
		/// Returns the first tile at or after index whose same-type partner appears later in the
		/// list at a different x, or null. For example with types A, B, C, B and index 1, the B at
		/// 1 pairs with the B at 3.
		/// </summary>
		private SeltaroObject[] FindHorizontalPairOfTypeInList(int index, List<SeltaroObject> list)
		{
			if (index > list.Count-1)
			{
				return null;
			}
			for (int i = index; i < list.Count; i++)
			{
				SeltaroObject target = FindSeltaroObjectOfEqualType(list[i], list, i+1);
				if (target != null && list[i].x != target.x )
				{
					return new SeltaroObject[]{list[i], target};
				}
			}
			return null;
		}
		

		/// <summary>
		/// Depth-first collection of start and every tile reachable by right links, each added
		/// once; only the outermost call, which creates the list, returns it, while nested calls
		/// fill the shared list and return null.
		/// </summary>
		private List<SeltaroObject> GetRightSeltaroListToEnd(SeltaroObject start, List<SeltaroObject> list = null)
		{
			bool isFirst = false;
			if (list == null)
			{
				isFirst = true;
				list = new List<SeltaroObject>();
			}
			
			if (list.Contains(start) == false)
			{
				list.Add(start);
			}
			
			for (int i = 0; i < start.getLinkCountRight(); i++)
			{
				GetRightSeltaroListToEnd(start.linkRight[i], list);
			}

			if (isFirst)
			{
				return list;
			}
			return null;
		}

		// 上に重なったスタッキングを検出して、SeltaroNodeを作成
		private void FindOverlapStackingAndMakeSeltaroNode()
		{
			foreach (SeltaroObject seltaro in seltaroList)
			{
				SeltaroNode node = FindOverlapStackingAndMakeSeltaroNode(seltaro);
				if (node != null)
				{
					stackingList[StackingType.Overlap].nodes.Add(node);
				}
			}
		}

		/// <summary>
		/// The up list includes start itself, so a count of exactly 2 means one other tile of
		/// start's type somewhere above it; none, or more than one, gives no node.
		/// </summary>
		private SeltaroNode FindOverlapStackingAndMakeSeltaroNode(SeltaroObject start)
		{
			SeltaroNode node = null;
			List<SeltaroObject> list = GetUpSeltaroListToEnd(start);
			List<SeltaroObject> upper = list.FindAll(x => x.type == start.type);

			if (upper.Count == 2)
			{
				node = MakeSeltaroNode(new SeltaroObject[]{upper[0], upper[1]});
			}

			return node;
		}

		/// <summary>
		/// Same collection as GetRightSeltaroListToEnd, following up links instead.
		/// </summary>
		private List<SeltaroObject> GetUpSeltaroListToEnd(SeltaroObject start, List<SeltaroObject> list = null)
		{
			bool isFirst = false;
			if (list == null)
			{
				isFirst = true;
				list = new List<SeltaroObject>();
			}
			
			if (list.Contains(start) == false)
			{
				list.Add(start);
			}
			
			for (int i = 0; i < start.getLinkCountUp(); i++)
			{
				GetUpSeltaroListToEnd(start.linkUp[i], list);
			}
			
			if (isFirst)
			{
				return list;
			}
			return null;
		}

		/// <summary>
		/// First tile of parent's type at index start or later, or null when start is already past
		/// the end.
		/// </summary>
		private SeltaroObject FindSeltaroObjectOfEqualType(SeltaroObject parent, List<SeltaroObject> list, int start)
		{
			if (start >= list.Count)
			{
				return null;
			}
			
			for (int i = start; i < list.Count; i++)
			{
				if (parent.type == list[i].type)
				{
					return list[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Links the tiles into one chain, each node the only child of the one before, and returns
		/// the head; the array needs at least one tile.
		/// </summary>
		private SeltaroNode MakeSeltaroNode(SeltaroObject[] list)
		{
			SeltaroNode root = new SeltaroNode(list[0]);
			SeltaroNode pre = root;
			
			for (int i = 1; i < list.Length; i++)
			{
				SeltaroNode node = new SeltaroNode(list[i]);
				pre.addChild(node);
				pre = node;
			}
			
			return root;
		}

		/////////////////////

		public override DeadlockType DeadlockCheck()
		{
			// Before the first SetNewMat there is nothing to check; this returns before
			// deadlockMessage is reset.
			if (stackingList.Count == 0)
			{
				return DeadlockType.None;
			}

			deadlockMessage = string.Empty;
			
			// GetDeadlockType never lowers a result for a non-None input, so the check order
			// decides only the order of the message lines.
			DeadlockType worstType = DeadlockType.None;
			DeadlockType type = DeadlockType.None;

			// Overlap > StripAABB > StripABAB > StripAAXXBB > StripABXXAB > StripABAO(Lmodel)
			type = dlcOverlap.DeadlockCheck( stackingList[StackingType.Overlap].nodes );
			if (type != DeadlockType.None)
			{
				deadlockMessage += "Overlap:" + type.ToString() + "\n";
				worstType = GetDeadlockType(worstType, type);
			}
			
			type = dlcStripNormal.DeadlockCheck( stackingList[StackingType.StripAABB].nodes );
			if (type != DeadlockType.None)
			{
				deadlockMessage += "AABB:" + type.ToString() + "\n";
				worstType = GetDeadlockType(worstType, type);
			}
			
			type = dlcStripNormal.DeadlockCheck( stackingList[StackingType.StripABAB].nodes );
			if (type != DeadlockType.None)
			{
				deadlockMessage += "ABAB:" + type.ToString() + "\n";
				worstType = GetDeadlockType(worstType, type);
			}
			
			type = dlcStripLong.DeadlockCheck( stackingList[StackingType.StripAAXXBB].nodes );
			if (type != DeadlockType.None)
			{
				deadlockMessage += "AAXXBB:" + type.ToString() + "\n";
				worstType = GetDeadlockType(worstType, type);
			}
			
			type = dlcStripLong.DeadlockCheck( stackingList[StackingType.StripABXXAB].nodes );
			if (type != DeadlockType.None)
			{
				deadlockMessage += "ABXXAB:" + type.ToString() + "\n";
				worstType = GetDeadlockType(worstType, type);
			}
			
			type = dlcLmodel.DeadlockCheck( stackingList[StackingType.StripABAO].nodes );
			if (type != DeadlockType.None)
			{
				deadlockMessage += "ABAO(Lmodel):" + type.ToString() + "\n";
				worstType = GetDeadlockType(worstType, type);
			}
			
			return worstType;
		}

		/// <summary>
		/// Walks every node chain of every pattern type into stackingSeltaroList.
		/// </summary>
		private void MakeStackingSeltaroList()
		{
			foreach (StackingType key in stackingList.Keys)
			{
				foreach (SeltaroNode node in stackingList[key].nodes)
				{
					MakeStackingSeltaroList(node);
				}
			}
		}

		/// <summary>
		/// Adds every tile in the node tree once, so IsStackingSeltaro sees each one.
		/// </summary>
		private void MakeStackingSeltaroList(SeltaroNode node)
		{
			if (stackingSeltaroList.Contains(node.Data) == false)
			{
				stackingSeltaroList.Add(node.Data);
			}
			
			System.Collections.ObjectModel.ReadOnlyCollection<SeltaroNode> childs = node.getChildren();
			foreach (SeltaroNode child in childs)
			{
				MakeStackingSeltaroList(child);
			}
		}

		/// <summary>
		/// Answers for the layout seen by the latest SetNewMat.
		/// </summary>
		public bool IsStackingSeltaro(SeltaroObject seltaro)
		{
			return stackingSeltaroList.Contains(seltaro);
		}
	}
}
