/*
 * Drives one in-game operation button: the Type setter picks the sprite, SetData attaches counter
 * data and prints its remaining free uses, and the Count setter writes Current into that data and
 * refreshes the text. The text shows "i" whenever the counter reports infinity. PlayAnimation
 * hides the labels while the infinite view plays, and the isAnim flag keeps the Count setter from
 * switching between the count and crystal-piece views until FinishMoveInfiniteAnimation clears it.
 * DisableButton greys the button and its labels and turns off its scale and sound components.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using ShanghaiLib;

namespace Obnedor {
	public class MainGameOperationButton : MonoBehaviour {
		public enum ButtonType {
			None,
			Hint,
			Undo,
			Retry,
			Shuffle,
		}

		[SerializeField] private UISprite buttonSprite;
		[SerializeField] private UICustomFontLabel countLabel;
		[SerializeField] private UILabel uiLabel;
		[SerializeField] private GameObject infiniteView;
		[SerializeField] private GameObject infiniteEffect;
		[SerializeField] private GameObject crystalPieceCount;

		private ButtonType buttonType = ButtonType.None;
		/// <summary>
		/// Set by PlayAnimation and cleared by FinishMoveInfiniteAnimation; while it is true, the
		/// Count setter changes only the text.
		/// </summary>
		private bool isAnim = false;
		private GamePlayCounter.CounterData counterData;

		#region public plpperty

		public Action FinishAnimationEvent { get; set; }

		public int Count {
			get { 
				return counterData.RemainingFree;
			}

			set {
				counterData.Current = value;

				SetCountText(counterData.IsInfinity ? "i" : value.ToString());

			    // In the Unlimited_Shanghai and Survival_Shanghai scenes only the text is updated,
			    // and the crystal-piece switch below is skipped.
			    if(SceneManager.GetActiveScene().name == "Unlimited_Shanghai") {
			        return;
			    }
                if(SceneManager.GetActiveScene().name == "Survival_Shanghai") {
                    return;
                }

				if (!isAnim) {
                    ShanghaiStatus ss = UserDataUtil.GetShanghaiStatus();
                    if (ss.UsePiece) {
                        // When the piece option is on, the count label and the crystal-piece view
                        // swap on the free count: RemainingFree 0 hides countLabel and shows
                        // crystalPieceCount, while 2 does the reverse.
                        bool isCrystalPieceUse = (counterData.RemainingFree == 0);

                        countLabel.gameObject.SetActive(!isCrystalPieceUse);
                        crystalPieceCount.SetActive(isCrystalPieceUse);
                    }
				}
			}
		}

		public ButtonType Type {
			get { 
				return buttonType;
			}

			set {
				buttonType = value;

				ChangeSprite ();
			}
		}

		#endregion

		/// <summary>
		/// Either label may be unassigned in the inspector, so each one is written only if it is
		/// present.
		/// </summary>
		private void SetCountText(string text) {
			if (countLabel != null) {
				countLabel.text = text;
			}

			if (uiLabel != null) {
				uiLabel.text = text;
			}
		}

		private void SetActive(bool isActive) {
			if (countLabel != null) {
				countLabel.gameObject.SetActive(isActive);
			}

			if (uiLabel != null) {
				uiLabel.gameObject.SetActive(isActive);
			}
		}
		
		private void SetDisableColor() {
			if (countLabel != null) {
				// Requires a child named "Sprite" under countLabel that carries a UISprite.
				UISprite countSprite = countLabel.transform.FindChild ("Sprite").GetComponent<UISprite>();
				countSprite.color = Color.gray;
			}

			if (uiLabel != null) {
				uiLabel.color = Color.gray;
			}
		}

		private void ChangeSprite() {
            string name = string.Empty;
            // None leaves the name as an empty string.
            switch(Type) {
                case ButtonType.Hint:
                    name = "game_hint";
                    break;
                case ButtonType.Undo:
                    name = "game_undo";
                    break;
                case ButtonType.Retry:
                    name = "game_retry";
                    break;
                case ButtonType.Shuffle:
                    name = "game_shuffle";
                    break;
                default:
                    break;
            }

            buttonSprite.spriteName = name;
		}

		public void PlayAnimation () {
			isAnim = true;
			SetActive (false);
			infiniteView.SetActive (true);
		}

		/// <summary>
		/// Runs at the end of the infinite animation. It forces the "i" text and shows the labels
		/// again before isAnim is cleared, so later Count updates can switch views once more.
		/// </summary>
		public void FinishMoveInfiniteAnimation () {
			SetCountText ("i");
			SetActive (true);
			infiniteEffect.SetActive (true);
			isAnim = false;
		}

		public void FinishAnimation () {
			if (FinishAnimationEvent != null) {
				FinishAnimationEvent ();
			}
		}

		public void DisableButton () {
			UIButtonScale2 scale = buttonSprite.GetComponent<UIButtonScale2> ();
			scale.enabled = false;

			buttonSprite.color = Color.gray;

			UIButtonSound2 sound = buttonSprite.GetComponent<UIButtonSound2> ();
			sound.enabled = false;

			SetDisableColor ();
		}

		/// <summary>
		/// Must run before the Count setter is used, because that setter writes into counterData.
		/// </summary>
		public void SetData(GamePlayCounter.CounterData data) {
			counterData = data;

			if (data.IsInfinity) {
				SetCountText ("i");
			} else {
				SetCountText (data.RemainingFree.ToString ());
			}
		}
	}
}
