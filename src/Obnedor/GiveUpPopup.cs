namespace Obnedor
{
	/// <summary>
	/// あきらめる確認ポップアップ
	/// The left button gives up and the close button cancels (OnCloseFinish). A caller that sets
	/// no OnLeftButtonCloseFinish gets the normal stage's give-up: back to stage select.
	/// </summary>
	public class GiveUpPopup : SimpleTwoButtonPopup
	{
		/// <summary>
		/// The boss round being played, 0 outside boss stages; in a boss stage the body warns that
		/// the rounds won so far are lost. A caller with its own text sets Body after this.
		/// </summary>
		public int CurrentBossStageCount
		{
			set
			{
				Body = (value > 0) ? string.Format(Localization.Get("popup_give_up_body_1"), value) : Localization.Get("popup_give_up_body_0");
			}
		}

		public override void OnClickLeftButton()
		{
			if (OnLeftButtonCloseFinish == null)
			{
				// GotoStageSelect counts a give-up made while deadlocked (the item guide follows).
				OnLeftButtonCloseFinish = () => {
					ShanghaiTools.FindObject<ShanghaiSceneManager>().GotoStageSelect();
				};
			}
			base.OnClickLeftButton();
		}
	}
}
