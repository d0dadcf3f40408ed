/*
 * Manages the login bonus cards under this object. Awake collects them, UpdateView fills them by
 * position, and OpenArray flips each in turn, then tells the parent LoginBonusPopup once every
 * flip has ended. Cards remove themselves through DeleteSeltaro, and the Finish methods forward to
 * the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Obnedor
{
	public class LoginBonusArray : MonoBehaviour
	{
		List<LoginBonusSeltaro> array;

		void Awake()
		{
			var list = GetComponentsInChildren<LoginBonusSeltaro>();
			array = new List<LoginBonusSeltaro>(list);
		}

		public void UpdateView(MainLoginBonus mainLoginBonus)
		{
			var bonusList = mainLoginBonus.GetShuffleEtcList();
			// bonusList must not have more entries than there are child cards, or array[i] throws.
			for(int i = 0; i < bonusList.Count; i++) {
				array[i].UpdateView(bonusList[i]);
			}
		}

		public void OpenArray()
		{
			StartCoroutine(_OpenArray());
		}

		IEnumerator _OpenArray()
		{
			foreach (LoginBonusSeltaro seltaro in array) {
				seltaro.GetComponent<Animation>().Play("LoginBonusFlipSeltaro");
				seltaro.PlayEffect();
				// Each card starts flipping 0.2 seconds after the previous one.
				yield return new WaitForSeconds(0.2f);
			}

			foreach (LoginBonusSeltaro seltaro in array) {
				// Waits a frame at a time until each card's animation stops, so the popup hears
				// only after the last flip ends; it needs a LoginBonusPopup ancestor.
				while (seltaro.GetComponent<Animation>().isPlaying) {
					yield return new WaitForSeconds(0.0f);
				}
			}

			var root = NGUITools.FindInParents<LoginBonusPopup>(gameObject);
			root.FinishOpenArray();
		}

		public void DeleteSeltaro(LoginBonusSeltaro seltaro)
		{
			// Removing the card from the list first keeps later loops over array off the destroyed
			// card.
			array.Remove(seltaro);
			Destroy(seltaro.gameObject);
		}

		public void SetEnable(bool isEnabled)
		{
			foreach (LoginBonusSeltaro seltaro in array) {
				seltaro.SetEnable(isEnabled);
			}
		}

		public void FinishShowArray()
		{
			var root = NGUITools.FindInParents<LoginBonusPopup>(gameObject);
			root.FinishShowArray();
		}

		public void FinishSelectSeltaroAnimation()
		{
			var root = NGUITools.FindInParents<LoginBonusPopup>(gameObject);
			root.FinishSelectSeltaroAnimation();
		}
	}
}
