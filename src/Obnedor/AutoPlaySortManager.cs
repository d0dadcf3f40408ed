/*
 * Builds the click order for autoplay by simulating the board: it repeatedly reorders the
 * remaining tiles, takes the front one, marks it removed and recomputes which tiles are
 * selectable. On every second pick, SortFourPairs moves a ready set to the front and SortDistance
 * orders the leading same-type run by nearest position, so the tile after it is taken without
 * reordering. The alive flags are restored afterwards, and tiles with an item value are reordered
 * within their group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ShanghaiLib;

namespace Obnedor {
	public sealed class AutoPlaySortManager {
		/// <summary>
		/// 撮って消しモードだけ対応しています
		/// </summary>
		/// <returns>The play list.</returns>
		/// <param name="playList">Play list.</param>
		/// <param name="hdoList">Hdo list.</param>
		/// <param name="distanceSort">If set to <c>true</c> distance sort.</param>
		public static List<SeltaroObject> SortPlayList(List<SeltaroObject> playList, List<SeltaroDisplayObject> hdoList, bool distanceSort = true) {
			// Snapshot of alive flags keyed by id, because the simulation marks each picked tile
			// dead on the shared objects.
			var aliveCounts = new Dictionary<int, bool>();
			foreach (var seltaroObject in playList) {
				aliveCounts[seltaroObject.id] = seltaroObject.isAlive;
			}

			var leftPlayList = new List<SeltaroObject>(playList);

			var newList = new List<SeltaroObject>();

			bool isTurnLeft = false;

			var currentPos = Vector3.zero;
			var preSelect = default(SeltaroObject);
			while (true) {
				if (leftPlayList.Count == 0) {
					break;
				}

				// Reordering only on alternate picks lets the second tile of a pick follow the
				// first unchanged.
				if (!isTurnLeft) {
					SortFourPairs(leftPlayList, preSelect);
					if (distanceSort) {
						SortDistance(leftPlayList, hdoList, currentPos);
					}
				}

				preSelect = leftPlayList[0];
				leftPlayList.RemoveAt(0);

				newList.Add(preSelect);
				preSelect.isAlive = false;
				// Recomputing selectability after each removal lets tiles freed by this pick be
				// chosen next.
				ShanghaiManager.updateSelectable(playList);

				currentPos = hdoList.Find(obj => {
					return obj.seltaroObject == preSelect;
				}).transform.localPosition;

				isTurnLeft = !isTurnLeft;
			}

			foreach (var pair in aliveCounts) {
				playList.Find(obj => {
					return obj.id == pair.Key;
				}).isAlive = pair.Value;
			}
			ShanghaiManager.updateSelectable(playList);

			// Two null sentinels keep Skip/Take and the step of two in range near the end; they
			// are removed before returning.
			newList.Add(null);
			newList.Add(null);

			// Entries without an item skip two places; otherwise those among the next four that
			// share this entry's pairID and have a positive item are written back from i in
			// ascending item order.
			for (var i = 0; i < newList.Count - 1; )	{
				if (newList[i] == null || newList[i].item == 0) {
					i += 2;
					continue;
				}

				var sortedArray = newList.Skip(i).Take(4)
					.Where(seltaro => seltaro != null && seltaro.item > 0 && seltaro.pairID == newList[i].pairID)
					.OrderBy(seltaro => seltaro.item)
					.ToArray();
				for (var j = 0; j < sortedArray.Length; j++) {
					newList[i] = sortedArray[j];
					i++;
				}
			}



			newList.RemoveRange(newList.Count - 2, 2);
			
			
			
			return newList;
		}

		/// <summary>
		/// Moves a set to the front of playList: the two selectable tiles matching the previous
		/// pick's type, if exactly two exist; otherwise, when at most one matched, every tile of
		/// the first type with exactly four selectable tiles. Type ID 0 means none was found.
		/// </summary>
		private static void SortFourPairs(List<SeltaroObject> playList, SeltaroObject preSelect) {
			// 選択して消せる牌のリストを作成
			var selectableList = ShanghaiManager.getSelectableSeltaroList(playList);

			// （１）上記（３）（４）以外で、選択可能牌のヘキサが成立している場合その牌をクリック	
			var sortedList = new List<SeltaroObject>();
			if (preSelect != null) {
				foreach (var selectable in selectableList) {
					if (selectable.type.ID == preSelect.type.ID) {
						sortedList.Add(selectable);
					}
				}

				if (sortedList.Count == 2) {
					foreach (var seltaro in sortedList) {
						playList.Remove(seltaro);
					}
					playList.InsertRange(0, sortedList);
				}
			}

			if (sortedList.Count <= 1) {
				sortedList.Clear();
				var dict = new Dictionary<uint, int>();
				foreach (var seltaro in selectableList) {
					if (!dict.ContainsKey(seltaro.type.ID)) {
						dict.Add(seltaro.type.ID, 0);
					}
					dict[seltaro.type.ID]++;
				}

				uint id = 0;
				foreach (var pair in dict) {
					if (pair.Value == 4) {
						id = pair.Key;
						break;
					}
				}

				if (id != 0) {
					foreach (var seltaro in playList.ToArray()) {
						if (seltaro.type.ID == id) {
							sortedList.Add(seltaro);
							playList.Remove(seltaro);
						}
					}
					playList.InsertRange(0, sortedList);
				}

				dict.Clear();
				dict = null;
			}
			
			sortedList.Clear();
			sortedList = null;
			selectableList = null;
		}

		/// <summary>
		/// Takes the leading run of selectable tiles sharing the first tile's type, removes it and
		/// reinserts it in greedy nearest-neighbour order from pos, each chosen tile becoming the
		/// next origin and the last one appended as is. From (0,0), tiles at (10,0) and (3,0) give
		/// (3,0) first.
		/// </summary>
		private static void SortDistance(List<SeltaroObject> playList, List<SeltaroDisplayObject> hdoList, Vector3 pos) {
			var id = playList[0].type.ID;
			var selectablePairList = new List<SeltaroDisplayObject>();
			foreach (var seltaro in playList) {
				if (seltaro.type.ID == id && seltaro.isSelectable) {
					selectablePairList.Add(hdoList.Find(x => {
						return x.seltaroObject == seltaro;
					}));
				} else {
					break;
				}
			}

			playList.RemoveRange(0, selectablePairList.Count);

			var currentPos = pos;

			var sortedList = new List<SeltaroObject>();
			while (selectablePairList.Count > 1) {
				pos = currentPos;
				var distance = float.MaxValue;
				SeltaroDisplayObject turnLeft = null;
				foreach (var x in selectablePairList) {
					var p = x.transform.localPosition;
					var dis = Vector3.Distance(pos, p);
					if (dis < distance || (dis == distance && turnLeft == null)) {
						distance = dis;
						turnLeft = x;
						currentPos = p;
					}
				}
				if (turnLeft == null) {
					break;
				}
				selectablePairList.Remove(turnLeft);
				sortedList.Add(turnLeft.seltaroObject);
			}

			foreach (var x in selectablePairList) {
				sortedList.Add(x.seltaroObject);
			}
			playList.InsertRange(0, sortedList);

			selectablePairList.Clear();
			selectablePairList = null;
			sortedList.Clear();
			sortedList = null;
		}
	}
}
