/*
 * Base for the deadlock checkers: holds the hint manager and exposes its board, reserve, per-type
 * and stacking data, with default checks that report None and shared helpers for tile sets and for
 * combining results.
 */
using System.Collections.Generic;

namespace ShanghaiLib
{
	public abstract class DeadlockCheckerBase
	{
		protected ShanghaiHintManager hm;

		public DeadlockCheckerBase(ShanghaiHintManager hintManager)
		{
			hm = hintManager;
		}
		
		
		protected ShanghaiManager sm { get { return hm.sm; } }
		protected List<SeltaroObject> reserveList { get { return hm.reserveList; } }
		protected List<List<SeltaroObject>> typeList { get { return hm.typeList; } }
		protected Dictionary<StackingType, List<SeltaroNode>> dic { get { return hm.stackingDic; } }
		
		/// <summary>
		/// Null when the hint manager has no ShanghaiManager.
		/// </summary>
		protected List<SeltaroObject> seltaroList {
			get {
				if (sm != null)
				{
					return sm.seltaroList;
				}
				return null;
			}
		}

		public virtual void SetNewMat() {}
		public virtual DeadlockType DeadlockCheck() { return DeadlockType.None; }
		public virtual DeadlockType DeadlockCheck(List<SeltaroNode> nodes) { return DeadlockType.None; }

		// list内の牌に1つもalive状態が無かったら、Deadlockする
		protected bool CheckAllDead(List<SeltaroObject> list)
		{
			// An empty list counts as all dead.
			foreach (SeltaroObject seltaro in list) {
				if (seltaro.isAlive) return false;
			}
			return true;
		}

		// ノードに含まれるすべての牌が全Dedになったら、Deadlockする
		protected bool DeadlockCheckAllDead(SeltaroNode node)
		{
			// Each distinct type among the node's reserve pair tiles is checked once; the first
			// type that still has a live tile gives false, and an empty list gives true.
			List<SeltaroType> seltaroTypes = new List<SeltaroType>();
			List<SeltaroObject> list = hm.GetReservePairList(node);

			foreach (SeltaroObject seltaro in list)
			{
				if (seltaroTypes.Contains(seltaro.type) == false)
				{
					seltaroTypes.Add(seltaro.type);
					
					if (CheckAllDeadOfType(seltaro.type) == false)
					{
						return false;
					}
				}
			}
			
			return true;
		}

		// type牌に1つもalive状態が無かったら、Deadlockする
		protected bool CheckAllDeadOfType(SeltaroType type)
		{
			// The group is the typeList entry whose first tile has this type.
			List<SeltaroObject> list = typeList.Find(x => x[0].type == type);
			
			foreach (SeltaroObject seltaro in list) {
				if (seltaro.isAlive)
				{
					return false;
				}
			}
			return true;
		}


		// seltaro(parents)を除いた2つを返す
		protected List<SeltaroObject> FindPair(List<SeltaroObject> parents)
		{
			// Takes every tile sharing a pairID with either parent, minus the two parents.
			return seltaroList.FindAll(x => (x.pairID == parents[0].pairID || x.pairID == parents[1].pairID) && x != parents[0] && x != parents[1]);
		}

		// seltaro(parents)を除いた2つを返す
		protected List<SeltaroObject> FindPairOfType(List<SeltaroObject> parents)
		{
			return seltaroList.FindAll(x => x.type == parents[0].type && x != parents[0] && x != parents[1]);
		}

		// type種の牌を返す
		protected List<SeltaroObject> FindType(SeltaroType type)
		{
			return seltaroList.FindAll(x => x.type == type);
		}


		// ノード内の牌をリストにして返す
		protected List<SeltaroObject> FindParents(SeltaroNode node, List<SeltaroObject> list = null)
		{
			// Only the outermost call returns the list; nested calls add to it and return null.
			bool isFirst = false;
			if (list == null)
			{
				isFirst = true;
				list = new List<SeltaroObject>();
			}
			
			if (list.Contains(node.Data) == false)
			{
				list.Add(node.Data);
			}
			
			foreach (SeltaroNode child in node.getChildren())
			{
				FindParents(child, list);
			}

			if (isFirst)
			{
				return list;
			}
			return null;
		}

		/// <summary>
		/// Deadlock outranks Single, which outranks None: (None, Single) and (Single, None) both
		/// give Single, and (Single, Deadlock) gives Deadlock.
		/// </summary>
		protected DeadlockType GetDeadlockType(DeadlockType current, DeadlockType check)
		{
			// Deadlock優先
			if (current == DeadlockType.Deadlock || check == DeadlockType.Deadlock)
			{
				return DeadlockType.Deadlock;
			}
			else if (current == DeadlockType.None && check == DeadlockType.Single || current == DeadlockType.Single)
			{
				return DeadlockType.Single;
			}

			return DeadlockType.None;
		}
	}
}
