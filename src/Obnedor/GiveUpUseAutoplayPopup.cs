using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// あきらめる確認ポップアップ(オートプレイ付き)
	/// Adds an autoplay button: the stage restarts and plays itself. Taking over by hand during
	/// the autoplay later costs what Init shows (RetryFromAutoPlayPopup charges it).
	/// </summary>
	public class GiveUpUseAutoplayPopup : GiveUpPopup
	{
		[SerializeField]
		private UILabel autoplayLabel;

		public void Init(int needCrystal, int needCrystalPiece)
		{
			Title = Localization.Get("popup_give_up_title_0");
			// Crystals take priority over pieces, as in UseCrystalOrCrystalPiecePopup.
			if (needCrystal >= 1)
			{
				autoplayLabel.text = string.Format(Localization.Get("retry_confirm_from_autoplay_popup_need_crystal"), needCrystal);
			}
			else
			{
				autoplayLabel.text = string.Format(Localization.Get("retry_confirm_from_autoplay_popup_need_crystal_piece"), needCrystalPiece);
			}
		}

		/// <summary>
		/// オートプレイボタン. Neither OnCloseFinish nor OnLeftButtonCloseFinish runs: the stage
		/// goes on as autoplay once the window has closed.
		/// </summary>
		private void OnClickAutoplayButton()
		{
			if (contents != null)
			{
				contents.SetActive(false);
			}
			RestoreManualTouchEffect();
			window.onCloseFinish += delegate(GameObject obj) {
				ShanghaiTools.FindObject<ShanghaiSceneManager>().StartAutoPlayFromGiveUpPopup();
			};
			window.Close();
		}
	}
}
