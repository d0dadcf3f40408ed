namespace Obnedor
{
	/// <summary>
	/// フレンド枠増加ポップアップ
	/// Offers one more friend slot for crystals; after the left button the caller opens the
	/// confirm or the lack-of-crystals popup by the player's crystals.
	/// </summary>
	public class FriendSlotIncreacePopup : SimpleTwoButtonPopup
	{
		/// <param name="crystals">The player's crystals, shown beside the cost.</param>
		public void Init(int crystals)
		{
			Title = Localization.Get("friend_increace_popup_title");
			Body = string.Format(Localization.Get("friend_increace_popup_body_1"), Consts.NEED_CRYSTAL_FRIEND_SLOT_INCREACE, crystals);
		}
	}
}
