/*
 * Controls the autoplay tool bar: a speed from 1 to 4 set by buttons, and one play/pause button
 * whose click handler swaps between OnPlay and OnPause. IsPlaying and Speed are read by the
 * autoplay coroutine to hold and pace clicks. PlayStart shows the bar in the playing state and
 * PlayEnd fades it out before hiding it.
 */
using UnityEngine;

namespace Obnedor {
	public class AutoPlayTools : MonoBehaviour {
		[SerializeField]
		private UIBase ui;

		[SerializeField]
		private UILabel playLabel;
		[SerializeField]
		private SimpleButton playButton;

		[SerializeField]
		private TweenAlpha playInfoTA;
		[SerializeField]
		private UILabel playInfoLabel;

		[SerializeField]
		private UISprite[] speedButtons;

		[SerializeField]
		private string[] spriteName;

		public int Speed { 
			get {
				return speed;
			}
		}
		private int speed = 1;
		private bool isPlay;
		public bool IsPlaying {
			get {
				return isPlay;
			}
		}
		/// <summary>
		/// Cached on the first PlayStart; before that SetCollider has no effect.
		/// </summary>
		private Collider[] colliders;

		/// <summary>
		/// Hides at once with no fade and resets the blinking info tween to full opacity.
		/// </summary>
		public void Hide() {
			ui.alpha = 0;

			playInfoTA.enabled = false;
			playInfoTA.value = 1;

			gameObject.SetActive(false);
		}

		public void PlayStart(int speed) {
			PopupUtil.CallOnLocalize(gameObject);
			gameObject.SetActive(true);
			SetPlaySpeed(speed);

			ui.Fade(1f, 0.2f);



			if (colliders == null) {
				colliders = GetComponentsInChildren<Collider>();
			}
			OnPlay(playButton);
			SetCollider(true);
		}

		public void PlayEnd() {
			ui.Fade(0f, 0.2f, 0, () => {
				Hide();
			});
		}

		public void OnAutoPlaySpeed1() {
			SetPlaySpeed(1);
		}

		public void OnAutoPlaySpeed2() {
			SetPlaySpeed(2);
		}

		public void OnAutoPlaySpeed3() {
			SetPlaySpeed(3);
		}

		public void OnAutoPlaySpeed4() {
			SetPlaySpeed(4);
		}

		/// <summary>
		/// Highlights only the chosen speed's button: with speed 2, the second button gets
		/// spriteName[1] and the others spriteName[0].
		/// </summary>
		private void SetPlaySpeed(int speed) {
			this.speed = speed;

			for (var i = 0; i < speedButtons.Length; ++i) {
				speedButtons[i].spriteName = i + 1 == speed ? spriteName[1] : spriteName[0];
			}
		}

		/// <summary>
		/// Rebinding onClick makes the same button pause on its next press.
		/// </summary>
		private void OnPlay(SimpleButton btn) {
			isPlay = true;
			playLabel.text = Localization.Get("autoplay_tool_button_pause");
			playButton.onClick = OnPause;

			playInfoTA.enabled = false;
			playInfoTA.value = 1;
			playInfoLabel.text = Localization.Get("autoplay_tool_button_playing");
		}

		private void OnPause(SimpleButton btn) {
			isPlay = false;
			playLabel.text = Localization.Get("autoplay_tool_button_play");
			playButton.onClick = OnPlay;

			playInfoTA.enabled = true;
			playInfoTA.ResetToBeginning();
			playInfoLabel.text = Localization.Get("autoplay_tool_button_paused");
		}

        public void SetPause(bool pause) {
            if (pause) {
                OnPause(playButton);
            } else {
                OnPlay(playButton);
            }
        }

		/// <summary>
		/// Also toggles the bar's colliders, so its buttons take no input while paused.
		/// </summary>
		public void SetPauseWithCollider(bool pause) {
			SetPause(pause);
			SetCollider(!pause);
		}

		private void SetCollider(bool enabled) {
			if (colliders != null)
				foreach (var c in colliders) {
					c.enabled = enabled;
				}
		}
	}
}
