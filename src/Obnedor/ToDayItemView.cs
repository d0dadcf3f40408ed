/*
 * Fills the child LoginBonusItemView components, in hierarchy order, from the day's bonus list and
 * remembers the hit index; it later marks that item and starts the panel's slide tween.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Obnedor {
	public class ToDayItemView : MonoBehaviour {

		private List<LoginBonusItemView> itemViews;
		private int hitNo;

		public void UpdateView (MainLoginBonus loginBonus) {
			LoginBonusItemView[] views = GetComponentsInChildren<LoginBonusItemView> ();
			itemViews = new List<LoginBonusItemView> (views);

			// Requires at least as many child item views as list entries; any extra views are left
			// as they are.
			for (int i = 0; i < loginBonus.List.Count; i++) {
				itemViews [i].UpdateView (loginBonus.List[i]);
			}

			hitNo = loginBonus.HitNo;
		}

		public void ShowHitIcon () {
			// UpdateView must run first, because it builds itemViews and sets hitNo.
			itemViews [hitNo].ShowHitLabel ();
		}

		public void Open () {
			TweenPosition tween = GetComponent<TweenPosition> ();
			tween.enabled = true;
		}
	}
}
