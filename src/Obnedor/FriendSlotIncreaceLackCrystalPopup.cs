namespace Obnedor
{
	/// <summary>
	/// フレンド枠増加クリスタル不足ポップアップ
	/// Too few crystals for the slot; after the left button the caller opens the shop.
	/// </summary>
	public class FriendSlotIncreaceLackCrystalPopup : SimpleTwoButtonPopup
	{
		/// <param name="crystals">The player's crystals, shown beside the cost.</param>
		public void Init(int crystals)
		{
			Title = Localization.Get("friend_increace_popup_title");
			Body = string.Format(Localization.Get("friend_increace_popup_body_3"), Consts.NEED_CRYSTAL_FRIEND_SLOT_INCREACE, crystals);
		}
	}
}
