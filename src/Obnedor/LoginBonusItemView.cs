/*
 * Shows one login bonus reward: an icon sprite looked up from the item type, a "×N" count and,
 * when mode is 1, a particle effect tinted with a random colour. ToDayItemView fills it through
 * UpdateView and later calls ShowHitLabel on the chosen item.
 */
using UnityEngine;

namespace Obnedor {
	public class LoginBonusItemView : MonoBehaviour {

		[SerializeField] private UISprite icon;
		[SerializeField] private UILabel countLabel;
		[SerializeField] private UILabel getLabel;
		[SerializeField] private GameObject effect;

		public void UpdateView (MainLoginBonus.Data loginBonusData) {
			UpdateView (loginBonusData.item, loginBonusData.num, loginBonusData.mode);

		}

		public void UpdateView (string itemType, int itemNum, int mode) {
			icon.spriteName = LoginBonusManager.GetItemSpriteName(itemType);
			// MakePixelPerfect sizes the widget to the sprite's native size, so it must run after
			// spriteName has been set.
			icon.MakePixelPerfect();

			countLabel.text = string.Format("×{0}", itemNum);

			if (mode == 1) {
				PlayEffect ();
			}
		}

		public void ShowHitLabel() {
			getLabel.gameObject.SetActive(true);
		}

		private void PlayEffect () {
			effect.GetComponent<ParticleSystem> ().startColor = RandomColor ();
			effect.SetActive (true);
		}


		private Color RandomColor () {
			Color[] colors = { Color.red, Color.cyan, Color.green, Color.yellow };
			// Random.Range with int arguments excludes the upper bound, so it returns 0 to 3 and
			// every colour can be picked.
			return colors [Random.Range(0, colors.Length)]; 
		}
	}
}
