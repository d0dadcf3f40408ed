/*
 * Shows a stamina count as "× N" next to a ConsumeStaminaEffect and relays that effect's finish to
 * FinishAnimationEvent. The relay is hooked up only when StaminaCount is set, so it should be set
 * before PlayAnimation.
 */
using UnityEngine;


namespace Obnedor {
	public class StaminaCountOverView : UIBase {

		[SerializeField] private ConsumeStaminaEffect stamina;
		[SerializeField] private UILabel countLabel;

		private int staminaCount = 0;

		public bool isPlaying {
			get {
				return stamina.isPlaying;
			}
		}

		public System.Action FinishAnimationEvent { get; set; }

		public int StaminaCount { 
			get { 
				return staminaCount; 
			}

			set {
				staminaCount = value;
				UpdateView ();
			}
		}

		public Transform GetHeartTransform () {
			return stamina.transform;
		}

		private void UpdateView () {
			countLabel.text = string.Format ("× {0}", StaminaCount);
			// The lambda reads FinishAnimationEvent when the effect finishes, so a handler
			// assigned after this point is still called.
			stamina.FinishAnimationEvent = () => {
				if (FinishAnimationEvent != null) {
					FinishAnimationEvent();
				}
			};
		}

		public void PlayAnimation () {
			stamina.PlayAnimation ();
		}

		private void OnFinishAnimation () {
			if (FinishAnimationEvent != null) {
				FinishAnimationEvent ();
			}
		}
	}
}
