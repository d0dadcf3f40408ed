/*
 * Shows the language-specific heading and keeps the stamina recovery time label updated.
 */
using UnityEngine;

namespace Obnedor
{
	public class ShortageStaminaPopup : RecoverStaminaPopup
	{
		[SerializeField] private UILabel timeLabelJp;
		[SerializeField] private UILabel timeLabelUs;
		[SerializeField] private GameObject topLabelJp;
		[SerializeField] private GameObject topLabelUs;

		protected override void Start(){
			base.Start ();
			GameObject obj = LanguageUtil.ChoseByLanguage (topLabelJp, topLabelUs);
			obj.SetActive (true);
		}

		/// <summary>
		/// Rewrites the selected label every frame with the latest recovery time from the common
		/// manager.
		/// </summary>
		void Update(){
			UILabel timeLabel = LanguageUtil.ChoseByLanguage (timeLabelJp, timeLabelUs);
			timeLabel.text = commonManager.RecoverStaminaTime;
		}
	}
}
