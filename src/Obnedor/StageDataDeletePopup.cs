/*
 * Shows the inquiry code in the delete warning and goes on to the final confirmation popup.
 */
using UnityEngine;

namespace Obnedor
{
	public class StageDataDeletePopup : SimpleTwoButtonPopup
	{
		[SerializeField] private UILabel queryLabel;
		[HideInInspector] public SceneBase sceneManager;
	
		public void Init (string queryCode)
		{
			// The localized text is a format string, and queryCode fills its first placeholder.
			queryLabel.text = string.Format (Localization.Get ("stage_data_delete_body_7"), queryCode);
		}

		public void OnDelete ()
		{
			StageDataDeleteLastConfirmationPopup popup = PopupUtil.CreatePopup<StageDataDeleteLastConfirmationPopup> (true, true);
			// Passes the scene manager on before closing, because the confirmation popup needs it
			// to change scenes.
			popup.sceneManager = sceneManager;
			OnClose();
		}
	}
}
