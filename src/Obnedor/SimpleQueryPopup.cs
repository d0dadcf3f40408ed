/*
 * Popup with an extra inquiry button whose label is set from localization on Start. Pressing the
 * button sends the user inquiry code.
 */
using UnityEngine;

namespace Obnedor
{
	public class SimpleQueryPopup :SimplePopup
	{
		[SerializeField] protected UILabel queryLabel;
		[SerializeField] protected GameObject queryButton;

		public string queryButtonLabel{
			get { return queryLabel.text; }
			set { queryLabel.text = value; }
		}
		
		public bool queryButtonActive {
			get { return queryButton.activeSelf; }
			set { queryButton.SetActive(value); }
		}

		protected override void Start ()
		{
			base.Start ();
			// Runs after base.Start, which overwrites any label a caller set before Start.
			queryButtonLabel = Localization.Get ("mypage_btn_query");
		}

		public void OnQuery(){
			CommunicationUtil.SendUserInquirycode ();
		}
	}
}
