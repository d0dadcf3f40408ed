/*
 * Toggle switch bound to one OptionManager setting chosen by its type. Start reads the stored flag
 * and shows it, and each click flips the flag, writes it back and plays the slide tween. Callback
 * receives the new state, including once from Start.
 */
using UnityEngine;

namespace Obnedor {
	public class SwitchButton : MonoBehaviour {
		enum ButtonType {
			BG3D,
			SELTARO_SCALE,
			DIFFICULTY,
			ALL_MAP_VIEW,
		}

		[SerializeField] private ButtonType type;
		[SerializeField] private TweenPosition switchTween;

		bool isEnable = false;

		public System.Action<bool> Callback { get; set; }

		private void Start () {
			isEnable = this.GetFlg();
			SetEnable (isEnable);
		}

		private void OnClickButton () {
			SetEnable (!isEnable);
		}

		private void SetEnable (bool enable) {
			isEnable = enable;
			this.SetFlg (enable);
			switchTween.enabled = true;
			// Play(true) runs the tween forward and Play(false) runs it in reverse, so the knob
			// position follows the flag.
			switchTween.Play (enable);
			if (Callback != null) {
				Callback (enable);
			}
		}

		private bool GetFlg() {
			bool res = false;
			OptionManager option = OptionManager.Instance;
			switch (type) {
				case ButtonType.BG3D:
					res = option.Is3dView;
					break;
				case ButtonType.SELTARO_SCALE:
					res = option.IsSeltaroScale;
					break;
				case ButtonType.DIFFICULTY:
					res = option.IsHardGame;
					break;
				case ButtonType.ALL_MAP_VIEW:
					// ALL_MAP_VIEW always reads as on, and SetFlg stores nothing for it, so that
					// switch starts enabled on every load.
					res = true;
					break;
				default: 
					break;
			}
			return res;
		}

		private void SetFlg(bool val) {
			OptionManager option = OptionManager.Instance;
			switch (type) {
				case ButtonType.BG3D:
					option.Is3dView = val;
					break;
				case ButtonType.SELTARO_SCALE:
					option.IsSeltaroScale = val;
					break;
				case ButtonType.DIFFICULTY:
					option.IsHardGame = val;
					break;
				case ButtonType.ALL_MAP_VIEW:
					break;
				default: 
					break;
			}
		}
	}
}
