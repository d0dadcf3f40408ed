/*
 * Holds one ranking reward tier, a border rank with an item id and quantity, and can copy itself.
 */
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
	//-----------------------------------------------------
	// イベントランキング状態での報酬
	//-----------------------------------------------------
	public class Event2RewardData
	{
		/// <summary>
		/// -1 marks an unset rank; the constructor overwrites it through Set.
		/// </summary>
		public int border_ranking = -1; //!<  境界順位
		public int item_id;				//!<  プレゼント種類
		public int quantity;			//!<  プレゼント個数

		public Event2RewardData(int border_ranking, int item_id, int quantity)
		{
			Set(border_ranking, item_id, quantity);
		}

		public void Set(int border_ranking, int item_id, int quantity)
		{
			this.border_ranking = border_ranking;
			this.item_id = item_id;
			this.quantity = quantity;
		}

		public Event2RewardData Clone()
		{
			// Builds a separate instance from the three ints, so changing the copy leaves the
			// original unchanged.
			return new Event2RewardData(this.border_ranking, this.item_id, this.quantity);
		}
	}
}
