/*
 * Shows the player's stamina count together with either the recovery countdown or the max view.
 * Start registers a finish callback with CommonManager and starts its recovery timer only when
 * stamina is below the cap. Update copies the remaining-time text from CommonManager every frame.
 * When the timer ends, this view refreshes, and in the StageSelectVer2 scene that scene's status
 * view is refreshed too.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Obnedor {
	public class StaminaView : MonoBehaviour {
		[SerializeField] private UILabel staminaCountLabel;
		[SerializeField] private UILabel staminaRecoverRemainingTimeLabel;
		[SerializeField] private GameObject timerView;
		[SerializeField] private GameObject maxView;

		private CommonManager commonManager;

		public System.Action OnClickPlusButtonEvent { get; set; }

		private void Start () {
			commonManager = CommonManager.GetInstance ();

			if (IsLimitOverStamina ()) {
				ShowMaxView ();
			} else {
				commonManager.OnFinishRecoverStaminaTimer = FinishStaminaRecoverTimerEvent;
				ShowTimerView ();
				commonManager.SetRecoverStaminaTimer ();
			}
		}

		private void Update () {
			staminaRecoverRemainingTimeLabel.text = commonManager.RecoverStaminaTime;
		}

		private void ShowTimerView () {
			timerView.SetActive (true);
			maxView.SetActive (false);
		}

		private void ShowMaxView () {
			timerView.SetActive (false);
			maxView.SetActive (true);
		}

		public void UpdateView () {
			if (IsLimitOverStamina ()) {
				ShowMaxView ();
			} else {
				ShowTimerView ();
			}

			ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus ();
			staminaCountLabel.text = ss.StaminaCnt.ToString ();
		}
		
		private void OnClickPlusButton() {
			OnClickPlusButtonEvent ();
		}
		
		private void FinishStaminaRecoverTimerEvent(CountDownTimer timer) {
			// Unity's overloaded == treats a destroyed component as null, so a timer callback that
			// arrives after this view is gone returns early.
			if (this == null) {
				return;
			}
			
			if (SceneManager.GetActiveScene().name == "StageSelectVer2") {
				// Expects a StageSelectVer2SceneManager to exist in that scene.
				StageSelectVer2SceneManager staging = ShanghaiTools.FindObject<StageSelectVer2SceneManager>();
				staging.UpdateStatusView();
			}
			
			UpdateView ();

			if (IsLimitOverStamina ()) {
				ShowMaxView ();
			} else {
				ShowTimerView ();
			}
		}

		private bool IsLimitOverStamina () {
			ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
			// The cap is 5: a count of 5 or more shows the max view, and a count of 4 shows the
			// timer.
			return ss.StaminaCnt >= 5;
		}	
		
	}
}
