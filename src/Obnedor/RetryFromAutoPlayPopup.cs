/*
 * Retry confirmation after auto play, whose body combines the play amount with the crystal or
 * crystal-piece cost, chosen by the base popup's useCrystal.
 */
namespace Obnedor
{
	/// <summary>
	/// リトライ確認ポップアップ
	/// </summary>
	public class RetryFromAutoPlayPopup : UseCrystalOrCrystalPiecePopup
	{
		private float playAmount;

		public void Init(int needCrystal, int needCrystalPiece, float playAmount)
		{
			this.playAmount = playAmount;
			this.Init(needCrystal, needCrystalPiece);
		}

		protected override string GetTitle()
		{
			return Localization.Get("retry_confirm_from_autoplay_popup_title");
		}

		protected override string GetBody()
		{
			return string.Format(Localization.Get("retry_confirm_from_autoplay_popup_body"), this.GetAmountString(), this.GetBodyMessage());
		}

		private string GetBodyMessage()
		{
			if (useCrystal)
			{
				return string.Format(Localization.Get("retry_confirm_from_autoplay_popup_need_crystal"), needCrystal);
			}
			else
			{
				return string.Format(Localization.Get("retry_confirm_from_autoplay_popup_need_crystal_piece"), needCrystalPiece);
			}
		}

		private string GetAmountString()
		{
			// F2 gives two decimals using the current culture's separator, so 1.5 shows as "1.50".
			return this.playAmount.ToString("F2");
		}
	}
}
