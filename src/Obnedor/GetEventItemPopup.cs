using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// イベントアイテム獲得ポップアップ
	/// Shows the item won in a round, drawn as its operation button, and its count before and after.
	/// </summary>
	public class GetEventItemPopup : SimplePopup
	{
		[SerializeField]
		private MainGameOperationButton itemButton;

		[SerializeField]
		private UILabel fromCountLabel;

		[SerializeField]
		private UILabel toCountLabel;

		public void UpdateView(MainGameOperationButton.ButtonType type, int from, int to)
		{
			itemButton.Type = type;
			fromCountLabel.text = from.ToString();
			toCountLabel.text = to.ToString();
		}
	}
}
