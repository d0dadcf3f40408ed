/*
 * Shows one round marker whose sprite name comes from its round number; for the current round it
 * tints the sprite red and pulses its alpha.
 */
using UnityEngine;


namespace Obnedor {
	[RequireComponent (typeof(UISprite))]
	public class PrefectureView : MonoBehaviour {
		private int round = 0;

		public int Round { 
			get {
				return round;
			}
			set {
				round = value;
			}
		}

		public void Show (bool isCurrent, UIAtlas atlas) {
			UISprite sprite = GetComponent<UISprite> ();
			sprite.atlas = atlas;
			// D2 pads the number to two digits, so round 3 gives "small_03".
			sprite.spriteName = string.Format("small_{0:D2}", round);

			if (isCurrent) {
				sprite.color = Color.red;
				SetFadeAnimation ();
			} 

			gameObject.SetActive (true);
		}

		private void SetFadeAnimation () {
			// Tweens alpha toward 0.3 over 0.3 seconds; PingPong then keeps it swinging back and
			// forth.
			TweenAlpha tween = TweenAlpha.Begin (gameObject, 0.3f, 0.3f);
			tween.style = UITweener.Style.PingPong;
		}
	}
}
