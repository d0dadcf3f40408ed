using UnityEngine;


namespace Obnedor
{
/// <summary>
	/// メンテナンスポップアップ.
	/// </summary>
	public class MaintenancePopup : SimplePopup
	{
		/// <summary>
		/// お知らせボタン.
		/// </summary>
		private void OnShowInfo()
		{
			// Opens the maintenance notice page.
			OpenWebPage.MaintenanceInfo();
		}
	}
}
