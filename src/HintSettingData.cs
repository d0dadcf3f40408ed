/*
 * Holds designer-set tables, one per board size of 48, 72, 108 or 144 seltaro, that give the hint
 * cap for a retry count and the item cost of a hint for a validity type. HintSettingData is the
 * asset carrying one table of each kind. Both public lookups pick the size's array the same way
 * and fall back to seltaro144 for any other size.
 */
using UnityEngine;
using ShanghaiLib;

/// <summary>
/// Values double as indices into the two-slot array that GetNeedCount returns.
/// </summary>
public enum HintNeedItemType
{
		RecoverPiece = 0,
		CrystalPiece = 1,
}

[System.Serializable]
public class HintMaxCountDataColumn
{
		public int retryCount;
		public int max;
}

[System.Serializable]
public class HintMaxCountData
{
		public HintMaxCountDataColumn[] seltaro48;
		public HintMaxCountDataColumn[] seltaro72;
		public HintMaxCountDataColumn[] seltaro108;
		public HintMaxCountDataColumn[] seltaro144;
	
		public int GetMax (int seltaroCount, int retryCount)
		{
				switch (seltaroCount) {
				case 48:
						return this.GetMax (this.seltaro48, retryCount);
				case 72:
						return this.GetMax (this.seltaro72, retryCount);
				case 108:
						return this.GetMax (this.seltaro108, retryCount);
				case 144:
				default:
						return this.GetMax (this.seltaro144, retryCount);
				}
		}

		/// <summary>
		/// Rows must ascend by retryCount, and each adjacent pair forms a range from before up to
		/// but not including current that yields before.max. With rows (0,3), (2,2), (5,1): retry 1
		/// gives 3 and retry 3 gives 2. Retry 7 or -1 matches no range and falls through to the
		/// last row, giving 1. An empty array throws at the last index.
		/// </summary>
		private int GetMax (HintMaxCountDataColumn[] list, int retryCount)
		{
				HintMaxCountDataColumn before = null;
				foreach (HintMaxCountDataColumn current in list) {
						if (before != null) {
								if (retryCount >= before.retryCount && retryCount < current.retryCount) {
										return before.max;
								}
						}
						before = current;
				}

				return list [list.Length - 1].max;
		}
}

[System.Serializable]
public class HintNeedCrystalDataColumn
{
		public int needCount;
		public ShanghaiLib.HintValidityType hintType;
		public HintNeedItemType itemType = HintNeedItemType.CrystalPiece;
}

[System.Serializable]
public class HintNeedCrystalData
{
		public HintNeedCrystalDataColumn[] seltaro48;
		public HintNeedCrystalDataColumn[] seltaro72;
		public HintNeedCrystalDataColumn[] seltaro108;
		public HintNeedCrystalDataColumn[] seltaro144;
	
		public int[] GetNeedCount (int seltaroCount, ShanghaiHintData hintData)
		{
				switch (seltaroCount) {
				case 48:
						return this.GetNeedCount (this.seltaro48, hintData);
				case 72:
						return this.GetNeedCount (this.seltaro72, hintData);
				case 108:
						return this.GetNeedCount (this.seltaro108, hintData);
				case 144:
				default:
						return this.GetNeedCount (this.seltaro144, hintData);
				}
		}

		/// <summary>
		/// The first row matching the validity wins, else row 0. Its cost goes to the slot of its
		/// itemType and the other slot stays 0, so needCount 3 for CrystalPiece returns [0, 3].
		/// </summary>
		private int[] GetNeedCount (HintNeedCrystalDataColumn[] list, ShanghaiHintData hintData)
		{
				HintNeedCrystalDataColumn result = list [0];
				foreach (HintNeedCrystalDataColumn current in list) {
						if (current.hintType == hintData.validity) {
								result = current;
								break;
						}
				}
				int[] ret = new int[2];

				ret [(int)HintNeedItemType.RecoverPiece] = result.itemType == HintNeedItemType.RecoverPiece ? result.needCount : 0;
				ret [(int)HintNeedItemType.CrystalPiece] = result.itemType == HintNeedItemType.CrystalPiece ? result.needCount : 0;

				return ret;
		}
}

public class HintSettingData : ScriptableObject
{
		public HintMaxCountData max;
		public HintNeedCrystalData crystal;
}
