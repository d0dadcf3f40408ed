using System;
using System.Collections.Generic;
using System.Text;

namespace ShanghaiLib
{
	/// <summary>
	/// 牌山の管理(配置の読み込み、配牌、取れる牌の判定)
	/// </summary>
	/// <remarks>
	/// Layout file (TextAsset Param/Layout/&lt;name&gt;.bytes): UTF-8 text, one tile a line as three
	/// integers "x y z" split by spaces, blank lines ignored. x and y are quarter-tile units (a tile
	/// covers x..x+3 and y..y+3, y grows downward), z is the layer (0 = bottom). Tiles are listed in
	/// drawing order: bottom layer first, then rows top to bottom, left to right. A tile's id is its
	/// line number from 0.
	/// </remarks>
	public class ShanghaiManager
	{
		/// <summary>牌の大きさ(1/4牌単位)</summary>
		private const int SIZE = 4;

		/// <summary>牌の種類の一覧(数牌27、風牌4、三元牌4、花牌8 = 42種)</summary>
		private static readonly SeltaroType[] ALL_TYPES = MakeAllTypes();

		public List<SeltaroObject> seltaroList { get; private set; }

		public ShanghaiHintManager hint { get; private set; }

		/// <summary>直近の配牌で作った重なり(同じ種類の2組が縦か横の列で絡むもの)の数</summary>
		public int StakingNum { get; private set; }

		/// <summary>直近の配牌が失敗した理由</summary>
		public string errorMessage { get; private set; }

		/// <summary>牌が残っているのに取れる組が無ければtrue</summary>
		public bool isDeadlocked
		{
			get { return getAliveSeltaroCount() > 0 && getGettbleSeltaroList().Length == 0; }
		}

		private MyRandom random;

		// 配置ごとの関係表(最初の配牌で作る)
		private bool[,] zoneRelation;
		private int[,] stackRelation;

		private const int STACK_NONE = 0;
		private const int STACK_UP = 1;
		private const int STACK_RIGHT = 2;

		public ShanghaiManager(int seed)
		{
			this.seltaroList = new List<SeltaroObject>();
			this.random = new MyRandom(seed);
			this.errorMessage = string.Empty;
			this.hint = new ShanghaiHintManager(this);
		}

		public void SetRandomSeed(int seed)
		{
			this.random = new MyRandom(seed);
		}

		// -------------------------------------
		// 配置
		// -------------------------------------

		public static int getSeltaroNumFromDatFile(byte[] data)
		{
			return ReadPositions(data).Count;
		}

		public void loadDatFile(byte[] data)
		{
			List<int[]> positions = ReadPositions(data);
			this.seltaroList = new List<SeltaroObject>();
			this.zoneRelation = null;
			this.stackRelation = null;
			this.StakingNum = 0;

			foreach (int[] p in positions)
			{
				SeltaroObject seltaro = new SeltaroObject();
				seltaro.id = this.seltaroList.Count;
				seltaro.x = p[0];
				seltaro.y = p[1];
				seltaro.z = p[2];
				this.seltaroList.Add(seltaro);
			}

			foreach (SeltaroObject a in this.seltaroList)
			{
				foreach (SeltaroObject b in this.seltaroList)
				{
					if (a == b)
						continue;

					int dx = b.x - a.x;
					int dy = b.y - a.y;
					bool overlapX = Math.Abs(dx) < SIZE;
					bool overlapY = Math.Abs(dy) < SIZE;

					if (b.z == a.z)
					{
						if (overlapX && overlapY)
							throw new FormatException(string.Format("Layout tiles {0} and {1} overlap", a.id, b.id));
						if (dx == -SIZE && overlapY)
							AddLink(a.linkLeft, b);
						else if (dx == SIZE && overlapY)
							AddLink(a.linkRight, b);
						else if (dy == -SIZE && overlapX)
							AddLink(a.linkTop, b);
					}
					else if (overlapX && overlapY)
					{
						if (b.z == a.z + 1)
							AddLink(a.linkUp, b);
						else if (b.z == a.z - 1)
							AddLink(a.linkDown, b);
					}
				}
			}
			updateSelectable();
		}

		private static List<int[]> ReadPositions(byte[] data)
		{
			List<int[]> list = new List<int[]>();
			string text = Encoding.UTF8.GetString(data);
			foreach (string line in text.Split('\n'))
			{
				string[] cols = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if (cols.Length == 0)
					continue;
				if (cols.Length != 3)
					throw new FormatException("Layout line is not \"x y z\": " + line);
				list.Add(new[] { int.Parse(cols[0]), int.Parse(cols[1]), int.Parse(cols[2]) });
			}
			return list;
		}

		private static void AddLink(SeltaroObject[] links, SeltaroObject seltaro)
		{
			for (int i = 0; i < links.Length; i++)
			{
				if (links[i] == null)
				{
					links[i] = seltaro;
					return;
				}
			}
			throw new FormatException("Layout tile has too many neighbours");
		}

		// -------------------------------------
		// 配牌
		// -------------------------------------

		public bool matMake(int level, float set24Rate, int stackNum, bool easy, bool isHard, bool speedFlag, List<SeltaroObject> solutionOut)
		{
			// 裏向き(スピードではクエスチョン)牌は難度に応じた割合で、最初に取れない牌から選ぶ
			return MakeMat(set24Rate, stackNum, easy, isHard || speedFlag ? Math.Max(1, Math.Min(level, 5)) : 0, solutionOut);
		}

		public bool matMakeEX(float rate, int stack, bool easy, List<SeltaroObject> solutionOut)
		{
			return MakeMat(rate, stack, easy, 0, solutionOut);
		}

		/// <summary>
		/// Deals a board that can be cleared: removes random free pairs until the board is empty
		/// (that order is the solution), then gives each pair a type. set24Rate is the share of
		/// pairs dealt as sets of four (two pairs of one type; the rest are sets of two). stackNum
		/// of those sets are stacked (a tile of one pair above or in the same row as a tile of the
		/// other, so taking the type's tiles in the wrong pairs can lock the board); when easy, no
		/// other set is. fuseFifths / 5 of the tiles not free at the start are dealt face down.
		/// </summary>
		private bool MakeMat(float set24Rate, int stackNum, bool easy, int fuseFifths, List<SeltaroObject> solutionOut)
		{
			solutionOut.Clear();
			this.StakingNum = 0;
			int count = this.seltaroList.Count;
			if (count == 0 || count % 2 != 0)
				return Fail("Layout has " + count + " tiles");
			if (this.zoneRelation == null)
				MakeRelations();

			// 取り順(逆順に配牌するのではなく、空いた牌の組を順に抜いていく)
			List<int[]> pairs = new List<int[]>();
			List<int> free = new List<int>();
			while (pairs.Count * 2 < count)
			{
				free.Clear();
				for (int i = 0; i < count; i++)
				{
					if (this.seltaroList[i].updateIsSelectable())
						free.Add(i);
				}
				if (free.Count < 2)
				{
					ReviveAll();
					return Fail("No free pair with " + (count - pairs.Count * 2) + " tiles left");
				}
				int a = free[this.random.Next(free.Count)];
				free.Remove(a);
				int b = free[this.random.Next(free.Count)];
				this.seltaroList[a].isAlive = false;
				this.seltaroList[b].isAlive = false;
				pairs.Add(new[] { a, b });
			}
			ReviveAll();

			// 4枚組にする組の割り当て
			int pairCount = pairs.Count;
			int[] partner = new int[pairCount];
			for (int i = 0; i < pairCount; i++)
				partner[i] = -1;

			int fourSets = (int)Math.Round(set24Rate * pairCount / 2);
			fourSets = Math.Max(fourSets, stackNum);
			fourSets = Math.Max(fourSets, pairCount - ALL_TYPES.Length);
			if (fourSets > pairCount / 2)
				return Fail("Too many sets of four: " + fourSets);

			// 2枚組にできない(重なり判定で相方が見つからなくなる)組を先に並べる
			List<int> order = Shuffle(pairCount);
			bool[] must = new bool[pairCount];
			for (int i = 0; i < pairCount; i++)
				must[i] = this.zoneRelation[pairs[i][0], pairs[i][1]];
			order.Sort((a, b) => must[a] == must[b] ? 0 : must[a] ? -1 : 1);

			int made = 0;
			int stacked = 0;
			// 重なりにする組、2枚組にできない組同士、その残り、割合までの残り
			for (int pass = 0; pass < 4; pass++)
			{
				foreach (int i in order)
				{
					if (partner[i] >= 0 || (pass < 3 && !must[i] && !(pass == 0 && stacked < stackNum)))
						continue;
					if ((pass == 0 && stacked >= stackNum) || (pass == 3 && made >= fourSets))
						break;
					foreach (int j in order)
					{
						if (j == i || partner[j] >= 0 || (pass == 1 && !must[j]))
							continue;
						bool isStack = StackOf(pairs[i], pairs[j]) != STACK_NONE;
						if (pass == 0 ? !isStack : easy && isStack)
							continue;
						partner[i] = j;
						partner[j] = i;
						made++;
						if (isStack)
							stacked++;
						break;
					}
				}
				if (pass == 0 && stacked < stackNum)
					return Fail("Stacking " + stacked + " of " + stackNum);
				if (pass == 2 && Array.Exists(order.ToArray(), i => must[i] && partner[i] < 0))
					return Fail("Pairs left that can't be sets of two");
			}
			if (made < fourSets)
				return Fail("Sets of four " + made + " of " + fourSets);

			// 種類の割り当て(取り順でpairIDを振る)
			List<int> typeOrder = Shuffle(ALL_TYPES.Length);
			int nextType = 0;
			SeltaroType[] pairType = new SeltaroType[pairCount];
			for (int i = 0; i < pairCount; i++)
			{
				if ((object)pairType[i] == null)
				{
					pairType[i] = ALL_TYPES[typeOrder[nextType++]];
					if (partner[i] >= 0)
						pairType[partner[i]] = pairType[i];
				}
				foreach (int index in pairs[i])
				{
					SeltaroObject seltaro = this.seltaroList[index];
					seltaro.pairID = i;
					seltaro.type = pairType[i];
					seltaro.displayType = pairType[i];
					seltaro.item = 0;
					seltaro.isFuse = false;
					solutionOut.Add(seltaro);
				}
			}

			// 裏向き牌
			if (fuseFifths > 0)
			{
				List<SeltaroObject> hidden = new List<SeltaroObject>();
				foreach (int i in Shuffle(count))
				{
					if (!this.seltaroList[i].updateIsSelectable())
						hidden.Add(this.seltaroList[i]);
				}
				int fuseCount = hidden.Count * fuseFifths / 5;
				for (int i = 0; i < fuseCount; i++)
					hidden[i].isFuse = true;
			}

			// 重なり情報をヒントへ渡す
			Dictionary<StackingType, List<SeltaroNode>> stacking = new Dictionary<StackingType, List<SeltaroNode>>();
			foreach (StackingType type in Enum.GetValues(typeof(StackingType)))
			{
				if (type != StackingType.NoStacking)
					stacking.Add(type, new List<SeltaroNode>());
			}
			List<SeltaroObject> reserveList = new List<SeltaroObject>();
			for (int i = 0; i < pairCount; i++)
			{
				if (partner[i] > i)
					AddStackingNode(pairs[i], pairs[partner[i]], stacking, reserveList);
			}

			this.StakingNum = stacked;
			this.errorMessage = string.Empty;
			updateSelectable();
			this.hint.SetNewMat(reserveList, stacking);
			return true;
		}

		private bool Fail(string message)
		{
			this.errorMessage = message;
			return false;
		}

		private void ReviveAll()
		{
			foreach (SeltaroObject seltaro in this.seltaroList)
				seltaro.isAlive = true;
			updateSelectable();
		}

		/// <summary>0からcount-1までを乱数で並べ替えた一覧</summary>
		private List<int> Shuffle(int count)
		{
			List<int> list = new List<int>();
			for (int i = 0; i < count; i++)
				list.Add(i);
			for (int i = count - 1; i > 0; i--)
			{
				int j = this.random.Next(i + 1);
				int tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
			return list;
		}

		/// <summary>2組の間の重なり(どれかの牌が他方の牌の上か同じ列にある)</summary>
		private int StackOf(int[] p, int[] q)
		{
			foreach (int a in p)
			{
				foreach (int b in q)
				{
					if (this.stackRelation[a, b] != STACK_NONE)
						return this.stackRelation[a, b];
				}
			}
			return STACK_NONE;
		}

		/// <summary>
		/// A stacked set gives one node: the lower (or left) tile with the other as its child,
		/// filed as Overlap, StripAABB (side by side) or StripAAXXBB (apart in one row). Both
		/// tiles are reserve tiles.
		/// </summary>
		private void AddStackingNode(int[] p, int[] q, Dictionary<StackingType, List<SeltaroNode>> stacking, List<SeltaroObject> reserveList)
		{
			foreach (int[] first in new[] { p, q })
			{
				int[] second = first == p ? q : p;
				foreach (int a in first)
				{
					foreach (int b in second)
					{
						int relation = this.stackRelation[a, b];
						if (relation == STACK_NONE)
							continue;

						SeltaroObject lower = this.seltaroList[a];
						SeltaroObject upper = this.seltaroList[b];
						StackingType type = StackingType.Overlap;
						if (relation == STACK_RIGHT)
						{
							type = Array.IndexOf(lower.linkRight, upper) >= 0 ? StackingType.StripAABB : StackingType.StripAAXXBB;
						}
						SeltaroNode node = new SeltaroNode(lower);
						node.addChild(new SeltaroNode(upper));
						stacking[type].Add(node);
						reserveList.Add(lower);
						reserveList.Add(upper);
						return;
					}
				}
			}
		}

		/// <summary>
		/// stackRelation[a, b]: b lies above a (up links) or right of a in its row (right links).
		/// zoneRelation[a, b]: a and b both lie in one tile's row to the right or above that row,
		/// where DeadlockChecker looks for its strip patterns; a pair placed so must be one of a
		/// set of four, or the checker finds no other pair of its type.
		/// </summary>
		private void MakeRelations()
		{
			int count = this.seltaroList.Count;
			Dictionary<SeltaroObject, int> index = new Dictionary<SeltaroObject, int>();
			for (int i = 0; i < count; i++)
				index[this.seltaroList[i]] = i;

			bool[][] up = new bool[count][];
			bool[][] right = new bool[count][];
			for (int i = 0; i < count; i++)
			{
				up[i] = new bool[count];
				right[i] = new bool[count];
				Reach(this.seltaroList[i], x => x.linkUp, index, up[i]);
				Reach(this.seltaroList[i], x => x.linkRight, index, right[i]);
			}

			this.stackRelation = new int[count, count];
			this.zoneRelation = new bool[count, count];
			for (int s = 0; s < count; s++)
			{
				List<int> zone = new List<int>();
				bool[] inZone = new bool[count];
				for (int i = 0; i < count; i++)
				{
					if (i == s)
						continue;
					if (up[s][i])
						this.stackRelation[s, i] = this.stackRelation[i, s] = STACK_UP;
					else if (right[s][i] && this.stackRelation[s, i] == STACK_NONE)
						this.stackRelation[s, i] = this.stackRelation[i, s] = STACK_RIGHT;
				}
				for (int u = 0; u < count; u++)
				{
					if (u != s && !right[s][u])
						continue;
					for (int i = 0; i < count; i++)
					{
						if ((i == u || up[u][i] || right[s][i]) && !inZone[i])
						{
							inZone[i] = true;
							zone.Add(i);
						}
					}
				}
				foreach (int a in zone)
				{
					foreach (int b in zone)
						this.zoneRelation[a, b] = true;
				}
			}
		}

		private static void Reach(SeltaroObject start, Func<SeltaroObject, SeltaroObject[]> links, Dictionary<SeltaroObject, int> index, bool[] found)
		{
			foreach (SeltaroObject next in links(start))
			{
				if (next != null && index.ContainsKey(next) && !found[index[next]])
				{
					found[index[next]] = true;
					Reach(next, links, index, found);
				}
			}
		}

		private static SeltaroType[] MakeAllTypes()
		{
			List<SeltaroType> list = new List<SeltaroType>();
			foreach (SeltaroTypeCategory category in new[] { SeltaroTypeCategory.Manzu, SeltaroTypeCategory.Pinzu, SeltaroTypeCategory.Souzu })
			{
				for (ushort i = 1; i <= 9; i++)
					list.Add(new SeltaroType(category, i));
			}
			for (ushort i = 1; i <= 4; i++)
				list.Add(new SeltaroType(SeltaroTypeCategory.Kaze, i));
			for (ushort i = 1; i <= 3; i++)
				list.Add(new SeltaroType(SeltaroTypeCategory.Sangenpai, i));
			for (ushort i = 1; i <= 4; i++)
				list.Add(new SeltaroType(SeltaroTypeCategory.Hanafuda, i));
			for (ushort i = 1; i <= 4; i++)
				list.Add(new SeltaroType(SeltaroTypeCategory.Undefined, i));
			return list.ToArray();
		}

		// -------------------------------------
		// 状態
		// -------------------------------------

		public void updateSelectable()
		{
			updateSelectable(this.seltaroList);
		}

		public static void updateSelectable(List<SeltaroObject> list)
		{
			foreach (SeltaroObject seltaro in list)
				seltaro.updateIsSelectable();
		}

		/// <summary>取れる牌(update: 先に取れるかを更新する)</summary>
		public SeltaroObject[] getSelectableSeltaroList(bool update)
		{
			if (update)
				updateSelectable();
			return this.seltaroList.FindAll(x => x.isAlive && x.isSelectable).ToArray();
		}

		public static SeltaroObject[] getSelectableSeltaroList(List<SeltaroObject> list)
		{
			return list.FindAll(x => x.updateIsSelectable()).ToArray();
		}

		/// <summary>取れる牌のうち、同じ種類の取れる牌が他にもあるもの</summary>
		public SeltaroObject[] getGettbleSeltaroList()
		{
			SeltaroObject[] selectable = getSelectableSeltaroList(true);
			return Array.FindAll(selectable, x => Array.Exists(selectable, y => y != x && y.type == x.type));
		}

		/// <summary>
		/// True when taking the given tiles (in twos, in order) would leave tiles with no pair to
		/// take. The board is left as it was.
		/// </summary>
		public bool checkDeadlock(SeltaroObject[] seltaros)
		{
			List<SeltaroObject> killed = new List<SeltaroObject>();
			for (int i = 0; i + 1 < seltaros.Length; i += 2)
			{
				foreach (SeltaroObject seltaro in new[] { seltaros[i], seltaros[i + 1] })
				{
					if (seltaro.isAlive)
					{
						seltaro.isAlive = false;
						killed.Add(seltaro);
					}
				}
			}
			bool deadlock = this.isDeadlocked;
			foreach (SeltaroObject seltaro in killed)
				seltaro.isAlive = true;
			updateSelectable();
			return deadlock;
		}

		public int getAliveSeltaroCount()
		{
			return this.seltaroList.FindAll(x => x.isAlive).Count;
		}

		public int getSeltaroCount()
		{
			return this.seltaroList.Count;
		}

		/// <summary>aの牌がすべてbに含まれればtrue(どちらかがnullならfalse)</summary>
		public static bool containsSeltaroObjectInList(SeltaroObject[] a, SeltaroObject[] b)
		{
			if (a == null || b == null)
				return false;
			return Array.TrueForAll(a, x => Array.IndexOf(b, x) >= 0);
		}
	}
}
