namespace Obnedor
{
	/// <summary>
	/// フレンド枠増加確認ポップアップ
	/// Asks to spend the crystals; after the left button the caller buys the slot (friend_info
	/// set_slot, then main_status crystal_decrease).
	/// </summary>
	public class FriendSlotIncreaceConfirmPopup : SimpleTwoButtonPopup
	{
		/// <param name="crystals">The player's crystals, shown beside the cost.</param>
		public void Init(int crystals)
		{
			Title = Localization.Get("friend_increace_popup_title");
			Body = string.Format(Localization.Get("friend_increace_popup_body_2"), Consts.NEED_CRYSTAL_FRIEND_SLOT_INCREACE, crystals);
		}
	}
}
