/*
 * Renders one row in the present list. Assigning Present fills the type label and a shortened
 * subject, an expiry label showing either indefinite or the days remaining, and the received
 * state. It then links the row's drag component to the nearest parent UIScrollView. The
 * DataManager is fetched from CommonManager on first use, and a confirm click passes this frame to
 * ButtonEvent.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace Obnedor {
	public class PresentListFrame : MonoBehaviour {
		private const int MAX_SUBJECT_LENGTH = 12;

		[SerializeField] private UILabel
			typeLabel,
			subjectLabel,
			dateLabel,
			newLabel,
			receivedLabel;

		private PresentList.PresentData present;

		protected DataManager _dataManager;

		protected DataManager dataManager {
			get {
				if (_dataManager == null) {
					_dataManager = CommonManager.GetInstance().GetOptionManager<DataManager> ();
				}

				return _dataManager;
			}
		}

		public System.Action<PresentListFrame> ButtonEvent { get; set; }

		public PresentList.PresentData Present { 
			get { 
				return present; 
			} 

			set {
				present = value;
				UpdateView ();
			}
		}

		private void UpdateView () {
			typeLabel.text = UserDataUtil.NormalizeGreetingPresentText (Present.subject, dataManager.FriendList);
			subjectLabel.text = GetSubjectText ();

			dateLabel.text = Localization.Get("indefinite");
			// endTime is parsed as yyyyMMddHHmmss, and the remaining days are rounded up, so a
			// span of 1.2 days shows 2.
			if (!string.IsNullOrEmpty (Present.endTime)) {
				DateTime now = DateUtil.Now;
				DateTime end = DateUtil.ParseExact(Present.endTime, "yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo);
				TimeSpan span = end - now;
				dateLabel.text = string.Format(Localization.Get("remaining_day"), Mathf.Ceil((float)span.TotalDays));
			}

			// isReceived is an int flag, and only the value 1 switches the row to its received
			// look.
			if (Present.isReceived == 1) {
				OnReceiveDisplay ();
			}

			SetScrollView ();
		}

		private string GetSubjectText () {
			string str = UserDataUtil.NormalizeGreetingPresentText (Present.message, dataManager.FriendList);
			// Messages longer than 12 characters are cut to 12 characters followed by "...", so a
			// 15-character message shows its first 12 characters and an ellipsis.
			if (str.Length > MAX_SUBJECT_LENGTH) {
				str = string.Format ("{0}...", str.Substring (0, MAX_SUBJECT_LENGTH));
			}

			return str;
		}

		public void OnReceiveDisplay () {
			newLabel.gameObject.SetActive (false);
			receivedLabel.gameObject.SetActive (true);
		}

		private void SetScrollView () {
			UIDragScrollView scrollView = GetComponent<UIDragScrollView> ();
			UIScrollView parentScrollView = NGUITools.FindInParents<UIScrollView> (gameObject);
			// Linking to the parent scroll view lets a drag that starts on this row scroll the
			// whole list.
			scrollView.scrollView = parentScrollView;
		}

		private void OnClickConfirmButton () {
			if (ButtonEvent != null) {
				ButtonEvent (this);
			}
		}
	}
}
